/*
 * Shows the details of one owned title. Show copies number, rank, name, colour, count, type,
 * condition text and two extra strings from the given UserTitle into the labels, and fills both
 * title displays with the same title. OnButtonTap closes the popup; PurchaseCallback closes it and
 * asks the parent to reset its title data.
 */
using UnityEngine;

public class PopupTitleDetail : TitlePopup {
	[SerializeField] UILabel titleNo1;
	[SerializeField] UILabel titleNo2;
	[SerializeField] UILabel titleCount;
	[SerializeField] UILabel titleType;
	[SerializeField] UILabel titleCond;
	[SerializeField] UILabel titleAdd1;
	[SerializeField] UILabel titleAdd2;
	[SerializeField] CharacterTitle.TitleInfo title1;
	[SerializeField] CharacterTitle.TitleInfo title2;

	CharacterTitle parent;
	UIPopup.Callback callback;

	CharacterTitle.UserTitle userTitle;
	long playerMoney;

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, 
		CharacterTitle.UserTitle _userTitle)
	{
		parent = _parent;
		callback = _callback;

		userTitle = _userTitle;
		titleNo1.text = userTitle.title.no.ToString();
		title1.rank = userTitle.title.rank;
		title1.title = userTitle.title.name;
		title1.color = userTitle.title.color;
		titleCount.text = userTitle.count.ToString();
		titleType.text = userTitle.GetTypeString();
		titleCond.text = userTitle.title.text;
		titleAdd1.text = userTitle.GetCnd1String();
		titleAdd2.text = userTitle.GetCnd2String();
		// Falls back to 0 when no player data is loaded.
		playerMoney = MonoSingleton<DataManager>.instance.playerData != null ? MonoSingleton<DataManager>.instance.playerData.gran : 0;

		titleNo2.text = userTitle.title.no.ToString();
		title2.rank = userTitle.title.rank;
		title2.title = userTitle.title.name;
		title2.color = userTitle.title.color;

		Show(callback);
	}

	public override void OnTitleDataUpdate() {
		// 何もしない
	}

	// ボタンタップ
	public void OnButtonTap() {
		Hide(null);
	}

	// OK
	public void OnReceivePurchase(ProtocolService.ProtocolServiceBase service)	{
		// load hide
		SceneManager.instance.HideLoading();
	}

	/// <summary>
	/// Closes first, then has the parent CharacterTitle reset its title data.
	/// </summary>
	public void PurchaseCallback(object obj) {
		Hide(null);
		parent.ResetTitleData();
	}
}
