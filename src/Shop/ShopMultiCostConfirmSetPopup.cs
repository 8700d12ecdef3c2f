/*
 * Confirm popup variant for set items: it fills a scrolling label with one formatted line per
 * entry in data.itemList, and resets the scroll view both after filling and whenever the popup is
 * enabled.
 */
using UnityEngine;
using ShopData;
using Commons;

namespace Shop
{
	/// <summary>
	/// ショップ 多種多様な消費アイテム購入、交換 確認ポップアップ「セッション商品用」
	/// </summary>
	internal class ShopMultiCostConfirmSetPopup : ShopMultiCostConfirmPopup
	{
		[SerializeField] private UIScrollView _scrollView;
		[SerializeField] private UILabel _contents;

		protected override void SetContentsLabel()
		{
			_contents.text = string.Empty;
			foreach(var itemInfo in data.itemList)
			{
				_contents.text += Localization.Format("SHOP_SET_ITEM_VIEWER_FORMAT", itemInfo.name, itemInfo.num);
			}

			// ビュワー位置調整
			_scrollView.ResetPosition();
		}

		protected override void ResetPosition()
		{
			base.ResetPosition();

			// テーブルのサイズを再計算させる
			_scrollView.ResetPosition();
		}
	}
}
