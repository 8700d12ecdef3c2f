/*
 * Runs the waiting screen before a multi-battle. It loads icons, effects and sounds for the room's
 * members and npcs, plays a matching intro, then counts down the room's remaining time while it
 * polls the server. IsReady resets state and calls Reload, which queues assets and continues
 * through OnLoadAsset to OnActive. The intro passes through StartAnimation, OnSpineFinished and
 * OnAnimationFinished until animState is DONE; only then does Update count down and poll. Server
 * replies for status, reordering and start all go to OnReceiveStatus, which reloads with the new
 * roomStatus or shows an alert that can lead to leaving the room.
 */
using UnityEngine;
using System.Collections.Generic;
using MultiBattle;
using ProtocolService;
using Commons;
using Spine;

namespace MultiBattle
{
	public class MultiBattleBattleWait : MultiBattlePanel
	{
		/// <summary>
		/// Lower bound in seconds for the poll interval; a smaller battleData.interval is raised to
		/// this value.
		/// </summary>
		private static float CHECKTIMEPERIOD = 5.0f;

		#region variables
		[SerializeField] AssetBundleLoader loader;

		[SerializeField] UISprite titleSprite;

		[SerializeField] SpineUtility spine;
		[SerializeField] GameObject animMask;
		[SerializeField] List<MultiBattleStartAnim> anims = new List<MultiBattleStartAnim>();
		[SerializeField] LongTap changeButton;
		[SerializeField] LongTap startButton;

		[SerializeField] BattlePartySwap partySwap;

		[SerializeField] UILabel timeLabel;

		private float checkInterval = CHECKTIMEPERIOD;
		/// <summary>
		/// Time.time at which the next status request is due; 0 means no poll is scheduled.
		/// </summary>
		private float checkTime;

		private CharacterIconAsset charaAsset = null;
		private MonsterIconAsset monsterAsset = null;

		private RCODE returnCode;

		/// <summary>
		/// Time.time at which roomStatus.remain was last treated as current; remainTime counts down
		/// from here.
		/// </summary>
		private float lastCheckTime = 0;
		private float remainTime = 0;
		private int currTime = 0;

		/// <summary>
		/// Set when the countdown reaches zero, so the owner's start request is triggered once per
		/// countdown.
		/// </summary>
		private bool expired = false;
		/// <summary>
		/// Blocks a second start request, whether it comes from the button or from the countdown;
		/// only IsReady resets it.
		/// </summary>
		private bool started = false;

		private List<AudioClip> match_se = new List<AudioClip>();
		private List<AudioClip> vs_se = new List<AudioClip>();

		#endregion

		public enum STATE
		{
			IDLE,
			ANIM,
			DONE
		}

		#region ...
		public override bool IsFooter()
		{
			return false;
		}


		public override bool IsReady()
		{
			// The mask stays up and the timer stays hidden until every start animation has
			// finished.
			animMask.SetActive(true);
			partySwap.HideSwap();
			timeLabel.gameObject.SetActive(false);

			foreach (var a in anims)
			{
				a.onPressEnemy = OnPressEnemy;
			}

			match_se.Clear();
			vs_se.Clear();

			currTime = 0;
			expired = false;
			started = false;
			animState = STATE.IDLE;
			animCount = 0;

			lastCheckTime = Time.time;
			UpdateRemainTime();
			timeLabel.text = currTime.ToString();
			checkTime = 0.0f;

			// Example: an interval of 3 becomes 5, and an interval of 10 stays 10.
			checkInterval = battleData.interval;
			if (checkInterval < CHECKTIMEPERIOD)
			{
				checkInterval = CHECKTIMEPERIOD;
			}

			// Level 3 gives "multi_imgtxt_03"; level 12 gives "multi_imgtxt_12".
			titleSprite.spriteName = string.Format("multi_imgtxt_{0:00}", roomStatus.level);
			titleSprite.MakePixelPerfect();

			// Only the room owner can reorder the party or start the battle.
			if (roomOwner == OWNERSHIP.OWNER)
			{
				changeButton.isEnabled = true;
				startButton.isEnabled = true;
			}
			else
			{
				changeButton.isEnabled = false;
				startButton.isEnabled = false;
			}

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			Reload();
			return false;
		}

		void RequestStatus()
		{
			// Clearing checkTime stops Update from sending again while this request is pending;
			// StartWait schedules the next poll after the reply has gone through Reload and
			// OnActive.
			checkTime = 0.0f;

			DefaultService service = new DefaultService();
			service.url = "multibattle/room/status/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
		}

		void UpdateRemainTime()
		{
			// Example: a remain of 60 read 2.5 seconds ago gives 57.5.
			remainTime = roomStatus.remain - (Time.time - lastCheckTime);
		}

