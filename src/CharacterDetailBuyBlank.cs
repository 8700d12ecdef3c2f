using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers the blank books that the booklize precheck found short: status 1 is skill books, 2
/// ability books. The purchase goes to "card/buyblank/"; on success onClose gets "ok", the book
/// type and the count now held, as the skill book salvage popup does it.
/// </summary>
public class CharacterDetailBuyBlank : MonoBehaviour
{
	public delegate void OnClose(string obj, int type, int num);

	[SerializeField] AssetBundleLoader loader;
	[SerializeField] CharacterDetailBrankBookBuyConfirmPopup confirm;
	[SerializeField] GameObject result;
	[SerializeField] UILabel resultLabel;

	private BonusData.Loaders loaders;
	private OnClose callback;

	private BonusData.Item buyItem;
	private int shortType;
	private int price;
	// Defaults to 1 when the precheck reply has no "num".
	private int num = 1;

	public void Show(IDictionary<string, object> data, int status, OnClose _callback)
	{
		shortType = status;
		callback = _callback;

		if (loaders == null) {
			loaders = new BonusData.Loaders(loader);
		}

		object o;
		if (data.TryGetValue("item", out o)) {
			buyItem = new BonusData.Item(loaders, o as IDictionary<string, object>);
		}
		if (data.TryGetValue("price", out o)) {
			price = int.Parse(o.ToString());
		}
		num = 1;
		if (data.TryGetValue("num", out o)) {
			num = int.Parse(o.ToString());
		}

		confirm.onClickCancel = Hide;
		confirm.onClickNo = Hide;
		confirm.onClickYes = ExecuteBuy;

		// The item icon is shown once its assets are loaded.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		gameObject.SetActive(true);
		result.SetActive(false);
		confirm.IconInitPopup(loaders, buyItem, price, num);
	}

	public void Hide()
	{
		confirm.gameObject.SetActive(false);
		result.SetActive(false);
		gameObject.SetActive(false);
	}

	private void ExecuteBuy()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "card/buyblank/";
		service.request.param.Add("type", shortType);
		service.request.param.Add("num", num);
		service.onRecieveResponse += OnReceiveBuy;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	private void OnReceiveBuy(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		var data = service.responseObject.param;
		object o;
		if (!data.TryGetValue("status", out o)) {
			return;
		}
		switch (int.Parse(o.ToString())) {
			case 0:
				// 購入成功：所持数を返す
				int owned = 0;
				if (data.TryGetValue("owned", out o)) {
					owned = int.Parse(o.ToString());
				}
				ShowResult();
				if (callback != null) {
					callback("ok", shortType, owned);
				}
				break;
			case 1:
				// 石が足りない：ショップへ、戻ったら購入確認を出し直す
				Hide();
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = OnLoadAsset;
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
				break;
		}
	}

	private void ShowResult()
	{
		confirm.gameObject.SetActive(false);
		result.SetActive(true);
		resultLabel.text = Localization.Format(num > 1 ? "BOOK_CREATE_BUY_FORMAT_ANY" : "BOOK_CREATE_BUY_FORMAT",
			Localization.Get(shortType == 1 ? "CMN_SKILL_BOOKLIZE_ITEM" : "CMN_ABILITY_BOOKLIZE_ITEM"), num);
	}
}
