using UnityEngine;

/// <summary>
/// Confirms buying a colosseum ticket with coins; Yes only calls onClickYes, the owner sends the
/// purchase.
/// </summary>
public class ColosseumPopupBuyConfirm : ShopConfirmPopup
{
	// 購入ボタン押下
	public new OnClickCallback onClickYes;

	public void AddAssets(AssetBundleLoader loader)
	{
	}

	/// <summary>
	/// Shows the price against the coins held; the balance after is not floored, so a price above
	/// the coins held shows a negative value.
	/// </summary>
	public void IconInitPopup(ItemIconAsset itemAsset, int price, int coin)
	{
		confirmTitle.text = Localization.Get("CLSM_BUY_TICKET_TITLE");
		confirmMessage.text = Localization.Format("CLSM_BUY_TICKET_CONFIRM_FORMAT", Localization.Get("CMN_COIN"), price);
		messageAdjust.Reposition();

		beforeOwn.num = coin;
		afterOwn.num = coin - price;
		SetContentsLabel();
	}

	public override void OnClickYes()
	{
		if (onClickYes != null)
		{
			onClickYes();
		}
	}
}
