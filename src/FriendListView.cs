/*
 * Shows the player's friend list. Show requests the list, and the response becomes a FriendList
 * that sets the parent's friend count, limit, pending requests, extension price and extension
 * amount. Once the icon bundle loads, at most six rows are created and bound, with later indices
 * left to the container's onInitializeItem. Rows route message, comeback and remove actions back
 * to this view, and a completed removal refetches the whole list.
 */
using UnityEngine;
using System;
using FriendData;


public class FriendListView : FriendView
{
	FriendList friendList;

	CharacterIconAsset charIconAsset;

	public GameObject prefabItem;

	public AssetBundleLoader loader;

	public UIScrollContent container;

	public FriendRemovePopup popup;

	public void Awake()
	{
		// The removal popup reports back here, so the list reloads after the server responds.
		popup.onRemove = OnRemove;
	}

	public override void Show ()
	{
		base.Show ();
		RequestFriend ();

		parent.SetActiveExtention (true);
	}

	private void RequestFriend ()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "friend/";
		service.onRecieveResponse += OnReceiveFriendData;
		service.isLoading = false;
		ProtocolManager.Request( service );

		SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveFriendData(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;

		charIconAsset = new CharacterIconAsset (loader);
		friendList = new FriendList (charIconAsset, resParam);

		// FriendNum is the number of parsed entries rather than a response field.
		parent.FriendNum = friendList.users.Count;
		parent.FriendMax = friendList.max;
		parent.ApprovalNum = friendList.appNum;
		parent.ExpandPrice = friendList.maxPlusNeed;
		parent.ExpandNum = friendList.maxPlusNum;

		EventDelegate.Set (loader.onLoad, OnLoadAsset);
		loader.Load (true);
	}

	public void OnLoadAsset()
	{
		SceneManager.instance.HideLoading (0f);

		container.ResetAll ();
		container.onInitializeItem = OnInitializeItem;
		container.minIndex = 0;
		// With no friends, maxIndex is -1 and no rows are created.
		container.maxIndex = friendList.users.Count - 1;

		var len = Math.Min (friendList.users.Count, 6);
		for (int i = 0; i < len; i++) {
			GameObject obj = NGUITools.AddChild (container.gameObject, prefabItem);
			FriendListItem item = obj.GetComponent<FriendListItem> ();
			// Message, comeback and remove are wired on the rows.
			item.onMessage = OnMessage;
			item.onRemoveRequest = OnRemoveRequest;
			item.onCallComeback = OnCallComeback;
			OnInitializeItem (obj,0, i);
		}
		container.SortBasedOnScrollMovement ();
		container.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		// realIdx indexes friendList.users directly, so it must stay within minIndex through
		// maxIndex.
		FriendData.FriendUser user = friendList.users [realIdx];
		FriendListItem item = obj.GetComponent<FriendListItem> ();
		item.Init (user, charIconAsset);
	}

	public void OnRemoveRequest(FriendData.FriendUser user)
	{
		popup.user = user;
		popup.Show ();
	}

	public void OnMessage(FriendData.FriendUser user)
	{
		SceneManager.instance.AddScene (SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam () {
			uid = user.uid
		});

		SceneManager.instance.RemoveScene (SceneId.Friend);
	}

	private void OnCallComeback(FriendData.FriendUser userData)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/callcomeback/";
		// The uid is boxed to object for the parameter dictionary; when the response has a result,
		// its text is shown as-is in an alert.
		service.request.param.Add ("target", (object)userData.uid);
		service.onRecieveResponse += (response) => {
			object obj;
			if(response.responseObject.param.TryGetValue ("result", out obj)){
				Alert.cautionDesc = obj.ToString();
				SceneManager.instance.AddScene (SceneId.Alert,null);
			}
		};
		ProtocolManager.Request (service);
	}

	public void OnRemove()
	{
		Debug.LogError ("OnRemove");
		RequestFriend ();
	}
}
