/*
 * Edits the profile comment. Show loads the current text into the input; OnPressOk checks the text
 * for banned words and length and then sends it; the reply handler closes the popup on an ok
 * status or raises an alert. The pressed button is kept so that Hide can receive it after the
 * reply.
 */
using UnityEngine;

public class PopupProfileCommentEdit : UIPopup
{
	[SerializeField] UIInputEx commentInput;
	[HideInInspector] public string comment ;

	CharacterProfile parent;
	UIPopup.Callback callback;
	GameObject buttonObject = null;


	public void Show(CharacterProfile _parent, UIPopup.Callback _callback, string _cmt)
	{
		parent = _parent;
		callback = _callback;

		commentInput.value = _cmt;

		// comment is cleared on open and set only in OnPressOk, so it holds the last text
		// submitted, even a rejected one.
		comment = string.Empty;

		Show(callback);
	}

	// OK 押下
	public void OnPressOk(GameObject obj)
	{
		buttonObject = obj;

		comment = commentInput.value;
		//禁止ワード判定
		if (MonoSingleton<DataManager>.instance.FindNGWord(comment)) {
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			SceneManager.instance.AddScene(SceneId.Alert);
			return;
		}
		//文字制限
		if (commentInput.value.Length > 40) {
			Alert.cautionDesc = Localization.Get("CHR_PROFILE_COMMENT_WITHIN");
			SceneManager.instance.AddScene(SceneId.Alert);
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/profile/comment/";
		service.onRecieveResponse += OnReceiveProfileComment;
		service.request.param.Add("comment", comment);
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	public void OnReceiveProfileComment(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();
		
		var data = service.responseObject.param;
		string status = string.Empty;

		object val;
		if (data.TryGetValue("status", out val)) {
			status = val.ToString();
		}
		// Any status other than ok, including a missing one, gets the banned-word alert and the
		// popup stays open.
		if(status.Equals("ok")){
			Hide(buttonObject);
		}else{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			SceneManager.instance.AddScene(SceneId.Alert);
		}
	}
}
