/*
 * Drives the stamp chat bar for a multi-battle room over a Socket.IO connection. Sending a stamp
 * emits a "[stamp:id]" message, and each incoming "mb message" goes to every viewer of the current
 * screen mode. Init registers the socket callbacks and loads a sound; only after that load does it
 * connect and fill the recent-stamp row. Each RoomStatus assigned to data re-initializes the
 * viewers with member uids by slot and, when the lists are non-empty, replaces the atlas ids and
 * owned stamps, which are ordered by last use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using SocketIO;
using UnityEngine;

namespace MultiBattle
{
	internal class MultiBattleChatStamp : MonoBehaviour
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private ChatApiManager chatManager;

		[SerializeField]
		private TweenPosition tween;

		/// <summary>
		/// Tween y positions: the list is hidden at -424 and shown at -156, the same values the
		/// mode methods write as literals.
		/// </summary>
		private const int hidePosY = -424;

		private const int showPosY = -156;

		private const float duration = 0.1f;

		[SerializeField]
		private UISprite showListButtonSprite;

		[SerializeField]
		private UISprite arrowSprite;

		[SerializeField]
		private ChatStampSelectButtonContainer latestUseStamps;

		[SerializeField]
		private GameObject scrolls;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private List<MultiBattleStampViewer> viewersOnReady = new List<MultiBattleStampViewer>();

		[SerializeField]
		private List<MultiBattleStampViewer> viewersOnWait = new List<MultiBattleStampViewer>();

		/// <summary>
		/// Selects which set of viewers receives incoming messages; ChangeViewerMode switches it.
		/// </summary>
		private MultiBattlePanel.CONTENT currentMode = MultiBattlePanel.CONTENT.BATTLEREADY;

		private RoomStatus _data;

		private List<int> stampAtlasAssetIds = new List<int>();

		private List<long> myOwnStampMids = new List<long>();

		private bool isShowListNow = false;

		/// <summary>
		/// Owned stamp ids, most recently used first; the first four fill the quick row, and the
		/// list shows them in rows of four.
		/// </summary>
		private IEnumerable<long> actualUseStampMids = Enumerable.Empty<long>();

		private ChatStampUtility stampUtility;

		private AudioClip se;

		private const string seAssetName = "se/85";

		private const string seFileName = "85";

		private RoomStatus data { get
		{
			return this._data;
		} set
		{
			this._data = value;
			if (value != null)
			{
				List<MemberData> members = value.members;
				for (int i = 0; i < this.viewersOnReady.Count; i++)
				{
					// Viewer i gets the uid of member i, or an empty string when that slot is
					// missing or null; in a two-member room, viewers 2 and beyond get an empty
					// uid.
					this.viewersOnReady[i].Init((members.Count > i && members[i] != null) ? members[i].uid : string.Empty, this.se);
				}
				for (int j = 0; j < this.viewersOnWait.Count; j++)
				{
					this.viewersOnWait[j].Init((members.Count > j && members[j] != null) ? members[j].uid : string.Empty, this.se);
				}
			}
			// An empty list keeps the previous atlas ids, utility and order.
			if (value.stampAtlasAssetIds.Count > 0)
			{
				this.stampAtlasAssetIds = value.stampAtlasAssetIds;
				this.stampUtility = new ChatStampUtility(this.loader, value.stampAtlasAssetIds);
			}
			if (value.myOwnStampMids.Count > 0)
			{
				this.myOwnStampMids = value.myOwnStampMids;
				this.actualUseStampMids = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(this.myOwnStampMids);
			}
		} }

		internal void Init(RoomStatus data)
		{
			this.data = data;
			this.currentMode = MultiBattlePanel.CONTENT.BATTLEREADY;
			this.chatManager.SetEventCallback("connect", delegate(SocketIOEvent e)
			{
				// On connect, sends the session id, the player uid and the room id as host_uid.
				this.chatManager.Emit("mb connected", new Dictionary<string, string>
				{
					{
						"sessionid",
						MonoSingleton<ProtocolManager>.instance.GetSessionId()
					},
					{
						"uid",
						MonoSingleton<DataManager>.instance.playerData.uid
					},
					{
						"host_uid",
						data.roomid.ToString()
					}
				});
			});
			this.chatManager.SetEventCallback("error", delegate(SocketIOEvent e)
			{
			});
			this.chatManager.SetEventCallback("close", delegate(SocketIOEvent e)
			{
				this.chatManager.Close();
			});
			this.chatManager.SetEventCallback("mb connected", delegate(SocketIOEvent e)
			{
			});
			this.chatManager.SetEventCallback("mb message", delegate(SocketIOEvent e)
			{
				Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);
				string sender_uid = "0";
				e.data.GetField(ref sender_uid, "uid");
				string text = string.Empty;
				e.data.GetField(ref text, "text");
				// Only viewers of the current mode receive the message; any other mode drops it.
				switch (this.currentMode)
				{
				case MultiBattlePanel.CONTENT.BATTLEREADY:
					this.viewersOnReady.ForEach(delegate(MultiBattleStampViewer v)
					{
						v.ShowStamp(this.stampUtility, sender_uid, text);
					});
					break;
				case MultiBattlePanel.CONTENT.BATTLEWAIT:
					this.viewersOnWait.ForEach(delegate(MultiBattleStampViewer v)
					{
						v.ShowStamp(this.stampUtility, sender_uid, text);
					});
					break;
				}
			});
			this.loader.Add("se/85");
			this.loader.onLoad.Add(new EventDelegate(delegate
			{
				// Clearing onLoad keeps later Load calls from UpdateRoomStatus from repeating this
				// setup and reconnecting.
				this.loader.onLoad.Clear();
				this.se = (this.loader.LoadObject("se/85", "85") as AudioClip);
				this.UpdateRoomStatus(data);
				this.latestUseStamps.Init(this.stampUtility, this.actualUseStampMids.Take(4), new Action<long>(this.SendStamp));
				this.chatManager.Connect();
				this.ChangeHideListMode();
			}));
			this.loader.Load(true);
		}

		internal void UpdateRoomStatus(RoomStatus roomStatus)
		{
			this.data = roomStatus;
			this.loader.Load(true);
		}

		public void OnTapShowListButton()
		{
			if (this.isShowListNow)
			{
				this.ChangeHideListMode();
			}
			else
			{
				this.ChangeShowListMode();
			}
			// Each tap replays the tween from its start, with the direction set by the mode just
			// chosen.
			this.tween.enabled = true;
			this.tween.duration = 0.1f;
			this.tween.ResetToBeginning();
			this.tween.PlayForward();
		}

		private void ChangeHideListMode()
		{
			this.showListButtonSprite.spriteName = "stamp_btn_off";
			this.arrowSprite.spriteName = "common_stamp_arrow_up";
			this.isShowListNow = false;
			this.tween.@from = new Vector2(0f, -156f);
			this.tween.to = new Vector2(0f, -424f);
			this.latestUseStamps.gameObject.SetActive(true);
			this.scrolls.SetActive(false);
		}

		private void ChangeShowListMode()
		{
			this.showListButtonSprite.spriteName = "stamp_btn_on";
			this.arrowSprite.spriteName = "common_stamp_arrow_down";
			this.isShowListNow = true;
			this.tween.@from = new Vector2(0f, -424f);
			this.tween.to = new Vector2(0f, -156f);
			this.latestUseStamps.gameObject.SetActive(false);
			this.scrolls.SetActive(true);
			ScrollViewUtility.SetScrollView<IEnumerable<long>>(this.scrollView, this.itemPrefab, this.actualUseStampMids.Chunk(4).ToList<IEnumerable<long>>(), new UIScrollContent.OnInitializeItem(this.OnInitializeItem), 6);
		}

		private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// Row realIdx shows stamps 4*realIdx through 4*realIdx+3, so row 2 shows the ninth to
			// twelfth. Picking a stamp sends it and toggles the list closed.
			obj.GetComponent<ChatStampSelectButtonContainer>().Init(this.stampUtility, this.actualUseStampMids.Skip(4 * realIdx).Take(4).ToList<long>(), delegate(long stampMid)
			{
				this.SendStamp(stampMid);
				this.OnTapShowListButton();
			});
		}

		private void SendStamp(long stampMid)
		{
			this.chatManager.OnSendMessage(string.Format("[stamp:{0}]", stampMid), "mb message", "chat/multibattle/send/", new Dictionary<string, string>
			{
				{
					"host_uid",
					this.data.roomid.ToString()
				}
			}, null, null);
			// Records the time of use and reorders, so the stamp just sent moves to the front of
			// the quick row.
			ChatStampUtility.SetLastUsedStampId(stampMid);
			this.actualUseStampMids = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(this.myOwnStampMids);
			this.latestUseStamps.Init(this.stampUtility, this.actualUseStampMids.Take(4), new Action<long>(this.SendStamp));
		}

		internal void ChangeViewerMode(MultiBattlePanel.CONTENT content)
		{
			this.currentMode = content;
			// Clears stamps from both viewer sets so that none remain after the mode switch.
			this.viewersOnReady.ForEach(delegate(MultiBattleStampViewer v)
			{
				v.HideStamp();
			});
			this.viewersOnWait.ForEach(delegate(MultiBattleStampViewer v)
			{
				v.HideStamp();
			});
		}
	}
}
