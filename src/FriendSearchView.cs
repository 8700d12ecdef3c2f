/*
 * Finds a player to befriend, either by a typed id or by an id received over Bluetooth, and shows
 * the player's own hand-over id for sharing. Show resets to the search panel and requests the
 * hand-over id into userId. A search posts a one-element searchids list. A non-empty result loads
 * icons and then switches to the apply panel with the first user, while an empty result shows an
 * invalid-id message. Apply outcomes come back through the applyItem delegates set in Awake.
 */
using UnityEngine;
using FriendData;
using System.Collections.Generic;
using System;

public class FriendSearchView : FriendView
{
	public UIInputEx searchId;

	[SerializeField] private UILabel searchIdLabel;

	public UIInputEx userId;

	FriendSearchList searchList;

	CharacterIconAsset charIconAsset;

	public AssetBundleLoader loader;

	public FriendMessagePopup popup;

	public GameObject friendApp;

	public GameObject search;

	public FriendApplyItem applyItem;

	public FriendApplyPopup applyPopup;

	[SerializeField] private UITable buttonTable;
	[SerializeField] private GameObject sendButton;

	/// <summary>
	/// True when the latest search used a uid received over Bluetooth; it is passed to applyItem
	/// when the result is shown.
	/// </summary>
	bool isBest;

	public void Awake()
	{
		searchIdLabel.text = Localization.Get ("FRND_SEARCH_BOX_INIT_STR");
		applyItem.onApply = OnApply;
		applyItem.onApplyError = OnApplyError;
	}

	public override void Show ()
	{
		base.Show ();

		NGUITools.SetActive (search, true);
		NGUITools.SetActive (friendApp, false);

		RequestHandOver ();

		parent.SetActiveExtention (false);

		// Disabling the BoxCollider stops taps from reaching the userId input.
		userId.gameObject.GetComponent<BoxCollider> ().enabled = false;

		sendButton.SetActive (true);
		buttonTable.Reposition ();
	}

	public override void Hide()
	{
		base.Hide ();

		// Leaving the view also stops any Bluetooth search in progress.
		BluetoothPlugin.instance.StopSearch ();
	}

	public void OnDestroy()
	{
	}

	public void RequestHandOver()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "home/handover/";
		service.onRecieveResponse += OnReceiveHandOver;
		ProtocolManager.Request (service);
	}

	public void OnReceiveHandOver(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;
		if (resParam.TryGetValue ("hoid", out val)) {
			userId.value = val.ToString ();
		}else{
			userId.value = string.Empty;
		}
	}

	public void OnSearch()
	{
		RequestSearch ();
	}

	public void RequestSearch()
	{
		isBest = false;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/search/";
		service.onRecieveResponse += OnReceiveSearch;
		// Both overloads set isBest before sending, so OnLoadAsset uses the flag from the latest
		// request.
		service.request.param.Add ("searchids", new List<string>{searchId.value});
		ProtocolManager.Request (service);
	}

	public void RequestSearch(string uid)
	{
		isBest = true;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/search/";
		service.onRecieveResponse += OnReceiveSearch;
		service.request.param.Add ("searchids", new List<string>{uid});
		ProtocolManager.Request (service);
	}

	public void OnReceiveSearch(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;

		charIconAsset = new CharacterIconAsset (loader);
		searchList = new FriendSearchList (charIconAsset, resParam);

		parent.FriendMax = searchList.max;

		Debug.LogWarning (searchList.users.Count);
		if (searchList.users.Count > 0) {
			EventDelegate.Set (loader.onLoad, OnLoadAsset);
			loader.Load (true);
		} else {
			popup.Show(Localization.Get ("FRND_INVALID_ID"));
		}
	}

	public void OnLoadAsset()
	{
		NGUITools.SetActive (search, false);
		NGUITools.SetActive (friendApp, true);

		applyItem.isBest = isBest;

		// Only users[0] is shown, even when several results are returned.
		applyItem.Init (searchList.users[0], charIconAsset);
	}

	public void OnApply(FriendData.FriendUser user)
	{
		// The popup is bound to the first search result rather than to the user argument.
		applyPopup.user = searchList.users[0];
		applyPopup.Show ();
	}

	public void OnApplyError(FriendData.FriendUser user,int status)
	{
		// Statuses 2 to 4 match FriendPopup.ErrorMassage, 1 has its own message, and any other
		// value gives the generic error.
		if (status == 1) {
			popup.Show (Localization.Get ("FRND_REGISTER_ALREADY"));
		} else if (status == 2) {
			popup.Show (Localization.Get ("FRND_MAX_MYSELF"));
		} else if (status == 3) {
			popup.Show (Localization.Get ("FRND_MAX_OTHER"));
		} else if (status == 4) {
			popup.Show (Localization.Get ("FRND_APPLY_PERIOD"));
		} else {
			popup.Show (Localization.Get ("FRND_APPLY_ERROR"));
		}
	}

	public void OnCopy()
	{
		ClipBoard.value = userId.value;
	}

	public void OnBluetoothSearch()
	{
	}

	public void OnReciveUid(string uid)
	{
		SceneManager.instance.HideLoading (0f);

		// Cancels any pending Invoke of StopSearch so its not-found path does not run after a uid
		// arrives.
		CancelInvoke ("StopSearch");

		BluetoothPlugin.instance.StopSearch ();
		RequestSearch (uid);
	}

	public void StopSearch()
	{
		SceneManager.instance.HideLoading (0f);
		BluetoothPlugin.instance.StopSearch ();
		// Ends the Bluetooth search with a not-found message.
		popup.Show (Localization.Get ("FRND_NOT_FOUND_NEAR"));
	}

	public void OnBack()
	{
		NGUITools.SetActive (search, true);
		NGUITools.SetActive (friendApp, false);
	}

	public void OnSendFriendCode()
	{
		// The share message embeds the player's own hand-over id from userId.
		string msg = Localization.Format ("FRND_TRY_MSG_FORMAT",userId.value);
		string url = "https://play.google.com/store/apps/details?id=jp.quasatec.alchro&hl=ja";

		SocialConnector.Share (msg, url);
	}
}