		void Update()
		{
			if (animState != STATE.DONE)
			{
				return;
			}

			// Polling comes before the countdown check, so after expiry non-owners keep polling
			// until the status reports START.
			if (checkTime > 0.0f && Time.time > checkTime)
			{
				RequestStatus();
			}

			UpdateRemainTime();

			if (remainTime > 0)
			{
				// The int cast truncates, so 57.5 shows as 57, and the label changes only when the
				// whole-second value changes.
				if (currTime != (int)remainTime)
				{
					currTime = (int)remainTime;
					timeLabel.text = currTime.ToString();
				}
				return;
			}

			if (!expired)
			{
				expired = true;
				timeLabel.text = "0";
				if (roomOwner == OWNERSHIP.OWNER)
				{
					StartRequest();
				}
			}
		}

		public void OnReceiveStatus(ProtocolServiceBase service)
		{
			var data = new RoomInfo(service.responseObject.param);
			returnCode = data.rcode;
			// roomStatus is replaced before the code is checked, so an error reply also updates
			// it.
			roomStatus = data.status;

			if (returnCode == RCODE.OK)
			{
				Reload();
			}
			else
			{
				SceneManager.instance.HideLoading(0, false);
				MultiBattlePopup.RemovePopup();
				MultiBattlePopup.ShowAlert(data.err_info, OnCloseAlert);
			}
		}

		void OnCloseAlert(object o)
		{
			// A REJECT reloads with the status just received; any other error leaves the room.
			if (returnCode == RCODE.REJECT)
			{
				Reload();
				return;
			}

			LeaveRequest();
		}
		#endregion

		private void Reload()
		{
			// A started room switches straight to battle play without loading anything.
			if (roomStatus.roomsts == WAITSTATUS.START)
			{
				SceneManager.instance.HideLoading(0, false);
				ChangeContent(CONTENT.BATTLEPLAY);
				return;
			}

			if (chatUI != null)
			{
				chatUI.UpdateRoomStatus(roomStatus);
			}

			// The loader is refilled on every reload so that the icon list matches the current
			// members and npcs.
			loader.Clear();

			if (charaAsset == null)
			{
				charaAsset = new CharacterIconAsset(loader);
			}

			if (monsterAsset == null)
			{
				monsterAsset = new MonsterIconAsset(loader);
			}

			foreach (var item in roomStatus.members)
			{
				if (item != null)
				{
					if (item.favorite.mid != 0) { charaAsset.AddLoadMasterId(item.favorite.mid); }

					foreach (var c in item.chars)
					{
						if (c.mid != 0) { charaAsset.AddLoadMasterId(c.mid); }
					}
				}
			}

			// Npc entries are split by isMonster into monster or character icons; member entries
			// always load character icons.
			foreach (var item in roomStatus.npcs)
			{
				if (item != null)
				{
					if (item.favorite.mid != 0) 
					{
						if (item.favorite.isMonster)
						{
							monsterAsset.AddLoadMasterId(item.favorite.mid); 
						}
						else
						{
							charaAsset.AddLoadMasterId(item.favorite.mid);
						}
					}

					foreach (var c in item.chars)
					{
						if (c.mid != 0) 
						{ 
							if (c.isMonster)
							{
								monsterAsset.AddLoadMasterId(c.mid); 
							}
							else
							{
								charaAsset.AddLoadMasterId(c.mid);
							}
						} 
					}
				}
			}

			// The effect and sound bundles are queued only until the intro has run; after DONE a
			// reload refreshes icons only.
			if (animState != STATE.DONE)
			{
				loader.Add("multibattle/effect/match");
				loader.Add("multibattle/effect/vs");

				foreach (var index in battleData.match_se)
				{
					loader.Add("se/" + index.ToString());
				}

				foreach (var index in battleData.vs_se)
				{
					loader.Add("se/" + index.ToString());
				}
			}

			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		public override void OnLoadAsset()
		{
			SceneManager.instance.HideLoading(0, false);
		
			// An active panel refreshes in place; an inactive one reports readiness through
			// OnShowReady.
			if (gameObject.activeSelf)
			{
				OnActive();
			}
			else
			{
				OnShowReady();
			}
		}

		public override void OnActive()
		{
			// Slot i receives member i and npc i; a slot beyond the end of either list gets null
			// data.
			for (int i = 0; i < anims.Count; i++)
			{
				var a = anims[i];
				a.player.disableSkills = battleData.disableSkills;
				a.player.asset = charaAsset;
				if (i < roomStatus.members.Count)
				{
					a.player.data = roomStatus.members[i];
				}
				else
				{
					a.player.data = null;
				}

				a.enemiy.chAsset = charaAsset;
				a.enemiy.mnAsset = monsterAsset;
				if (i < roomStatus.npcs.Count)
				{
					a.enemiy.data = roomStatus.npcs[i];
				}
				else
				{
					a.enemiy.data = null;
				}

			}

			// After DONE, a reload only restarts the wait timer; in ANIM nothing happens, so a
			// reload cannot restart a running intro.
			if (animState == STATE.DONE)
			{
				StartWait();
			}
			else if (animState == STATE.IDLE)
			{
				animState = STATE.ANIM;
				StartAnimation();
			}
		}

		STATE animState = STATE.IDLE;
		private int animCount = 0;
		private int seIndex = 0;

		private void StartAnimation()
		{
			// OnAnimationFinished counts this down, and the intro ends when every slot has
			// reported.
			animCount = anims.Count;
			match_se.Clear();
			vs_se.Clear();
			seIndex = 0;

			foreach (var index in battleData.match_se)
			{
				match_se.Add(loader.LoadObject("se/" + index.ToString(), index.ToString()) as AudioClip);
			}

			foreach (var index in battleData.vs_se)
			{
				vs_se.Add(loader.LoadObject("se/" + index.ToString(), index.ToString()) as AudioClip);
			}

			foreach (var a in anims)
			{
				a.Ready(loader, vs_se);
			}

			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("multibattle/effect/match", "motion"), loader), string.Empty, null, -1);
			spine.sortingOrder = 1;

