/*
 * Builds one prize category block: the category name and count, then one value row per prize under
 * the table. The heights returned by the rows are summed, and the block's widget grows to that sum
 * but never shrinks below its current height.
 */
using UnityEngine;

public class TreasureDrawPrizeItem : MonoBehaviour
{
	[SerializeField] private UIWidget widget;
	[SerializeField] private UILabel categoryLabel;
	[SerializeField] private UILabel numLabel;
	[SerializeField] private UITable itemTable;
	[SerializeField] private GameObject prizeValue;

	public void Init(TreasureDrawData.PrizeTicket data)
	{
		categoryLabel.text = data.category;
		numLabel.text = Localization.Format("CMN_CARD_UNIT_FORMAT", data.num);
		var sum = 0;
		foreach (var item in data.prizes)
		{
			var inst = NGUITools.AddChild(itemTable.gameObject, prizeValue);
			var value = inst.GetComponent<TreasureDrawPrizeItemValue>();
			sum += value.Init(item);
		}
		itemTable.Reposition();

		if (widget.height < sum)
		{
			widget.height = sum;
		}
	}
}
