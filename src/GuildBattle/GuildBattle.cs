/*
 * Runs a guild battle screen: it fetches the entry state, loads the background, character icons
 * and home skeletons, then shows the guild icons and the party's cooldowns. After loading, Update
 * polls the status endpoint every few seconds and redraws guild icons, move particles, the
 * remaining-time label and the battle log. polingService doubles as a busy flag, because polling
 * only starts while it is null, so battle, miracle and pending requests block polling by leaving
 * it non-null. Popups chain through close callbacks: confirm leads to select, which leads to a
 * battle or chain request, and any non-zero result code ends the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace GuildBattle
{
	public class GuildBattle : MonoBehaviour
	{
		/// <summary>
		/// One party slot: the slider shows cooldown progress and the battle object replaces it
		/// once the cooldown reaches 1.
		/// </summary>
		[Serializable]
		public class CharaIconInfo
		{
			public PlainCharacterIcon icon;
			public UISlider slider;
			public GameObject battle;
		}

		[SerializeField]
		private List<GuildIcon> guilds = new List<GuildIcon>();
		[SerializeField]
		private List<CharaIconInfo> charIcons = new List<CharaIconInfo>();
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private GameObject mainPanel;
		[SerializeField]
		private UITexture bgTexture;
		[SerializeField]
		private GameObject maskPanel;
		[SerializeField]
		private GameObject container;
		[SerializeField]
		private GameObject prefab;
		[SerializeField]
		private GuildBattleConfirm confirmPopup;
		[SerializeField]
		private GuildBattleSelect selectPopup;
		[SerializeField]
		private GuildBattleChain chainPopup;
		[SerializeField]
		private GuildBattleResult resultPopup;
		[SerializeField]
		private GuildBattleMiracleResult miraclePopup;
		[SerializeField]
		private GuildBattleMember memberPopup;
		[SerializeField]
		private GuildBattleDetail deailPopup;
		[SerializeField]
		private GuildBattleItem itemPopup;
		[SerializeField]
		private BattleLoader battleLoader;
		[SerializeField]
		private UILabel remainLabel;
		[SerializeField]
		private VariableList itemList;
		[SerializeField]
		private LogItem itemPrefab;
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private UILabel logLabel;
		[SerializeField]
		private GameObject indicator;

		public enum LOGTYPE
		{
			CHAT, BATTLE
		}

		[HideInInspector]
		public BattleEntry entryData;
		[HideInInspector]
		public GuildStatus guildStatus;
		private CharacterIconAsset iconAsset;
		private ProtocolService.DefaultService polingService;
		/// <summary>
		/// Picks the background bundle as "battle_bg/battle_bg_" plus this number, used both when
		/// queuing and when reading the texture.
		/// </summary>
		private int groundId = 64;
		/// <summary>
		/// Time.time of the last finished poll; Update polls once Time.time passes this plus
		/// updateDuration, and resetting it to 0 forces an early poll.
		/// </summary>
		private float prevTime = 0f;
		/// <summary>
		/// Upper bound on battleLog entries kept after status updates append new ones.
		/// </summary>
		private static int MAXLOG = 100;
		private float updateDuration = 5f;
		private LOGTYPE logType;
		private List<SpineUtility.SpineAsset> spineAsset = new List<SpineUtility.SpineAsset>();
		private GuildIcon targetIcon;
		private List<IVariableListItem> listItems = new List<IVariableListItem>();
		private List<BattleLog> battleLog = new List<BattleLog>();
		private BattleExecute battleData;
		/// <summary>
		/// Slider value to restore when the log list is rebuilt, so new entries don't jump the
		/// scroll position; 1 resets it.
		/// </summary>
		private float lastSlider = 1f;
		/// <summary>
		/// Last Time.time*2 and Time.time*5 buckets that were drawn, used to throttle cooldown and
		/// remaining-time refreshes.
		/// </summary>
		private long lastUpdateCTime;
		private long lastUpdateReamin;

		/// <summary>
		/// Pairs an asset bundle name with the animation to play, looked up by a guild icon's
		/// homeType.
		/// </summary>
		public class SpineInfo
		{
			public string name;
			public string anim;
			public SpineInfo(string name, string anim)
			{
				this.name = name;
				this.anim = anim;
			}
		}

		private List<SpineInfo> spineInfo = new List<SpineInfo>
		{
			new SpineInfo("guild/battle/phome", "guildicon_p"),
			new SpineInfo("guild/battle/ehome", "guildicon_p"),
		};

		public class PointInfo
		{
			public GuildIcon from;
			public GuildIcon to;
			public int point;
			public PointInfo(GuildIcon from, GuildIcon to, int point)
			{
				this.from = from;
				this.to = to;
				this.point = point;
			}
		}

		/// <summary>
		/// A non-null polingService here keeps Update from polling before the entry data and assets
		/// exist; OnLoadAsset clears it.
		/// </summary>
		private void Awake()
		{
			mainPanel.SetActive(false);
			indicator.gameObject.SetActive(false);
			polingService = new ProtocolService.DefaultService();
		}

		/// <summary>
		/// Starts the scene by requesting the entry data; OnReceiveEntry continues once the
		/// response arrives.
		/// </summary>
		public void OnStartScene(object param)
		{
			itemList.Reset();
			ProtocolService.DefaultService svc = new ProtocolService.DefaultService();
			svc.url = "guildbattle/entry/";
			svc.onRecieveResponse += OnReceiveEntry;
			svc.request.param.Add("pgid", "0");
			svc.isLoading = false;
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			ProtocolManager.Request(svc);
		}

		private void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
		{
			// Any non-zero rcode ends the battle screen before any asset is loaded.
			entryData = new BattleEntry(service.responseObject.param);
			if(entryData.rcode != 0)
			{
				SceneManager.instance.HideLoading();
				FinishGuildBattle();
				return;
			}

			if(iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			// Clears the loader and queues the background, every non-zero character master id and
			// both home skeletons, then OnLoadAsset runs once they are loaded.
			loader.Clear();
			loader.Add("battle_bg/battle_bg_" + groundId.ToString());
			foreach(var chara in entryData.chara)
			{
				if(chara.mid != 0)
				{
					iconAsset.AddLoadMasterId(chara.mid);
				}
			}
			foreach(var info in spineInfo)
			{
				loader.Add(info.name);
			}
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		/// <summary>
		/// Builds the screen from loaded assets and entryData, then clears polingService so Update
		/// begins polling.
		/// </summary>
		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading();
			mainPanel.SetActive(true);

			foreach(var info in spineInfo)
			{
				spineAsset.Add(new SpineUtility.SpineAssetDirect(info.name, "skeleton"));
			}

			for(int i = 0; i < guilds.Count; ++i)
			{
				// homeType is an index into spineInfo, which holds two entries, so it must be 0 or
				// 1.
				int homeType = (int)guilds[i].homeType;
				guilds[i].Init(loader, spineAsset[homeType], spineInfo[homeType].anim, 1);
			}

			bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_" + groundId.ToString(), "bg.png") as Texture2D;

			// Slots past the number of entry characters are initialised with null data.
			for(int i = 0; i < charIcons.Count; ++i)
			{
				if(i < entryData.chara.Count)
				{
					charIcons[i].icon.Init(entryData.chara[i], iconAsset);
				}
				else
				{
					charIcons[i].icon.Init(null, iconAsset);
				}
			}
			// Both guild lists are reordered first, so index 0 holds the player's own guild before
			// the icons are filled by position.
			UpdateGuildData(entryData, entryData.guild);
			UpdateGuildData(entryData, entryData.status.guild);
			guildStatus = entryData.status;
			SetupGuildIcon(entryData.guild);
			// The first icon update runs with enableArrow off and no move list, so no move
			// particles play for the initial state.
			EnableIconAllow(false);
			UpdateGuildIcon(entryData.status.guild, null);
			EnableIconAllow(true);
			lastSlider = 1f;
			UpdateLog();
			polingService = null;
			prevTime = Time.time;
		}

		/// <summary>
		/// Toggles between chat and battle views; the battle view fetches the full log from the
		/// server before drawing.
		/// </summary>
		public void OnPressLogButton()
		{
			if(logType == LOGTYPE.BATTLE)
			{
				logType = LOGTYPE.CHAT;
			}
			else
			{
				logType = LOGTYPE.BATTLE;
			}
			itemList.Reset();
			if(logType == LOGTYPE.BATTLE)
			{
				RequestBattleLog();
			}
			else
			{
				UpdateLog();
			}
		}

		private void RequestBattleLog()
		{
			ProtocolService.DefaultService svc = new ProtocolService.DefaultService();
			svc.url = "guildbattle/log/";
			svc.onRecieveResponse += OnReceiveBattleLog;
			svc.isLoading = false;
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			ProtocolManager.Request(svc);
		}

		/// <summary>
		/// Replaces the whole battle log with the response's "logs" array, each entry converted
		/// through ToString, and scrolls back to position 1.
		/// </summary>
		private void OnReceiveBattleLog(ProtocolService.ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading();
			battleLog.Clear();
			object objval;
			if(service.responseObject.param.TryGetValue("logs", out objval))
			{
				foreach(var obj in objval as object[])
				{
					battleLog.Add(new BattleLog(obj.ToString()));
				}
			}
			lastSlider = 1f;
			UpdateLog();
		}

		/// <summary>
		/// The label names the other view the button switches to; chat mode shows an empty list,
		/// while battle mode lays out the stored log entries.
		/// </summary>
		private void UpdateLog()
		{
			if(logType == LOGTYPE.CHAT)
			{
				logLabel.text = Localization.Get("CMN_LOG");
				itemList.onReset = null;
				itemList.Init(new List<IVariableListItem>(), itemPrefab.gameObject, 8);
			}
			else
			{
				logLabel.text = Localization.Get("CMN_CHAT");
				listItems.Clear();
				// Each item is 4 units taller than its text. For example, heights of 20 and 26
				// give sizes 24 and 30, so the first pos is 12 and the second is 12 − 24 = −12.
				float pos = 0f;
				bool find = true;
				foreach(var log in battleLog)
				{
					int size = itemPrefab.CalcHeight(log.text) + 4;
					var item = new ListItem(log.time, log.text);
					if(find)
					{
						pos = size / 2f;
						find = false;
					}
					item.size = size;
					item.pos = pos;
					pos -= size;
					listItems.Add(item);
				}
				slider.value = lastSlider;
				itemList.onReset = OnReset;
				itemList.Init(listItems, itemPrefab.gameObject, 20);
			}
		}

		/// <summary>
		/// Blanks a recycled list row's time and text so stale log text isn't shown.
		/// </summary>
		private void OnReset(GameObject go)
		{
			var log = go.GetComponent<LogItem>();
			if(log != null)
			{
				log.time = string.Empty;
				log.text = string.Empty;
			}
		}

		/// <summary>
		/// Moves the guild whose gid matches the entry's own gid to the front of the list, leaving
		/// the order unchanged when none matches.
		/// </summary>
		private void UpdateGuildData(BattleEntry entry, List<GuildInfo> guild)
		{
			GuildInfo myguild = null;
			foreach(var item in guild)
			{
				if(item.gid == entry.gid)
				{
					myguild = item;
					break;
				}
			}
			if(myguild != null)
			{
				guild.Remove(myguild);
				guild.Insert(0, myguild);
			}
		}

		/// <summary>
		/// Returns false without sending while a request is still pending, otherwise starts one
		/// status poll; "log" is "1" only in battle view so new log lines come back.
		/// </summary>
		private bool UpdateStatus()
		{
			if(polingService != null)
			{
				return false;
			}
			polingService = new ProtocolService.DefaultService();
			polingService.url = "guildbattle/status/";
			polingService.onRecieveResponse += OnReceiveUpdate;
			polingService.request.param.Add("log", (logType == LOGTYPE.BATTLE) ? "1" : "0");
			polingService.isLoading = false;
			ProtocolManager.Request(polingService);
			indicator.gameObject.SetActive(true);
			return true;
		}

		/// <summary>
		/// On success, stores the new status, redraws the icons and appends log lines. On failure,
		/// the early return keeps polingService set, so polling never resumes.
		/// </summary>
		private void OnReceiveUpdate(ProtocolService.ProtocolServiceBase service)
		{
			indicator.gameObject.SetActive(false);
			var status = new BattleStatus(service.responseObject.param);
			if(status.rcode == 0)
			{
				guildStatus = status.status;
				UpdateGuildData(entryData, guildStatus.guild);
				UpdateGuildIcon(guildStatus.guild, guildStatus.move);
				if(logType == LOGTYPE.BATTLE && guildStatus.log.Count > 0)
				{
					battleLog.AddRange(guildStatus.log);
					// Keeps only the newest MAXLOG entries; for example, 95 stored plus 10 new
					// gives 105, so the first 5 are skipped.
					if(battleLog.Count > MAXLOG)
					{
						battleLog = battleLog.Skip(battleLog.Count - MAXLOG).Take(MAXLOG).ToList();
					}
					lastSlider = slider.value;
					UpdateLog();
				}
			}
			else
			{
				FinishGuildBattle();
				return;
			}
			polingService = null;
			prevTime = Time.time;
		}

		/// <summary>
		/// Fills icon i from ginfo[i]; an icon with no entry or a zero gid is hidden and its gid is
		/// set to 0, so GetIcon won't match it.
		/// </summary>
		private void SetupGuildIcon(List<GuildInfo> ginfo)
		{
			for(int i = 0; i < guilds.Count; ++i)
			{
				var icon = guilds[i];

				if(i < ginfo.Count && ginfo[i].gid != 0)
				{
					icon.gameObject.SetActive(true);
					var info = ginfo[i];
					icon.info = info;
					icon.gid = info.gid;
					icon.name = info.name;
					icon.rank = info.rank;
					icon.miracle = (info.efid != 0);
				}
				else
				{
					icon.gameObject.SetActive(false);
					icon.gid = 0;
				}
			}
		}

		/// <summary>
		/// Only icons still active are refreshed, so one hidden once stays hidden; afterwards,
		/// every reported move is animated between icons found by gid.
		/// </summary>
		private void UpdateGuildIcon(List<GuildInfo> ginfo, List<MoveInfo> minfo)
		{
			for(int i = 0; i < guilds.Count; ++i)
			{
				var icon = guilds[i];

				if(icon.gameObject.activeSelf && i < ginfo.Count && ginfo[i].gid != 0)
				{
					icon.gameObject.SetActive(true);
					var info = ginfo[i];
					icon.info = info;
					icon.gid = info.gid;
					icon.point = info.point;
					icon.rank = info.rank;
					icon.SetAnimation(info.anim);
					icon.miracle = (info.efid != 0);
					icon.chain = info.chain;
				}
				else
				{
					icon.gameObject.SetActive(false);
					icon.gid = 0;
				}
			}

			if(minfo != null)
			{
				foreach(var info in minfo)
				{
					MovePoint(info.from, info.to);
				}
			}
		}

		private void EnableIconAllow(bool enable)
		{
			foreach(var icon in guilds)
			{
				icon.enableArrow = enable;
			}
		}

		/// <summary>
		/// Cancels any pending poll and switches to the finish scene; every error and "exit" path
		/// ends here.
		/// </summary>
		private void FinishGuildBattle()
		{
			SceneManager.instance.HideLoading();
		
			Clear();
			SceneManager.instance.ChangeScene(SceneId.GuildBattleFinish);
		}

		/// <summary>
		/// Marking the pending poll as cancelled before leaving the scene stops its response from
		/// being handled.
		/// </summary>
		private void Clear()
		{
			if(polingService != null)
			{
				polingService.isCancel = true;
			}
			SceneManager.instance.HideLoading();
		}

		/// <summary>
		/// Dispatches on the pressed object's name; unknown names do nothing.
		/// </summary>
		public void OnPressButton(GameObject go)
		{
			var name = go.name;
			if(name == "member")
			{
				memberPopup.Show();
			}
			else if(name == "item")
			{
				itemPopup.Show(this, OnCloseItemUse);
			}
			else if(name == "home")
			{
				Clear();
				SceneManager.instance.ChangeScene(SceneId.MyPage);
			}
		}

		private void OnCloseItemUse(object obj)
		{
			if(obj.ToString() == "exit")
			{
				FinishGuildBattle();
			}
		}

		/// <summary>
		/// Icon "0" opens the detail popup for the own guild, and icons "1" to "4" open the confirm
		/// popup for that target.
		/// </summary>
		public void OnPressGuildIcon(GuildIcon icon)
		{
			var name = icon.gameObject.name;
			if(name == "0")
			{
				deailPopup.Show(OnCloseDetail, icon, this);
			}
			else if(name == "1" || name == "2" || name == "3" || name == "4")
			{
				targetIcon = icon;
				confirmPopup.Show(OnCloseConfirm, targetIcon);
			}
		}

		/// <summary>
		/// Battle and chain both open the select popup with guilds[0] and the chosen target,
		/// differing only in mode.
		/// </summary>
		private void OnCloseConfirm(object obj)
		{
			switch(obj.ToString())
			{
			case "battle":
				if(targetIcon != null)
				{
					selectPopup.Show(GuildBattleSelect.MODE.BATTLE, OnCloseSelect, this, guilds[0], targetIcon);
				}
				break;
			
			case "chain":
				if(targetIcon != null)
				{
					selectPopup.Show(GuildBattleSelect.MODE.CHAIN, OnCloseSelect, this, guilds[0], targetIcon);
				}
				break;

			case "exit":
				FinishGuildBattle();
				break;
			}
		}

		/// <summary>
		/// A non-empty result other than "exit" is sent as an effect id to start a miracle.
		/// </summary>
		private void OnCloseDetail(object obj)
		{
			var ret = obj.ToString();
			if(!string.IsNullOrEmpty(ret))
			{
				if(ret == "exit")
				{
					FinishGuildBattle();
					return;
				}
				var svc = new ProtocolService.DefaultService();
				svc.url = "guildbattle/effect/start/";
				svc.onRecieveResponse += OnReceiveMiracle;
				svc.request.param.Add("efid", ret);
				svc.isLoading = false;
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				ProtocolManager.Request(svc);
			}
		}

		/// <summary>
		/// When the response has no "rcode", only the loading indicator is hidden. On success, a
		/// placeholder service blocks polling and move particles are removed while the miracle
		/// popup plays.
		/// </summary>
		private void OnReceiveMiracle(ProtocolService.ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading();
			object obj;
			if(service.responseObject.param.TryGetValue("rcode", out obj))
			{
				if(obj.ToString() != "0")
				{
					FinishGuildBattle();
					return;
				}

				polingService = new ProtocolService.DefaultService();
				NGUITools.DestroyChildren(container.transform);
				miraclePopup.Show(OnFinisheMiracle);
			}
		}

		/// <summary>
		/// Unblocks polling, and the zero prevTime makes the next Update poll at once.
		/// </summary>
		private void OnFinisheMiracle()
		{
			polingService = null;
			prevTime = 0f;
		}

		private void OnCloseSelect(object obj)
		{
			var ret = obj.ToString();
			switch(ret)
			{
			case "battle":
				StartBattle();
				break;

			case "chain":
				StartChain();
				break;
			}
		}

		/// <summary>
		/// Requires both a target guild and a selected party; otherwise no request is sent.
		/// </summary>
		private void StartChain()
		{
			if(confirmPopup.selectGid != 0 && selectPopup.selectPid != 0)
			{
				var svc = new ProtocolService.DefaultService();
				svc.url = "guildbattle/chain/";
				svc.onRecieveResponse += OnReceiveChain;
				svc.request.param.Add("gid", confirmPopup.selectGid.ToString());
				svc.request.param.Add("pid", selectPopup.selectPid.ToString());
				svc.isLoading = false;
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				ProtocolManager.Request(svc);
			}
		}

		private void OnReceiveChain(ProtocolService.ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading();
			var data = new BattleChain(service.responseObject.param);
			if(data.rcode == 0)
			{
				chainPopup.Show(OnCloseSlot, data);
			}
			else
			{
				FinishGuildBattle();
			}
		}

		private void OnCloseSlot()
		{
		}

		/// <summary>
		/// Same guard as StartChain, against the battle endpoint.
		/// </summary>
		private void StartBattle()
		{
			if(confirmPopup.selectGid != 0 && selectPopup.selectPid != 0)
			{
				var svc = new ProtocolService.DefaultService();
				svc.url = "guildbattle/battle/";
				svc.onRecieveResponse += OnReceiveBattle;
				svc.request.param.Add("gid", confirmPopup.selectGid.ToString());
				svc.request.param.Add("pid", selectPopup.selectPid.ToString());
				svc.isLoading = false;
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				ProtocolManager.Request(svc);
			}
		}

		/// <summary>
		/// On success, a placeholder service halts polling and move particles are destroyed before
		/// the battle begins; battleData is kept for the result popup.
		/// </summary>
		private void OnReceiveBattle(ProtocolService.ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading();
			battleData = new BattleExecute(service.responseObject.param);
			if(battleData.rcode == 0)
			{
				polingService = new ProtocolService.DefaultService();
				NGUITools.DestroyChildren(container.transform);
				battleLoader.BattleStart(battleData.direct);
			}
			else
			{
				FinishGuildBattle();
			}
		}

		/// <summary>
		/// Shows the mask at once, then opens the result popup on the next frame through UniRx.
		/// </summary>
		public void OnBattleFinished()
		{
			maskPanel.SetActive(true);
			Observable.NextFrame().Subscribe(_ => ResultPopup());
		}

		private void ResultPopup()
		{
			resultPopup.Show(battleData, OnCloseResult);
		}

		/// <summary>
		/// Removes the mask and lets polling resume immediately, because prevTime is 0.
		/// </summary>
		private void OnCloseResult()
		{
			maskPanel.SetActive(false);
			polingService = null;
			prevTime = 0f;
		}

		private void UpdateCoolTime()
		{
			if(guildStatus == null)
			{
				return;
			}

			// Truncating Time.time*2 limits refreshes to twice a second; for example, 3.4 s and
			// 3.45 s both give 6, so the second call returns early.
			long current = (long)(Time.time * 2);
			if(lastUpdateCTime == current)
			{
				return;
			}
			lastUpdateCTime = current;

			for(int i = 0; i < charIcons.Count; i++)
			{
				if(i < guildStatus.party.Count)
				{
					var party = guildStatus.party[i];
					var chara = charIcons[i];
					if(chara.icon.data.mid != 0)
					{
						float ct = party.cooltime;
						// A cooltime of 1 or more means ready, so the battle object replaces the
						// slider; visibility only changes when it differs, to avoid redundant
						// SetActive calls.
						if(ct >= 1)
						{
							if(!chara.battle.gameObject.activeSelf)
							{
								chara.battle.gameObject.SetActive(true);
								chara.slider.gameObject.SetActive(false);
							}
						}
						else
						{
							if(!chara.slider.gameObject.activeSelf)
							{
								chara.battle.gameObject.SetActive(false);
								chara.slider.gameObject.SetActive(true);
							}
							chara.slider.value = ct;
						}
					}
					else
					{
						if(chara.battle.gameObject.activeSelf)
						{
							chara.battle.gameObject.SetActive(false);
						}
						if(chara.slider.gameObject.activeSelf)
						{
							chara.slider.gameObject.SetActive(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes at most five times a second and shows only the largest unit: 90061 s shows 1
		/// day, 3725 s shows 1 hour, and 125 s shows 2 min 5 s.
		/// </summary>
		private void UpdateRemainTime()
		{
			if(guildStatus == null)
			{
				return;
			}

			long current = (long)(Time.time * 5);
			if(lastUpdateReamin == current)
			{
				return;
			}
			lastUpdateReamin = current;

			float remain = guildStatus.GetRemain();
			if(remain > 0)
			{
				var ts = TimeSpan.FromSeconds(remain);
				if(ts.Days > 0)
				{
					remainLabel.text = Localization.Format("CMN_REMAIN2_DAYS_FORMAT", ts.Days);
				}
				else if(ts.Hours > 0)
				{
					remainLabel.text = Localization.Format("CMN_REMAIN2_HOURS_FORMAT", ts.Hours);
				}
				else
				{
					remainLabel.text = Localization.Format("CMN_REMAIN2_TIME_FORMAT", ts.Minutes, ts.Seconds);
				}
			}
			else
			{
				remainLabel.text = Localization.Get("CMN_REMAIN_END");
			}
		}

		/// <summary>
		/// Nothing runs until the main panel is shown by OnLoadAsset.
		/// </summary>
		private void Update()
		{
			if(!mainPanel.activeSelf)
			{
				return;
			}
			UpdateRemainTime();
			UpdateCoolTime();

			// Polls when more than updateDuration seconds have passed since prevTime and no
			// request or placeholder is pending.
			if(Time.time > prevTime + updateDuration && polingService == null)
			{
				UpdateStatus();
			}
		}

		/// <summary>
		/// Returns the first icon whose gid matches, or null. Hidden icons have gid 0, so a zero
		/// gid may match a hidden icon.
		/// </summary>
		private GuildIcon GetIcon(long gid)
		{
			foreach(var icon in guilds)
			{
				if(icon.gid == gid)
				{
					return icon;
				}
			}
			return null;
		}

		/// <summary>
		/// Moves silently stop if either guild isn't shown. The particle starts at the source,
		/// reaches a random point 30 units away on a circle around it at 0.4 s, and arrives at the
		/// target between 0.8 s and 1.0 s.
		/// </summary>
		private void MovePoint(long fromGid, long toGid)
		{
			var from = GetIcon(fromGid);
			var to = GetIcon(toGid);
			if(from == null || to == null)
			{
				return;
			}
			var go = NGUITools.AddChild(container, prefab);
			var anime = go.GetComponent<ParticleAnimation>();
			var anims = new List<ParticleAnimation.Data>();
			float time = 0f;
			anims.Add(new ParticleAnimation.Data(from.transform.localPosition, time));
			time += 0.4f;
			float r = 30f;
			float sita = 2 * Mathf.PI * UnityEngine.Random.Range(0f, 1f);
			float x = Mathf.Cos(sita) * r + from.transform.localPosition.x;
			float y = Mathf.Sin(sita) * r + from.transform.localPosition.y;
			anims.Add(new ParticleAnimation.Data(new Vector3(x, y, 0), time));
			time += UnityEngine.Random.Range(0.4f, 0.6f);
			anims.Add(new ParticleAnimation.Data(to.transform.localPosition, time));
			anime.gameObject.SetActive(true);
			anime.Play(anims);
		}
	}
}
