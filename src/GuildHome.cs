/*
 * Runs the guild home scene: it loads assets, fetches chat history over HTTP and then keeps guild
 * chat live over a socket. StartScene parses the guild data, registers socket callbacks and starts
 * the asset load. OnLoadAsset then requests the chat log, and only that response shows the main
 * view, lays out messages and connects the socket. History and live updates share one list,
 * messages. A send that cannot go out is kept as pendingText until the next "g connected".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commons;
using SocketIO;
using UnityEngine;

public partial class GuildHome : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private GuildHomeTop guildHomeTop;

	[SerializeField]
	private GuildHomeMenu guildHomeMenu;

	[SerializeField]
	private GuildHomeMemberList memberList;

	private BonusData.Loaders loaders;

	private GuildData.GuildHomeData homeData;

	public List<GuildHomeTopMessage> topMessages;

	[SerializeField]
	public GuildHomeChatRoom chatRoom;

	[SerializeField]
	private ChatApiManager chatManager;

	[SerializeField]
	private GuildTournamentRewardsPopup tournamentRewardPopup;

	[SerializeField]
	private LongTap eventButton;

	[SerializeField]
	private GuildHomeEvent eventView;

	[SerializeField]
	private GameObject topContents;

	[SerializeField]
	private GameObject expBar;

	private List<MessageRoomData.MessageData> messages;

	private bool isPending;
	private string pendingText;

	private void Awake()
	{
		// Main content stays hidden until the chat log arrives, and the event button stays hidden
		// until the parameter has an "event" key.
		main.gameObject.SetActive(false);
		guildHomeTop.gameObject.SetActive(true);
		eventButton.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		StartScene(param);
	}

	private void StartScene(object param)
	{
		IDictionary<string, object> dictionary = param as IDictionary<string, object>;
		object value;
		int num = 0;
		if (dictionary.TryGetValue("status", out value))
		{
			num = int.Parse(value.ToString());
		}
		// A missing or zero status sends the player to guild entry instead of building the home.
		if (num == 0)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
			return;
		}
		loader.Clear();
		loaders = new BonusData.Loaders(loader);
		if (dictionary.TryGetValue("guildinfo", out value))
		{
			homeData = new GuildData.GuildHomeData(loaders, value as IDictionary<string, object>);
		}
		if (dictionary.TryGetValue("bonus_list", out value))
		{
			tournamentRewardPopup.Init(loaders, value);
		}
		// The value 1 enables the button and any other value shows it disabled; a missing key
		// leaves it hidden from Awake.
		if (dictionary.TryGetValue("event", out param))
		{
			bool enabled = int.Parse(param.ToString()) == 1;
			eventButton.gameObject.SetActive(true);
			eventButton.isEnabled = enabled;
		}
		loader.Add("common_bg/common_bg_16");
		guildHomeTop.AddAsset(loaders, homeData);
		// Once the socket connects, the client identifies itself with session, user and guild ids.
		// The server's "g connected" reply then hides loading and resends one pending message.
		chatManager.SetEventCallback("connect", delegate
		{
			chatManager.Emit("g connected", new Dictionary<string, string>
			{
				{ "sessionid", MonoSingleton<ProtocolManager>.instance.GetSessionId() },
				{
					"uid",
					MonoSingleton<DataManager>.instance.playerData.uid
				},
				{ "gid", homeData.gid }
			});
		});
		chatManager.SetEventCallback("error", delegate(SocketIOEvent e)
		{
			Debug.LogError($"[Error]{e.name}:{e.data}");
		});
		chatManager.SetEventCallback("close", delegate
		{
			chatManager.Close();
		});
		chatManager.SetEventCallback("g connected", delegate
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			if (isPending)
			{
				isPending = false;
				OnSendActual(pendingText);
			}
		});
		chatManager.SetEventCallback("g message", delegate(SocketIOEvent e)
		{
			Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);
			string text = "0";
			// Missing fields keep their defaults, so a message without a uid is stored with uid 0.
			e.data.GetField(ref text, "uid");
			string value2 = string.Empty;
			e.data.GetField(ref value2, "text");
			string value3 = string.Empty;
			e.data.GetField(ref value3, "date");
			MessageRoomData.MessageData messageData = new MessageRoomData.MessageData
			{
				uid = long.Parse(text),
				msg = value2,
				date = value3
			};
			if (!MonoSingleton<DataManager>.instance.FindNGWord(value2))
			{
				// A new message starts at the last message's pos minus its size; for example, pos
				// -120 and size 40 give -160.
				if (messages != null && 0 < messages.Count)
				{
					MessageRoomData.MessageData messageData4 = messages.Last();
					chatRoom.calcItem.SetupSize(messageData, messageData4.pos - messageData4.size);
					messages.Add(messageData);
				}
				else
				{
					// With no earlier messages, a fresh list is handed to chatRoom and the first
					// message starts at offset 0.
					chatRoom.UpdateMessages(messages = new List<MessageRoomData.MessageData>());
					chatRoom.calcItem.SetupSize(messageData, 0f);
					messages.Add(messageData);
				}
				UpdateMessage();
			}
		});
		chatRoom.Init(loaders.loader, homeData, OnSendActual);
		// Set replaces any earlier onLoad handlers with OnLoadAsset.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_16", "bg.png") as Texture2D;
		RequestChatLog();
		tournamentRewardPopup.Show(false);
	}

	public void RequestChatLog()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/chatlog/";
		service.request.param.Add("gid", homeData.gid);
		service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			IDictionary<string, object> param = response.responseObject.param;
			object value2 = null;
			if (param.TryGetValue("messages", out value2))
			{
				// Messages with NG words are dropped before they reach chatRoom. Each entry is
				// parsed once for the check and again for the kept list.
				chatRoom.UpdateMessages(messages = (from m in (value2 as object[]).Where((object o) => !MonoSingleton<DataManager>.instance.FindNGWord(new MessageRoomData.MessageData(o as IDictionary<string, object>).msg))
					select new MessageRoomData.MessageData(m as IDictionary<string, object>)).ToList());
			}
			float num = 0f;
			// Positions build up from 0, with each SetupSize returning the offset for the next
			// message. If "messages" is missing, messages keeps its earlier value, or starts empty.
			if (messages == null)
			{
				messages = new List<MessageRoomData.MessageData>();
			}
			foreach (MessageRoomData.MessageData message in messages)
			{
				num = chatRoom.calcItem.SetupSize(message, num);
			}
			main.gameObject.SetActive(true);
			UpdateMessage();
			// The socket connects only after the history is laid out, so live messages are
			// appended after it.
			chatManager.Connect();
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			guildHomeTop.OnLoadAsset(loaders, homeData);
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
	}

	public void OnClickGuildMember()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", 0);
		service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			IDictionary<string, object> param = response.responseObject.param;
			object value2;
			int num = 0;
			if (param.TryGetValue("status", out value2))
			{
				num = int.Parse(value2.ToString());
			}
			// Here a non-zero status sends the player to guild entry. Zero refreshes member info
			// and opens the list once its assets load, which also hides the loading overlay shown
			// below.
			if (num != 0)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
			}
			else
			{
				loaders.loader.Clear();
				homeData.SetGuildMemberInfo(loaders, param);
				// This replaces the onLoad handlers of loaders.loader with the member list
				// callback.
				EventDelegate.Set(loaders.loader.onLoad, delegate
				{
					memberList.Init(loaders, homeData, 0);
					MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				});
				loaders.loader.Load(true);
			}
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickGuildMenu()
	{
		guildHomeTop.gameObject.SetActive(false);
		guildHomeMenu.ShowAndInit(loaders, homeData);
	}

	public void OnClickEventButton()
	{
		eventView.Show(OnEventViewEvent);
	}

	private void OnEventViewEvent(GuildHomeEvent.EVENT ev)
	{
		// OPEN hides the top contents and exp bar while the event view is up, and RETURN hides the
		// view and restores them; other events are ignored.
		switch (ev)
		{
		case GuildHomeEvent.EVENT.OPEN:
			topContents.SetActive(false);
			expBar.SetActive(false);
			break;
		case GuildHomeEvent.EVENT.RETURN:
			eventView.Hide();
			topContents.SetActive(true);
			expBar.SetActive(true);
			break;
		}
	}

	private void OnSendActual(string text)
	{
		// The first callback clears the input box. The second keeps the text and sets isPending,
		// so the "g connected" handler sends it again. Only one text is kept, and a later one
		// overwrites it.
		chatManager.OnSendMessage(text, "g message", "chat/guild/send/", null, delegate
		{
			chatRoom.ClearInput();
		}, delegate
		{
			pendingText = text;
			isPending = true;
		});
	}

	public void OnClickGuildChat()
	{
		// The unread reset is emitted over the socket only when the chat API setting is off.
		if (!MonoSingleton<SystemSetting>.instance.isUseChatAPI)
		{
			chatManager.Emit("g reset unread", null);
		}
	}
}
