/*
 * Shows the unread-message list scene. OnStartScene stores the caller's callback and requests the
 * list. The response builds per-sender entries and queues their icons. OnLoadAsset fills the
 * scroll view after the asset loader finishes and shows a notice when the list is empty. Tapping
 * an entry can signal the callback, then replaces this scene with the message room for that
 * sender.
 */
using MessageRoomData;
using ProtocolService;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageList : MonoBehaviour
{
	public class BootParam
	{
		public MessageList.CallBackAccessUnreadChat del;
	}

	public delegate void CallBackAccessUnreadChat();

	public MessageList.CallBackAccessUnreadChat callback;

	public AssetBundleLoader loader;

	public GameObject main;

	public UIScrollView scrollView;

	public GameObject prefabItem;

	[SerializeField]
	private GameObject noticePopup;

	private CharacterIconAsset iconAsset;

	private UnreadMessageDataList unreadList;

	private List<UnreadMessageData> contents = new List<UnreadMessageData>();

	public void Awake()
	{
		this.main.SetActive(false);
		// The icon asset is bound to this scene's loader once. Entry construction queues icon ids
		// on it before Load runs.
		this.iconAsset = new CharacterIconAsset(this.loader);
	}

	public void OnStartScene(object bootParam)
	{
		// bootParam must be a BootParam; any other type makes this cast throw.
		this.callback = ((MessageList.BootParam)bootParam).del;
		DefaultService defaultService = new DefaultService();
		defaultService.url = "message/list/";
		defaultService.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(this.OnReceiveResponse);
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveResponse(ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		// Building the list also queues each sender's icon id on iconAsset, so the loader started
		// below fetches them.
		this.unreadList = new UnreadMessageDataList(this.iconAsset, param);
		this.contents.Clear();
		foreach (UnreadMessageData current in this.unreadList.users)
		{
			this.contents.Add(current);
		}
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		this.main.SetActive(true);
		Commons.ScrollViewUtility.SetScrollView<MessageRoomData.UnreadMessageData>(this.scrollView, this.prefabItem, this.contents, new UIScrollContent.OnInitializeItem(this.OnInitializeItem), this.unreadList.users.Count);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		// The empty-list notice is shown only when the server returned no users.
		this.noticePopup.SetActive(this.unreadList.users.Count == 0);
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		// Indices past the end of contents are ignored, so extra recycled rows keep their old
		// content.
		if (this.contents.Count <= realIdx)
		{
			return;
		}
		UnreadMessageItem component = obj.GetComponent<UnreadMessageItem>();
		component.Init(this.contents[realIdx], this.iconAsset);
		// The delegate calls OnClickMessage by name and passes this row's component as its
		// argument.
		EventDelegate item = new EventDelegate();
		item.target = this;
		item.methodName = "OnClickMessage";
		item.parameters[0].obj = component;
		component.onClickMessage.Add(item);
	}

	public void HideNoticePopup()
	{
		this.noticePopup.SetActive(false);
	}

	public void OnClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MessageList);
	}

	public void OnClickMessage(UnreadMessageItem item)
	{
		// The callback fires only for entries that have unread messages, so num 0 opens the room
		// without signalling.
		if (item.data.num != 0 && this.callback != null)
		{
			this.callback();
		}
		// This scene is removed before the room is added, so the list and the room are never open
		// together.
		MonoSingleton<SceneManager>.instance.RemoveScene(base.GetComponent<SceneRoot>().sceneId);
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.MessageRoom, new MessageRoomBootParam
		{
			uid = item.data.sendUser.uid
		});
	}
}
