using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a UIScrollView with the list's rows as its children: a few row objects show a long list.
/// The rows are laid out itemSize apart from item minIndex on, and as the view scrolls the rows
/// that leave the window are given the items coming into it, up to maxIndex (both included).
/// onInitializeItem(row, wrapIndex, realIndex) is told the item (realIndex, counting from 0) each row
/// now shows.
/// </summary>
public class UIScrollContent : UIWrapContentEx {

	/// <summary>The number of row objects a list makes at most.</summary>
	public const int SHOW_MAX = 16;

	// The item each row of mChildren shows (-1: none).
	private List<int> mRealIndex = new List<int>();
	private Vector2 mLastOffset;

	private bool mSaved = false;
	private Vector3 mSavedPosition;
	private Vector2 mSavedClipOffset;

	/// <summary>The last item index rows may show.</summary>
	protected virtual int lastIndex {
		get { return maxIndex; }
	}

	/// <summary>The item at pos (the window's top, or left edge when horizontal).</summary>
	protected virtual int IndexAt(float pos) {
		return Mathf.FloorToInt((mHorizontal ? pos : -pos) / itemSize);
	}

	/// <summary>Where the row showing realIndex goes.</summary>
	protected virtual Vector3 ItemPosition(int realIndex) {
		return mHorizontal ? new Vector3(realIndex * itemSize, 0f, 0f) : new Vector3(0f, -realIndex * itemSize, 0f);
	}

	/// <summary>
	/// Remembers where the scroll view is now; ResetAll brings it back there.
	/// </summary>
	public void SaveCurrentPosition() {
		CacheScrollView();
		mSaved = true;
		mSavedPosition = transform.localPosition;
		mSavedClipOffset = mPanel != null ? mPanel.clipOffset : Vector2.zero;
	}

	/// <summary>
	/// Removes every row at once (so the rows added next are the only children).
	/// </summary>
	public void ClearAll() {
		NGUITools.DestroyChildren(transform);
		mChildren.Clear();
		mRealIndex.Clear();
	}

	/// <summary>
	/// Removes every row and puts the scroll view back where SaveCurrentPosition found it.
	/// </summary>
	public void ResetAll() {
		ClearAll();
		if (mSaved) {
			CacheScrollView();
			transform.localPosition = mSavedPosition;
			if (mPanel != null) {
				mPanel.clipOffset = mSavedClipOffset;
			}
		}
	}

	/// <summary>Rows show the items from minIndex on, in their sorted order.</summary>
	protected override void ResetChildPositions() {
		mRealIndex.Clear();
		for (int i = 0; i < mChildren.Count; i++) {
			mRealIndex.Add(-1);
			Show(i, minIndex + i);
		}
	}

	protected override void LateUpdate() {
		if (mPanel != null && mPanel.clipOffset != mLastOffset) {
			WrapContent();
		}
	}

	/// <summary>
	/// Gives the rows the items from the one at the window's edge on (as many as there are rows,
	/// kept within minIndex..lastIndex); a row already showing one of them keeps it.
	/// </summary>
	public override void WrapContent() {
		if (mTrans == null) {
			CacheScrollView();
		}
		if (mPanel == null || mChildren.Count == 0 || mRealIndex.Count != mChildren.Count) {
			return;
		}
		mLastOffset = mPanel.clipOffset;
		Vector4 clip = mPanel.baseClipRegion;
		if ((mHorizontal ? clip.z : clip.w) <= 0f) {
			return;
		}
		Vector3 edge = new Vector3(clip.x + mLastOffset.x - clip.z * 0.5f, clip.y + mLastOffset.y + clip.w * 0.5f);
		edge = mTrans.InverseTransformPoint(mPanel.transform.TransformPoint(edge));

		int count = mChildren.Count;
		int first = Mathf.Clamp(IndexAt(mHorizontal ? edge.x : edge.y), minIndex, Mathf.Max(minIndex, lastIndex - count + 1));
		int last = Mathf.Min(first + count - 1, lastIndex);

		bool[] shown = new bool[count];
		List<int> free = new List<int>();
		for (int i = 0; i < count; i++) {
			int r = mRealIndex[i];
			if (first <= r && r <= last && !shown[r - first]) {
				shown[r - first] = true;
			} else {
				free.Add(i);
			}
		}
		int next = 0;
		for (int r = first; r <= last && next < free.Count; r++) {
			if (!shown[r - first]) {
				Show(free[next++], r);
			}
		}
	}

	/// <summary>Moves row i to realIndex and has it initialized; an index past the list is left empty.</summary>
	private void Show(int i, int realIndex) {
		if (realIndex < minIndex || lastIndex < realIndex) {
			return;
		}
		Transform t = mChildren[i];
		t.localPosition = ItemPosition(realIndex);
		mRealIndex[i] = realIndex;
		if (onInitializeItem != null) {
			onInitializeItem(t.gameObject, i, realIndex);
		}
	}
}
