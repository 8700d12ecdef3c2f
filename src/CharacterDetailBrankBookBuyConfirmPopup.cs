/*
 * Reuses the shop confirmation popup to buy an item with coins. IconInitPopup fills the inherited
 * title, message, before-and-after coin counts and icon, then shows the popup; the yes button only
 * forwards to onClickYes.
 */
using UnityEngine;

public class CharacterDetailBrankBookBuyConfirmPopup : ShopConfirmPopup
{
	// 購入ボタン押下
	public OnClickCallback onClickYes;

	[SerializeField]
	GameObject unitSprite;

	[SerializeField]
	GameObject unitTexture;

	private string defaultColor;

	public void AddAssets(AssetBundleLoader loader)
	{
	}

	public void IconInitPopup (BonusData.Loaders loaders, BonusData.Item data, int price, int num = 1)
	{
		MasterData.Item item = MonoSingleton<DataManager>.instance.getItemData(data.mid);

		string iconName = Localization.Get("CMN_COIN");

		// タイトルとコメントの修正
		confirmTitle.text = Localization.Get("CHR_DETAIL_BUY_TITLE");
		afterLabel.text = Localization.Get("CHR_DETAIL_BUY_COUNT");

		// ローカライズ
		// localize
		Vector2 localPos = unitSprite.transform.localPosition;
		localPos.y = -50.0f;
		unitSprite.transform.localPosition = localPos;
		unitTexture.transform.localPosition = localPos;

		// num above 1 picks the plural format.
		confirmMessage.text = Localization.Format(((num>1) ? "CHR_DETAIL_BUY_CONFIRM_FORMAT_ANY" : "CHR_DETAIL_BUY_CONFIRM_FORMAT"),
			item.name, System.Environment.NewLine, iconName, price, num);

		messageAdjust.Reposition ();

		// The after value is current coins minus price, e.g. price 300 with 1,000 coins shows
		// 1,000 before and 700 after.
		beforeOwn.num = MonoSingleton<DataManager>.instance.playerData.coin;
		afterOwn.num  = MonoSingleton<DataManager>.instance.playerData.coin - price;
		SetContentsLabel ();

		icon.Init(loaders, data, false);

		gameObject.SetActive (true);
	}

	// 購入ボタン
	public override void OnClickYes()
	{
		if (onClickYes != null) {
			onClickYes.Invoke ();
		}
	}
}
