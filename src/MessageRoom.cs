/*
 * Runs a one-to-one chat room. OnStartScene registers the socket callbacks first, then requests
 * the room's history. When the response has at least two users, it works out the local user's id
 * and loads chat assets. After loading it lays out every message with SetupSize, fills the chat
 * popup and opens the socket. Incoming "p message" events are filtered, sized from the previous
 * message's position and appended. OnSendActual sends input and keeps the text as pending if
 * sending fails. The next "p connected" event resends that pending text.
 */
using Commons;
using MessageRoomData;
using ProtocolService;
using SocketIO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MessageRoom : MonoBehaviour
{
	private const int defaultSize = 99999;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ChatApiManager chatManager;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private ChatRoomPopupPrefab chatPopup;

	private MessageDataList msglist;

	private string uid;

	private string cuid;

	/// <summary>
	/// Only the latest failed text is kept, because each failure overwrites pendingText.
	/// </summary>
	private bool isPending;
	private string pendingText;

	private void Awake()
	{
		this.main.SetActive(false);
	}

	public void OnStartScene(object bootParam)
	{
		MessageRoomBootParam messageRoomBootParam = bootParam as MessageRoomBootParam;
		// Without a MessageRoomBootParam the room falls back to a fixed partner id.
		if (messageRoomBootParam == null)
		{
			messageRoomBootParam = new MessageRoomBootParam();
			messageRoomBootParam.uid = 160524000000000L;
		}
		// On socket connect the session id, the local uid and the partner cuid are emitted. The
		// event name depends on the isUseChatAPI setting.
		this.chatManager.SetEventCallback("connect", delegate(SocketIOEvent e)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["sessionid"] = MonoSingleton<ProtocolManager>.instance.GetSessionId();
			args["uid"] = this.uid;
			args["cuid"] = this.cuid;
			if (MonoSingleton<SystemSetting>.instance.isUseChatAPI)
			{
				this.chatManager.Emit("p lconnected", args);
			}
			else
			{
				this.chatManager.Emit("p connected", args);
			}
		});
		this.chatManager.SetEventCallback("error", delegate(SocketIOEvent e)
		{
		});
		this.chatManager.SetEventCallback("close", delegate(SocketIOEvent e)
		{
			this.chatManager.Close();
		});
		// A pending send is retried once per connected event and the flag is cleared before the
		// resend.
		this.chatManager.SetEventCallback("p connected", delegate(SocketIOEvent e)
		{
			if (this.isPending)
			{
				this.isPending = false;
				this.OnSendActual(this.pendingText);
			}
		});
		this.chatManager.SetEventCallback("p message", delegate(SocketIOEvent e)
		{
			// A missing uid field leaves "0", so the message gets uid 0; missing text or date stay
			// empty.
			string uidText = "0";
			e.data.GetField(ref uidText, "uid");
			string msgText = string.Empty;
			e.data.GetField(ref msgText, "text");
			string dateText = string.Empty;
			e.data.GetField(ref dateText, "date");
			MessageData messageData = new MessageData
			{
				uid = long.Parse(uidText),
				msg = msgText,
				date = dateText
			};
			// Messages containing an NG word are dropped before they are sized or stored.
			if (MonoSingleton<DataManager>.instance.FindNGWord(msgText))
			{
				return;
			}
			// A new message starts where the last one ends, at pos - size. An empty list restarts
			// the layout at offset 0.
			if (this.msglist.messages != null && this.msglist.messages.Count > 0)
			{
				MessageData lastMessage = this.msglist.messages.Last<MessageData>();
				this.chatPopup.calcItem.SetupSize(messageData, lastMessage.pos - (float)lastMessage.size);
				this.msglist.messages.Add(messageData);
			}
			else
			{
				this.msglist.messages = new List<MessageData>();
				this.chatPopup.calcItem.SetupSize(messageData, 0f);
				this.msglist.messages.Add(messageData);
			}
			// A reversed popup gets a reversed copy, while a non-reversed popup shares the same
			// list instance that later messages are added to.
			this.chatPopup.messages = ((!this.chatPopup.isReverse) ? this.msglist.messages : this.msglist.messages.AsEnumerable<MessageRoomData.MessageData>().Reverse<MessageRoomData.MessageData>().ToList<MessageRoomData.MessageData>());
			this.chatPopup.ReloadMessageList();
		});
		this.cuid = messageRoomBootParam.uid.ToString();
		DefaultService defaultService = new DefaultService();
		defaultService.url = "message/room/";
		defaultService.request.param.Add("cuid", this.cuid);
		defaultService.onRecieveResponse += ((ProtocolService.ProtocolServiceBase response) => {
			IDictionary<string, object> param = response.responseObject.param;
			this.msglist = new MessageDataList(new CharacterIconAsset(this.loader), param);
			// With fewer than two users the room cannot tell who is who, so loading is hidden and
			// the scene closes.
			if (this.msglist.users.Count < 2)
			{
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MessageRoom);
			}
			else
			{
				// The local uid is whichever of the first two users is not the partner cuid.
				this.uid = ((!(this.cuid == this.msglist.users[0].uid.ToString())) ? this.msglist.users[0].uid.ToString() : this.msglist.users[1].uid.ToString());
				this.chatPopup.AddAsset(this.loader, new Action<string>(this.OnSendActual), this.msglist.chatBootParam);
				// The handler clears onLoad first so it runs once, even if the loader loads again.
				this.loader.onLoad.Add(new EventDelegate(delegate()
				{
					this.loader.onLoad.Clear();
					this.main.SetActive(true);
					// Offsets run from 0 downward, each message placed right below the previous
					// one.
					float offset = 0f;
					foreach (MessageData message in this.msglist.messages)
					{
						offset = this.chatPopup.calcItem.SetupSize(message, offset);
					}
					this.chatPopup.messages = this.msglist.messages;
					this.chatPopup.Init(ChatRoomPopupPrefab.CHATTYPE.PERSONAL, new UIWrapContent.OnInitializeItem(this.OnInitializeItem), new Action(this.OnClose));
					this.chatPopup.ReloadMessageList();
					MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
					// The socket connects only after the history is shown, so live messages append
					// after the loaded ones.
					this.chatManager.Connect();
				}));
				this.loader.Load(true);
			}
		});
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	private void OnSendActual(string text)
	{
		this.chatManager.OnSendMessage(text, "p message", "chat/room/send/", new Dictionary<string, string>
		{
			{
				"cuid",
				this.cuid
			}
		}, delegate
		{
			this.chatPopup.ClearInput();
		}, delegate
		{
			// The lambda captures this call's text, so a retry resends exactly the text that
			// failed.
			this.pendingText = text;
			this.isPending = true;
		});
	}

	public void OnClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MessageRoom);
	}

	private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (this.chatPopup.messages != null && this.chatPopup.messages.Count > 0 && this.chatPopup.messages.Count > realIndex)
		{
			MessageItem messageItem = go.GetComponent<MessageItem>();
			MessageData messageData = this.chatPopup.messages[realIndex];
			// A message not from users[0] is credited to users[1], which assumes a two-person
			// room.
			SendUser user = (messageData.uid != this.msglist.users[0].uid) ? this.msglist.users[1] : this.msglist.users[0];
			bool isSelf = messageData.uid.ToString() == this.uid;
			// Master and sub-master marks are always off in personal chat.
			bool isMaster = false;
			bool isSubmaster = false;
			messageItem.Init(user, user.name, this.chatPopup.iconAsset, messageData, isSelf, isMaster, isSubmaster, this.chatPopup.chatStamp);
		}
	}
}
