/*
 * Popup for renaming a party. Show stores the ids and fills in the current name. OnChange enables
 * submit only for names of 1 to 6 characters. OnPressOk checks for NG words and a length over 8,
 * then posts party/setname with pgid, pid and name. A reply whose status is "ok" hides the popup
 * with the pressed button. Any other reply raises the NG-word alert.
 */
using System;
using Commons;
using UnityEngine;

public class PartyNameEdit : UIPopup
{
	[SerializeField]
	private UIInputEx nameInput;

	[SerializeField]
	private LongTap submitButton;

	[HideInInspector]
	public string pname;

	[HideInInspector]
	public int partyId;

	[HideInInspector]
	public int partyGid;

	private UIPopup.Callback callback;

	private GameObject buttonObject;

	public void Show(UIPopup.Callback _callback, int pid, string _cmt, int pgid = 0)
	{
		this.callback = _callback;
		this.nameInput.value = _cmt;
		this.partyId = pid;
		this.partyGid = pgid;
		// Stays empty until OK is pressed.
		this.pname = string.Empty;
		base.Show(this.callback);
	}

	public void OnChange()
	{
		// For example, a 6-character name enables submit, while an empty or 7-character name
		// disables it.
		this.submitButton.isEnabled = (this.nameInput.value.Length > 0 && this.nameInput.value.Length <= 6);
	}

	public void OnPressOk(GameObject obj)
	{
		this.buttonObject = obj;
		this.pname = this.nameInput.value;
		if (MonoSingleton<DataManager>.instance.FindNGWord(this.pname))
		{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return;
		}
		// A separate length check shows its own alert for names longer than 8 characters.
		if (this.pname.Length > 8)
		{
			Alert.cautionDesc = Localization.Get("GLD_NAME_WITHIN");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			return;
		}
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "party/setname/";
		defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceivePartySetName);
		defaultService.request.param.Add("pgid", this.partyGid);
		defaultService.request.param.Add("pid", this.partyId);
		defaultService.request.param.Add("name", this.pname);
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceivePartySetName(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		// A missing status leaves an empty string, which is not "ok", so it is handled as a
		// failure.
		string text = string.Empty;
		object obj;
		if (param.TryGetValue("status", out obj))
		{
			text = obj.ToString();
		}
		if (text.Equals("ok"))
		{
			// The button saved in OnPressOk is passed on to Hide.
			base.Hide(this.buttonObject);
		}
		else
		{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
		}
	}
}