			TrackEntry entry = spine.SetAnimation("multi_enemymatching", false);
			if (entry != null)
			{
				entry.Event += OnSpineEvent;
				entry.Complete += OnSpineFinished;
			}
			else
			{
				// When no track entry exists, the per-slot animations start at once.
				OnSpineFinished(null, 0, 0);
			}
		}

		private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			switch (e.ToString())
			{
				case "se":
					// Each "se" event plays the next match sound in order; events beyond the end
					// of the list are ignored.
					if (seIndex < match_se.Count)
					{
						SoundManager.instance.PlaySE(match_se[seIndex]);
						seIndex++;
					}
					break;
			}
		}

		private void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			float delay = 0.0f;
			foreach (var a in anims)
			{
				a.onFinished = OnAnimationFinished;
				a.Play(delay);
				// Slots start 0.4 seconds apart: 0, 0.4, 0.8, and so on.
				delay += 0.4f;
			}
		}

		private void OnAnimationFinished(MultiBattleStartAnim item)
		{
			animCount--;
			if (animCount <= 0)
			{
				animState = STATE.DONE;
				animMask.SetActive(false);
				timeLabel.gameObject.SetActive(true);
				StartWait();
			}
		}

		private void StartWait()
		{
			checkTime = Time.time + checkInterval;
			lastCheckTime = Time.time;
			UpdateRemainTime();
		}

		public void OnPressButton(GameObject go)
		{
			switch (go.name)
			{
				case "change":
					partySwap.Show(OnSwapFinished);
					break;
				case "start":
					StartRequest();
					break;
			}
		}

		private void OnSwapFinished(int prev, int next)
		{
			checkTime = 0.0f;

			DefaultService service = new DefaultService();
			service.url = "multibattle/order/";
			service.onRecieveResponse += OnReceiveStatus;
			// Slot indices are zero-based here but sent one-based, so swapping slots 0 and 2 sends
			// before=1 and after=3.
			service.request.param.Add("before", (prev + 1).ToString());
			service.request.param.Add("after", (next + 1).ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		private void StartRequest()
		{
			if (started)
			{
				return;
			}

			started = true;
			checkTime = 0.0f;

			DefaultService service = new DefaultService();
			service.url = "multibattle/start/";
			service.onRecieveResponse += OnReceiveStatus;
			service.request.param.Add("roomid", roomStatus.roomid.ToString());

			// Sends one entry per slot in anims order, with uid "0" for an empty slot.
			var members = new List<Dictionary<string, string>>();
			foreach (var a in anims)
			{
				if (a.player.data != null)
				{
					members.Add(new Dictionary<string, string>() { { "uid", a.player.data.uid } });
				}
				else
				{
					members.Add(new Dictionary<string, string>() { { "uid", "0" } });
				}
			}
			service.request.param.Add("members", members);
			service.isLoading = false;
			ProtocolManager.Request(service);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		private void LeaveRequest()
		{
			checkTime = 0.0f;

			DefaultService service = new DefaultService();
			service.url = "multibattle/room/leave/";
			service.onRecieveResponse += OnReceiveLeave;
			service.isLoading = false;
			ProtocolManager.Request(service);

			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		public void OnReceiveLeave(ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading(0, false);

			if (roomOwner == OWNERSHIP.OWNER)
			{
				ChangeContent(CONTENT.MODESELECT);
			}
			else
			{
				ChangeContent(CONTENT.ROOMFIND);
			}
		}

		private void ChangeContent(CONTENT cont)
		{
			MultiBattlePopup.RemovePopup();
			base.SetContent(cont, null);
		}

		public void OnPressEnemy(MultiBattleStartAnim anim)
		{
			if (anim.enemiy.data != null)
			{
				// The anim's GameObject name must parse as an int; it is passed as the enemy
				// index.
				MultiBattlePopup.ShowInfo(roomStatus.roomid, int.Parse(anim.name), null);
			}
		}

		public override void OnInActive()
		{
			partySwap.HideSwap();

			foreach (var a in anims)
			{
				a.Reset();
			}

			if (spine.created)
			{
				spine.Reset();
			}

			match_se.Clear();
			vs_se.Clear();

			// Dropping the icon assets makes the next Reload create fresh ones.
			charaAsset = null;
			monsterAsset = null;
		}
	}
}
