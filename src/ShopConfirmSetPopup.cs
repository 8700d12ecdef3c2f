/*
 * Confirm popup variant for set items. It fills a scrolling label with one localized line per
 * entry of the lineup's itemList, and resets the scroll view after filling and on every enable.
 */
using ShopData;
using UnityEngine;

public class ShopConfirmSetPopup : ShopConfirmPopup
{
	[SerializeField]
	private UIScrollView _scrollView;

	[SerializeField]
	private UILabel _contents;

	protected override void SetContentsLabel()
	{
		this._contents.text = string.Empty;
		foreach (ShopData.LineupItem.ItemInfo current in this._lineupItem.itemList)
		{
			this._contents.text += Localization.Format("SHOP_SET_ITEM_VIEWER_FORMAT", new object[]
			{
				current.name,
				current.num
			});
		}
		this._scrollView.ResetPosition();
	}

	private void OnEnable()
	{
		this._scrollView.ResetPosition();
	}
}
