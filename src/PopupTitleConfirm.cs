/*
 * Asks the player to confirm a title made of a front ID and a back ID. Show looks the pair up only
 * to display its rank and name, and OnPressButton sends the pair to the title select endpoint when
 * the yes button is pressed. After the reply, or on any other button, the popup closes with the
 * pressed button.
 */
using UnityEngine;

public class PopupTitleConfirm : TitlePopup {
	[SerializeField] CharacterTitle.TitleInfo nextTitle;

	CharacterTitle parent;
	UIPopup.Callback callback;

	int frontTid;
	int backTid;
	
	GameObject buttonObject = null;


	public void Show(CharacterTitle _parent, UIPopup.Callback _callback,
		int _front, int _back)
	{
		parent = _parent;
		callback = _callback;

		// 確認するタイトルのID
		frontTid = _front;
		backTid = _back;

		// 确认表展用，
		TitleData title = TitleData.GetTitle(frontTid, backTid);
		nextTitle.rank = title.rank;
		nextTitle.title = title.name;

		
		Show(callback);
	}


	// 判定ボタンが押された
	public void OnPressButton(GameObject obj)
	{
		buttonObject = obj;

		// The tapped object's name picks the action: only yes sends a request, and any other name
		// closes the popup.
		if(buttonObject.name == "yes"){
			// 選択に進む
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "home/title/select/";
			service.onRecieveResponse += OnReceiveSelect;
			service.request.param.Add("front", frontTid.ToString());
			service.request.param.Add("back", backTid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}else{
			// キャンセルに進む
			Hide(buttonObject);
		}
	}


	// 選択成功
	public void OnReceiveSelect(ProtocolService.ProtocolServiceBase service)
	{
		// load hide
		SceneManager.instance.HideLoading();
		// Closes without reading the reply's contents.
		Hide(buttonObject);
	}

	/// <summary>
	/// Overridden as empty, so title data refreshes leave this popup unchanged.
	/// </summary>
	public override void OnTitleDataUpdate() {
		// 何もしない
	}
}
