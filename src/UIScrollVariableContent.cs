using UnityEngine;

/// <summary>
/// UIScrollContent for rows of different heights, running downwards. The list tells where each row
/// goes (onRealItemPos: its y, 0 for the first and negative below), which row lies at a y
/// (onRealIndex) and each row's height (onItemSize; the layout here needs only the first two).
/// maxIndex is the number of rows.
/// </summary>
public class UIScrollVariableContent : UIScrollContent {

	public delegate int OnItemSize(int realIndex);
	public delegate int OnRealIndex(float pos);
	public delegate float OnRealItemPos(int realIndex);

	public OnItemSize onItemSize;
	public OnRealIndex onRealIndex;
	public OnRealItemPos onRealItemPos;

	protected override int lastIndex {
		get { return maxIndex - 1; }
	}

	protected override int IndexAt(float pos) {
		return onRealIndex != null ? onRealIndex(pos) : base.IndexAt(pos);
	}

	protected override Vector3 ItemPosition(int realIndex) {
		if (onRealItemPos != null) {
			return new Vector3(0f, onRealItemPos(realIndex), 0f);
		}
		return base.ItemPosition(realIndex);
	}
}
