/*
 * Lists incoming friend requests and handles accepting or rejecting them. Show requests the
 * received list, parses it into a FriendAppRecieveList and updates the parent's limit and pending
 * count. It then builds at most six rows in the scroll container once the icons load, leaving
 * further indices to OnInitializeItem. Every accept or reject outcome, success or error,
 * re-requests the list and shows the matching result popup.
 */
using UnityEngine;
using System;
using FriendData;

public class FriendApprovalView : FriendView
{
	FriendAppRecieveList friendList;

	CharacterIconAsset charIconAsset;

	public GameObject prefabItem;

	public AssetBundleLoader loader;

	public UIScrollContent container;

	public FriendApprovalPopup approvalPopup;
	public FriendDenyPopup denyPopup;

	/// <summary>
	/// Holds the last status read from the list response; it keeps its previous value when a
	/// response has none.
	/// </summary>
	public int status;

	public void Awake()
	{
	}

	public override void Show ()
	{
		base.Show ();
		RequestApproval ();

		parent.SetActiveExtention (false);
	}

	private void RequestApproval()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/apprecvlist/";
		service.onRecieveResponse += OnReceiveApproval;
		// The connect loading overlay is shown just below and hidden again in OnLoadAsset.
		service.isLoading = false; ;
		ProtocolManager.Request (service);

		SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveApproval(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;

		if( resParam.TryGetValue("status",out val) ){
			status = int.Parse( val.ToString() );
		}

		charIconAsset = new CharacterIconAsset (loader);
		friendList = new FriendAppRecieveList (charIconAsset, resParam);

		parent.FriendMax = friendList.max;
		parent.ApprovalNum = friendList.appNum;

		// Rendering waits for the asset bundle load, which calls back OnLoadAsset.
		EventDelegate.Set (loader.onLoad, OnLoadAsset);
		loader.Load (true);
	}
		
	public void OnLoadAsset()
	{
		SceneManager.instance.HideLoading (0f);

		container.ResetAll ();
		container.onInitializeItem = OnInitializeItem;
		container.minIndex = 0;
		container.maxIndex = friendList.users.Count - 1;
		// At most six row objects are created; with 10 users len is 6 while maxIndex is 9, so
		// later indices reach rows only through onInitializeItem.
		var len = Math.Min (friendList.users.Count, 6);

		for (int i = 0; i < len; i++) {
			GameObject obj = NGUITools.AddChild (container.gameObject, prefabItem);
			FriendApprovalItem item = obj.GetComponent<FriendApprovalItem> ();
			item.onApproval = OnApproval;
			item.onApprovalError = onApprovalError;

			item.onDeny = OnDeny;
			item.onDenyError = OnDenyError;

			// OnInitializeItem ignores wrapIdx, so 0 is passed here.
			OnInitializeItem (obj,0, i);
		}
		container.SortBasedOnScrollMovement ();
		container.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		FriendData.FriendUser user = friendList.users [realIdx];
		FriendApprovalItem item = obj.GetComponent<FriendApprovalItem> ();
		item.Init (user, charIconAsset);
	}

	public void OnApproval(FriendData.FriendUser user)
	{
		// These counts change locally before the refreshed list arrives; OnReceiveApproval then
		// overwrites ApprovalNum with the server's value, while FriendNum keeps this increment.
		parent.FriendNum++;
		parent.ApprovalNum--;

		RequestApproval ();

		approvalPopup.user = user;
		approvalPopup.status = 0;
		approvalPopup.Show ();

		// The parent callback receives the pending count after the decrement.
		if (parent.callbackAcceptFriendApproval != null) {
			parent.callbackAcceptFriendApproval (parent.ApprovalNum);
		}
	}

	public void onApprovalError(FriendData.FriendUser user,int status)
	{
		RequestApproval ();

		approvalPopup.user = user;
		approvalPopup.status = status;
		approvalPopup.Show ();
	}

	public void OnDeny(FriendData.FriendUser user)
	{
		parent.ApprovalNum--;

		RequestApproval ();

		denyPopup.user = user;
		denyPopup.status = 0;
		denyPopup.Show ();

		if (parent.callbackAcceptFriendApproval != null) {
			parent.callbackAcceptFriendApproval (parent.ApprovalNum);
		}
	}

	public void OnDenyError(FriendData.FriendUser user,int status)
	{
		RequestApproval ();

		denyPopup.user = user;
		denyPopup.status = status;
		denyPopup.Show ();
	}
}
