/*
 * Edits the player's name. Show loads the current name into the input; OnChange keeps the submit
 * button enabled only for a valid length; OnPressOk checks for banned words and length before
 * sending. A reply with status ok closes the popup with the pressed button, and anything else
 * raises an alert.
 */
using UnityEngine;

public class PopupProfileNameEdit : UIPopup
{
	[SerializeField] UIInputEx nameInput;
	[SerializeField] Commons.LongTap submitButton;
	[HideInInspector] public string uname ;
	
	CharacterProfile parent;
	UIPopup.Callback callback;
	GameObject buttonObject = null;
	
	
	public void Show(CharacterProfile _parent, UIPopup.Callback _callback, string _cmt)
	{
		parent = _parent;
		callback = _callback;
		
		nameInput.value = _cmt;
		uname = string.Empty;

		Show(callback);
	}

	public void OnChange()
	{
		// Enables submit only for 1 to 8 characters; for example an empty input or 9 characters
		// disables it.
		submitButton.isEnabled = nameInput.value.Length > 0 && nameInput.value.Length <= 8;
	}
	
	// OK 押下
	public void OnPressOk(GameObject obj)
	{
		buttonObject = obj;
		
		uname = nameInput.value;
		//禁止ワード判定
		if (MonoSingleton<DataManager>.instance.FindNGWord(uname)) {
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			SceneManager.instance.AddScene(SceneId.Alert);
			return;
		}
		//文字制限
		if (uname.Length > 8) {
			Alert.cautionDesc = Localization.Get("CHR_PROFILE_USERNAME_WITHIN");
			SceneManager.instance.AddScene(SceneId.Alert);
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/profile/name/";
		// The name reply goes through OnReceiveProfileComment, which only compares the status with
		// ok.
		service.onRecieveResponse += OnReceiveProfileComment;
		service.request.param.Add("name", uname);
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	public void OnReceiveProfileComment(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();
		
		var data = service.responseObject.param;
		string status = string.Empty;

		object _val;
		if (data.TryGetValue("status", out _val)) {
			status  = _val.ToString();
		}

		// ok text
		if(status.Equals("ok")){
			Hide(buttonObject);
		}else{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			SceneManager.instance.AddScene(SceneId.Alert);
		}
	}
}
