/*
 * Runs the field-walk phase of a quest. It requests a start or restart from the server, queues
 * every asset the response names, and builds the scene once the loader reports completion. The
 * background reports its progress each frame, and queued events fire from the front of eventQue.
 * Each event suspends the run and hands control to _questEvent. A tap, or auto mode, resumes the
 * run. When the ground ends, the code either moves to the boss scene or shows a break result, then
 * requests the next batch of events and reloads. The required call order is OnStartScene, then
 * OnReceiveQuestExecute, then loader.Load, then OnLoadAsset, then StartRun.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class QuestPlay  : MonoBehaviour
{
	[SerializeField] int debugGroundId = 1;
	/// <summary>
	/// Party icon slots. They are initialised in list order from party.GetChar(i), and their
	/// DragDropIcon params are numbered from 1, which is the order GetCids reports.
	/// </summary>
	public List<QuestPlayChar> chars = new List<QuestPlayChar>();

	[SerializeField] private GameObject main;
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private Commons.LongTap healButton;
	[SerializeField] private Commons.LongTap pwupButton;
	[SerializeField] private TutorialGuide tutorialGuide;
	[SerializeField] private QuestPlayComment playComment;
	[SerializeField] private Commons.LongTap autoButton;
	[SerializeField] private UILabel autoButtonLabel;
	[SerializeField] private GameObject autoModeMask;
	public QuestCharacter _chara;
	public QuestPlayBackGround _backGround;
	public UISprite _progressBar;
	public UIWidget _eventMarkParent;
	public GameObject _eventMarkPrefab;
	public UIWidget _eventParent;
	public GameObject _eventPrefab;
	public QuestPlayEvent _questEvent;
	public TweenAlpha _bossFlash;
	public TweenAlpha _screenMask;
	public TweenAlpha _enemyMask;
	public SpineUtility _tapSpine;
	public QuestPlayChar support;
	public UISprite markSprite;
	public Shader _fadeShader;
	public TweenScale _scale;
	public TweenPosition _position;
	public TweenProgressText gran;
	public TweenProgressText coin;
	public TweenProgressText treasureBox;
	public UILabel turnLabel;
	public UILabel eventPoint;
	public UILabel eventRank;
	public QuestItemMemu itemMenu;

	/// <summary>
	/// True only while the character is running; OnUpdate fires queued events only while it is set.
	/// </summary>
	bool isPlaying;
	/// <summary>
	/// Set whenever the run is paused for a tap; OnClickBackGround does nothing unless it is set,
	/// and clears it after resuming.
	/// </summary>
	bool isWaitNextClick;
	float currentTime;
	QuestData.QuestPlayBootParam bootParam;
	QuestData.QuestPlayBootParamDebug bootDebug;
	public QuestData.Play playData;
	/// <summary>
	/// Events not yet triggered. Only the head is checked each update, so an event can fire only
	/// after every event queued before it has fired.
	/// </summary>
	private Queue<QuestData.PlayEvent> eventQue = new Queue<QuestData.PlayEvent>();
	QuestData.Loaders loaders;
	BgmId bgmId = BgmId.Stop;

	/// <summary>
	/// Half of this plus 160 (854 / 2 + 160 = 587) is the horizontal offset added to every event
	/// object's position.
	/// </summary>
	float viewWidth = 854f;
	public GameObject party;
	public QuestMenu menu;
	[SerializeField]
	private GameObject clickMaskWhenRunning;

	[HideInInspector]
	public static int beforeDropNum = 0;

	public List<QuestData.DropItem> dropList;

	bool isRestart;

	/// <summary>
	/// Leader id currently shown by _chara, so UpdateQuestInfo re-initialises the character only
	/// when the leader actually changes.
	/// </summary>
	long _leaderMid;

	SpineUtility.SpineAsset loadingSpineAsset;
	AudioClip loadingBgmClip;

	/// <summary>
	/// The setter also refreshes the mark sprite. With six or more cids and the flag on, the sprite
	/// shows the "on" image, greyed when the sixth cid is "0", which is what GetCids returns for a
	/// slot without data. Assigning the same value again just redraws the mark.
	/// </summary>
	private bool enableMemberChange {
		get { return _enableMemberChange; }
		set {
			_enableMemberChange = value;
			var cids = GetCids();
			if (6 <= cids.Count && _enableMemberChange) {
				markSprite.spriteName = "quest_memberchange_on";
				markSprite.color = cids[5] == "0" ? Color.gray : Color.white;
			} else {
				markSprite.spriteName = "quest_memberchange_off";
				markSprite.color = Color.white;
			}
		}
	}

	private bool _enableMemberChange;

	// Use this for initialization
	void Awake()
	{
		// The main view stays hidden until OnLoadAsset has built it.
		clickMaskWhenRunning.SetActive(false);
		main.gameObject.SetActive(false);
		enableMemberChange = false;
		loaders = new QuestData.Loaders(loader);
		// The first load completes into OnLoadAsset. OnReceiveNextEvents later replaces this
		// delegate with OnLoadAssetAfterBreakResult.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);

		_backGround.onClick = OnClickBackGround;
		_backGround.onUpdate = OnUpdate;
		_backGround.onFinished = OnFinished;

		_questEvent.onBattleReady = ReadyBattleEvent;
		_questEvent.onEndEvent = EndQuestEvent;
		_questEvent.onRetire = OnRetire;
		_questEvent.onEndBattle = OnEndBattle;

		_chara.onEndRunThrough = OnEndRunThrough;

		_enemyMask.gameObject.SetActive(false);
	}

	/// <summary>
	/// Chooses the start endpoint when a boot parameter is present, and the restart endpoint when
	/// it is absent. Either response feeds OnReceiveQuestExecute.
	/// </summary>
	void OnStartScene(object param)
	{
		beforeDropNum = 0;

		// A wrapper is unwrapped first, so the rest of the method sees only the inner boot
		// parameter.
		if (param is QuestData.QuestPlayBootParamWrapper) {
			var wrapper = param as QuestData.QuestPlayBootParamWrapper;
			param = wrapper.bootParam;
		}

		bootParam = param as QuestData.QuestPlayBootParam;
		if (bootParam != null) {
			bootDebug = bootParam.debug;
		}

		var service = new ProtocolService.DefaultService();

		if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
			totalTurn.SetActive(false);
		}

		if (bootParam != null) {
			if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
				MonoSingleton<SceneManager>.instance.HideFooter();
				// The tutorial start request sends no quest or party parameters.
				service.url = "tutorial/quest/play/start/";
			} else {
				service.url = "quest/play/start/";
				service.request.param.Add("qcid", bootParam.chapterId);
				service.request.param.Add("qid", bootParam.questId);
				service.request.param.Add("pgid", bootParam.partyGid);
				service.request.param.Add("pid", bootParam.partyId);
				service.request.param.Add("uid", bootParam.supportUserId);
				if (bootDebug != null) {
					// The ground id is sent only when debug boot data is present.
					service.request.param.Add("gid", bootDebug.groundId);
				}
			}
			service.onRecieveResponse += OnReceiveQuestExecute;
		} else {
			service.url = "quest/play/restart/";
			service.onRecieveResponse += OnReceiveQuestRestartExecute;
		}
		// The scene's own connect overlay is shown instead, and HideLoading in OnLoadAsset or
		// OnReceiveNextEvents removes it.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveQuestRestartExecute(ProtocolService.ProtocolServiceBase service)
	{
		OnReceiveQuestExecute(service);
	}

	/// <summary>
	/// Builds the play data from the response and queues all assets it needs, then starts the
	/// loader; OnLoadAsset runs when loading completes.
	/// </summary>
	public void OnReceiveQuestExecute(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;

		loader.Clear();
		loader.Add("data/master/quest");

		playData = new QuestData.Play(loaders, param);

		// In debug mode nothing is queued, so no event ever fires and no event marks or objects
		// are created.
		if (bootDebug == null) {
			foreach (var ev in playData.events) {
				eventQue.Enqueue(ev);
				if (ev.type == QuestData.EVENTTYPE.BATTLE) {
					loader.Add(ev.MonsterAssetName());
				}
			}
		}
		_questEvent.AddAssets(loader);

		gran.from = gran.to = MonoSingleton<DataManager>.instance.playerData != null ? MonoSingleton<DataManager>.instance.playerData.gran : 0;
		coin.from = coin.to = MonoSingleton<DataManager>.instance.playerData != null ? MonoSingleton<DataManager>.instance.playerData.coin : 0;

		beforeDropNum = playData.questInfo != null ? playData.questInfo.dropNum : 0;
		// Worked example: with evno 3 and events[1] an ITEM, back is 1 and the box shows dropNum
		// minus 1. StartRun later replays that same event (index evno - 2 = 1) through
		// RestartQuestEvent, which adds the item back.
		var back = (playData.questInfo != null && playData.questInfo.evno >= 2 && playData.events.Count > playData.questInfo.evno - 2 && playData.events[playData.questInfo.evno - 2].type == QuestData.EVENTTYPE.ITEM ? 1 : 0) ;
		treasureBox.from = treasureBox.to = beforeDropNum - back;

		_backGround.AddAsset(loader, playData.groundId);

		// A bgm id of 0 from the server falls back to the quest ground track.
		if (playData.bgmId != 0) {
			bgmId = (BgmId)playData.bgmId;
		} else {
			bgmId = BgmId.QuestGround;
		}

		foreach (var c in playData.party.chars) {
			// A mid of 0 marks an empty slot, so no character asset is requested for it.
			if (c.mid != 0) {
				loader.Add("char/" + c.mid);
			}
		}

		// Every battalion party's characters are loaded up front, so CharacterReset can swap
		// parties later without another load.
		if (playData.battalionData != null) {
			foreach (var party in playData.battalionData.parties) {
				foreach (var c in party.chars) {
					if (c.mid != 0) {
						loader.Add("char/" + c.mid);
					}
				}
			}
		}

		if (playData.support != null) {
			if (playData.support.mid != 0) {
				loader.Add("char/" + playData.support.mid);
			}
		}

		UpdateEventInfo(playData.eventInfo);

		itemMenu.AddAssets(loaders, playData);

		loader.Add("quest/play_cursor_1");
		loader.Add("loading/loading_spine_1");
		loader.Add("se/530");

		loader.Add(SoundManager.BgmAssetName(bgmId));

		object tutorialObj;
		if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
			if (param.TryGetValue("tutorial", out tutorialObj)) {
				tutorialGuide.LoadCharScenario(tutorialObj as IDictionary<string, object>);
			}
			tutorialGuide.AddAssets(loader);
		} else {
			tutorialGuide.ParseFirstGuide(loader ,param);
		}

		playComment.AddAssets(loader, param);

		object enblAutoObj;
		// The auto button is shown only when "enblauto" parses to 1. int.Parse throws if the value
		// is not numeric.
		if (param.TryGetValue("enblauto", out enblAutoObj) && int.Parse(enblAutoObj.ToString()) == 1) {
			autoButton.gameObject.SetActive(true);
		}

		if (playData.qType != QuestData.QUESTTYPE.NORMAL) {
			EventQuestBannerPrefab.AddAsset(loaders.loader, playData.chapterId, playData.areaId);
		}

		loader.Load();
	}

	/// <summary>
	/// Builds the scene from the loaded assets, then starts running. The chapter master path comes
	/// from the chapter id; for example, chapter 12 reads "chapter12.json".
	/// </summary>
	public void OnLoadAsset()
	{
		var chapterPath = string.Format("chapter{0}.json", playData.chapterId);
		var chapter = new QuestData.ChapterMaster(loader.LoadObject("data/master/quest", chapterPath) as TextAsset);
		playData.SetMaster(chapter);

		// Special quests disable healing, power-up and the support slot.
		healButton.isEnabled = !playData.isSpecial;
		pwupButton.isEnabled = !playData.isSpecial;
		support.gameObject.SetActive(!playData.isSpecial);

		if (playData.isSpecial) {
			healButton.gameObject.GetComponent<UISprite>().spriteName = "recovery_btn_off";
			pwupButton.gameObject.GetComponent<UISprite>().spriteName = "enforce_btn_off";
		}

		main.gameObject.SetActive(true);
		if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
			tutorialGuide.OnLoadAssets(loader);
			tutorialGuide.gameObject.SetActive(true);
		}

		_backGround.Init(loader, playData);

		_chara.Init(loader, playData.leaderMid);
		_leaderMid = playData.leaderMid;

		MonoSingleton<SoundManager>.instance.RegistLoadedBGM(loader, bgmId);
		PlayBgm();
		_questEvent.LoadAssets(loader);

		if (bootDebug == null) {
			// Each event object is placed at Distance × trigger + 587, so it starts off the right
			// edge of the view.
			var width = viewWidth / 2 + 160f;
			foreach (var ev in eventQue) {
				if (ev.type == QuestData.EVENTTYPE.BATTLE) {
					CreateBattleEventMark(ev);
				}
				if (ev.type != QuestData.EVENTTYPE.BLANK) {
					ev.evo = CreateEventObject(ev, _backGround.Distance, width);
				}
			}
		}

		// Party icons get params 1..n and the support icon gets n+1. GetCids sorts by these
		// params, so this numbering fixes the cid order sent to the server.
		var ptInd = 1;
		for(int i = 0; i < chars.Count; i++) {
			chars[i].Init(loaders.iconAsset, playData.party.GetChar(i));

			var dragdrop = chars[i].GetComponent<DragDropIcon>();
			if (dragdrop != null) {
				dragdrop.param = ptInd++;
			}
		}

		if (!playData.isSpecial) {
			support.Init(loaders.iconAsset, playData.support);

			var dragdrop = support.GetComponent<DragDropIcon>();
			if (dragdrop != null) {
				dragdrop.param = ptInd++;
			}
		} else {
			support.gameObject.SetActive(false);
		}

		itemMenu.OnLoadAssets(loaders, playData);

		menu.OnLoadAssets(loaders, playData);

		var cursorSpine = new SpineUtility.SpineAssetDirect("quest/play_cursor_1", "motion");
		_tapSpine.Create(SpineUtility.Load(cursorSpine, loader), string.Empty);

		var spine = new SpineUtility.SpineAssetDirect("loading/loading_spine_1", "motion");
		loadingSpineAsset = SpineUtility.Load(spine, loaders.loader);

		loadingBgmClip = loader.LoadObject("se/530", "530") as AudioClip;

		playComment.OnLoadAssets(loader);
		// A null questInfo means a fresh start, so the opening comment (id 0) is shown; resumed
		// quests get their comment on the next tap.
		if (playData.questInfo == null) {
			playComment.SetComment(0);
		}

		MonoSingleton<SceneManager>.instance.HideLoading();

		// Must come last: StartRun reads the party icons, progress bar and event queue set up
		// above.
		StartRun();
	}

	void OnRemoveScene()
	{
		// Auto mode may have left the time scale at 2, so it is restored when the scene is
		// removed.
		Time.timeScale = 1f;
		MonoSingleton<SoundManager>.instance.UnRegistBGM(bgmId);
	}

	/// <summary>
	/// Stop silences music, Normal leaves whatever is playing untouched, and any other id plays
	/// that track.
	/// </summary>
	void PlayBgm()
	{
		if (bgmId == BgmId.Stop) {
			MonoSingleton<SoundManager>.instance.StopBGM();
		} else {
			if (bgmId != BgmId.Normal) {
				MonoSingleton<SoundManager>.instance.PlayBGM(bgmId);
			}
		}
	}

	//================================================
	// Tutorial

	void TutorialNavi()
	{
		// Tutorial step machine. Each navigation call passes TutorialNavi as its callback, so
		// closing the dialogue advances to the next step. Steps 3 and 13 install and remove the
		// battle hooks, and steps 5 and 7 resume the animations those hooks suspended.
		switch(tutorialGuide.NextStep()) {
		case 0:		// 戦闘開始前
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(0), TutorialNavi);
			break;
		case 1:		// タップで戦闘に移る
			tutorialGuide.HideNaviChar();
			OnClickBackGround();
			break;
		case 2:		// ステアビリテイ使用
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(1), TutorialNavi);
			break;
		case 3:		// 主人公のスライド開始
			tutorialGuide.HideNaviChar();
			_questEvent.battleLoader.abilityHook = OnHookBattleAbilityPhase;
			_questEvent.battleLoader.slotHook = OnHookBattleSlot;
			_questEvent.battleLoader.hideControl = true;
			StartBattleFadeOut();
			break;
		case 4:		// スタンバイ状態 
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(2), TutorialNavi);
			break;
		case 5:		// ステアビリテイ閉じて戦闘続行
			tutorialGuide.HideNaviChar();
			suspendAbilityAnim.ResumeHook();
			suspendAbilityAnim = null;
			break;
		case 6:		// 主人公ゲージ終了
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(3), TutorialNavi);
			break;
		case 7:		// スライド実行後
			tutorialGuide.HideNaviChar();
			tutorialGuide.SetMask(false);		// マスクを解除して画面タップを有効にする
			suspendSlotAnim.ResumeHook();
			suspendSlotAnim = null;
			battleAnimation.ShowControl();
			break;
		case 8:		// 敵の攻撃後
			tutorialGuide.SetMask(true);
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(4), TutorialNavi);
			break;
		case 9:		// タップ
			tutorialGuide.HideNaviChar();
			tutorialGuide.TapWait(TutorialNavi, 0.5f);
			break;
		case 10:
			OnClickBackGround();
			break;
		case 11:	// 画面のタップが効かないので、わざわざ待つ 
			tutorialGuide.TapWait(TutorialNavi, 0.5f);
			break;
		case 12:
			OnClickBackGround();
			break;
		case 13:	// 敵に対して再度スライド。終了したら戻ってくること
			tutorialGuide.SetMask(false);
			_questEvent.battleLoader.abilityHook = null;
			_questEvent.battleLoader.slotHook = null;
			_questEvent.battleLoader.hideControl = false;
			StartBattleFadeOut();
			break;
		case 14:	// 敵に対してスライド実行後。終了したら戻ってくること
			tutorialGuide.SetMask(true);
			tutorialGuide.TapWait(TutorialNavi, 0.5f);
			break;
		case 15:
			OnClickBackGround();
			break;
		case 16:	// 敵のHPゲージ終了
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(5), TutorialNavi);
			break;
		case 17:	// 戦闘終了
			tutorialGuide.HideNaviChar();
			OnClickBackGround();
			break;
		case 18:	// チュートリアル終了
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedTutorialScene", this);

			break;
		}
	}

	BattleAnimation battleAnimation;
	AbilityAnimation suspendAbilityAnim;
	BattleSlot suspendSlotAnim;

	/// <summary>
	/// Stores the paused ability animation so that tutorial step 5 can resume it, then advances the
	/// tutorial.
	/// </summary>
	bool OnHookBattleAbilityPhase(AbilityAnimation anim)
	{
		suspendAbilityAnim = anim;
		TutorialNavi();
		return true;
	}

	bool isHookedBattleSlot;
	/// <summary>
	/// Only the first slot call is hooked. Later calls return false without storing anything, and
	/// the slot and battle animation kept here are what step 7 resumes and reveals.
	/// </summary>
	bool OnHookBattleSlot(BattleSlot slot, BattleAnimation anim)
	{
		if (isHookedBattleSlot) {
			return false;
		}

		isHookedBattleSlot = true;
		suspendSlotAnim = slot;
		battleAnimation = anim;

		TutorialNavi();
		return true;
	}

	/// <summary>
	/// Loading overlay used on the way to the boss, playing the warning animations with the clip
	/// loaded from "se/530".
	/// </summary>
	void ShowSpineLoading()
	{
		var warnings = new List<string>() { "warning_in", "warning_loop"};
		MonoSingleton<SceneManager>.instance.ShowSpineLoading(loadingSpineAsset, warnings, loadingBgmClip);
	}

	/// <summary>
	/// Swaps in another party and rebuilds the leader and icons with the same numbering as
	/// OnLoadAsset. A null party, which FirstOrDefault returns when no pid matches, leaves
	/// everything unchanged.
	/// </summary>
	void CharacterReset(QuestData.Party party)
	{
		if (party == null) {
			return;
		}

		playData.party = party;
		_chara.Init(loader, playData.leaderMid);
		_leaderMid = playData.leaderMid;

		var ptInd = 1;
		for(int i = 0; i < chars.Count; i++) {
			chars[i].Init(loaders.iconAsset, playData.party.GetChar(i));

			var dragdrop = chars[i].GetComponent<DragDropIcon>();
			if (dragdrop != null) {
				dragdrop.param = ptInd++;
			}
		}

		if (!playData.isSpecial) {
			support.Init(loaders.iconAsset, playData.support);

			var dragdrop = support.GetComponent<DragDropIcon>();
			if (dragdrop != null) {
				dragdrop.param = ptInd++;
			}
		} else {
			support.gameObject.SetActive(false);
		}
	}

	public void OnMove(DragDropIcon icon)
	{
		// Self-assignment re-runs the setter so the mark sprite reflects the new icon order after
		// a drag.
		enableMemberChange = enableMemberChange;
	}

	/// <summary>
	/// Called by the background with progress from 0 to 1. The bar width scales with it; for
	/// example, a 600-wide parent at 0.25 progress gives 150. At most one event fires per call, and
	/// StartQuestEvent clears isPlaying before the dequeue.
	/// </summary>
	void OnUpdate(float progress)
	{
		if (isPlaying) {
			_progressBar.width = (int)(_eventMarkParent.width * progress);

			if (0 < eventQue.Count) {
				var ev = eventQue.Peek();
				if (ev != null && ev.trigger <= progress) {
					StartQuestEvent(ev);
					eventQue.Dequeue();
				}
			}
		}
	}

	QuestData.PlayEvent currentEvent;

	/// <summary>
	/// BATTLE, ITEM and BLANK events go to _questEvent with the current cid order, and member
	/// change is allowed only on BLANK. Other events hide their object, and OnEndHideObject then
	/// waits for a tap. Events without an object wait for a tap immediately.
	/// </summary>
	void StartQuestEvent(QuestData.PlayEvent ev)
	{
		SuspendRun();
		currentEvent = ev;

		if (ev.type == QuestData.EVENTTYPE.BATTLE || ev.type == QuestData.EVENTTYPE.ITEM || ev.type == QuestData.EVENTTYPE.BLANK) {
			enableMemberChange = ev.type == QuestData.EVENTTYPE.BLANK;
			ev.cids = GetCids();
			_questEvent.StartEvent(false, ev);
		} else if (ev.evo != null) {
			ev.evo.Hide();
		} else {
			TapSpine(true);
			isWaitNextClick = true;
			OnWaitNextTap();
		}

		if (MonoSingleton<ProtocolManager>.instance.isTutorial && ev.type == QuestData.EVENTTYPE.BLANK) {
			TutorialNavi();
		}
	}

	/// <summary>
	/// Same dispatch as StartQuestEvent for an event being resumed after a restart. It passes
	/// playData to RestartEvent, sends no cids, and does not advance the tutorial.
	/// </summary>
	void RestartQuestEvent(QuestData.PlayEvent ev)
	{
		SuspendRun();
		currentEvent = ev;
		if (ev.type == QuestData.EVENTTYPE.BATTLE || ev.type == QuestData.EVENTTYPE.ITEM || ev.type == QuestData.EVENTTYPE.BLANK) {
			enableMemberChange = ev.type == QuestData.EVENTTYPE.BLANK;
			_questEvent.RestartEvent(false, ev, playData);
		} else if (ev.evo != null) {
			ev.evo.Hide();
		} else {
			TapSpine(true);
			isWaitNextClick = true;
			OnWaitNextTap();
		}
	}

	public void OnEndHideObject(QuestData.PlayEvent ev)
	{
		TapSpine(true);
		isWaitNextClick = true;
		OnWaitNextTap();
	}

	/// <summary>
	/// In the tutorial the battle waits for a navigation step (step 3 or 13) to start the fade.
	/// </summary>
	public void ReadyBattleEvent(QuestData.PlayEvent ev)
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
			TutorialNavi();
		} else {
			StartBattleFadeOut();
		}
	}

	/// <summary>
	/// Zooms the view 2× toward the event object while the camera fades over 0.4 s. Fast-forward is
	/// turned off for the transition.
	/// </summary>
	void StartBattleFadeOut()
	{
		AutoFastForward(false);

		var fadeOutTime = 0.4f;
		var magnification = 2f;

		MonoSingleton<SceneManager>.instance.CameraFadeOut(fadeOutTime, new EventDelegate(OnFadeOut), _fadeShader);

		_scale.from = Vector3.one;					_scale.to = Vector3.one * magnification;								_scale.duration = fadeOutTime;	_scale.delay = 0f;
		// The negated local position of the event object, doubled to match the scale, ends with
		// the object centred. For example, an object at (100, 0) moves the view to (-200, 0).
		var moveValue = currentEvent != null && currentEvent.evo != null ? -_scale.transform.InverseTransformPoint(currentEvent.evo.transform.position) : Vector3.zero;
		_position.from = Vector3.zero;				_position.to = moveValue * magnification;								_position.duration = fadeOutTime;	_position.delay = 0f;
		_enemyMask.gameObject.SetActive(true);
		_enemyMask.from = 0f;						_enemyMask.to = 1f;												_enemyMask.duration = fadeOutTime;	_enemyMask.delay = 0f;
		
		_scale.ResetToBeginning();
		_position.ResetToBeginning();
		_enemyMask.ResetToBeginning();

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		_scale.PlayForward();
		_position.PlayForward();
		_enemyMask.PlayForward();
		MonoSingleton<SceneManager>.instance.HideHeader();
	}

	/// <summary>
	/// Resets the zoom transform before the battle starts, so the field view is normal when the
	/// battle returns.
	/// </summary>
	public void OnFadeOut()
	{
		_scale.enabled = false;
		_scale.transform.localScale = Vector3.one;
		_scale.transform.localPosition = Vector3.zero;

		_questEvent.BattleStart();
	}

	public void OnEndBattle()
	{
		_enemyMask.gameObject.SetActive(false);
		// Invoked by name, so renaming OnInvokeEndBattle silently breaks the 0.3 s return to
		// fast-forward and field music.
		Invoke("OnInvokeEndBattle", 0.3f);
	}

	void OnInvokeEndBattle()
	{
		AutoFastForward(true);
		PlayBgm();
	}

	/// <summary>
	/// Cids of the party icons in param order, with icons lacking a DragDropIcon sorted as 0. A
	/// slot with no icon data yields "0". This list is what the server receives as the party order.
	/// </summary>
	public List<string> GetCids()
	{
		return party.GetComponentsInChildren<QuestPlayChar>().OrderBy(c =>
		{
			var dragdrop = c.gameObject.GetComponent<DragDropIcon>();
			return dragdrop != null ? (dragdrop.param != null ? dragdrop.param : 0) : 0;
		}).Select(c =>c.icon.data != null ? c.icon.data.cid : "0").ToList();
	}

	void UpdateQuestInfo(QuestData.QuestInfo info, int nextPid)
	{
		// The party is switched only when a battalion exists and a nonzero nextPid differs from
		// the current party.
		if (playData.battalionData != null && nextPid != 0 && playData.party.pid != nextPid) {
			var nextPart = playData.battalionData.parties.FirstOrDefault(b => b.pid == nextPid);
			CharacterReset(nextPart);
		}

		UpdateQuestInfo(info);
	}

	public void UpdateQuestInfo(QuestData.QuestInfo info)
	{
		// The counter animates from the previous target onward. For example, with a previous
		// target of 500 and a gain of 30, it counts from 500 to 530.
		gran.from = gran.to;
		gran.to = gran.from + info.gran;
		gran.ResetToBeginning();
		gran.PlayForward();

		if (info.leaderMid != 0 && info.leaderMid != _leaderMid) {
			_chara.Init(loader, info.leaderMid);
			_chara.RunEnd();
			_leaderMid = info.leaderMid;
		} else {
			_chara.RunEnd();
		}

		var sortedChara = party.GetComponentsInChildren<QuestPlayChar>().OrderBy(c =>
		{
			var dragdrop = c.gameObject.GetComponent<DragDropIcon>();
			return dragdrop != null ? dragdrop.param : 0;
		}).ToList();

		// HP values pair with icons in param order. Zip stops at the shorter sequence, so extra
		// icons or values are left untouched.
		foreach(var zipped in sortedChara.Zip(info.hpList, (ch, hp) => new { ch = ch, hp = hp })) {
			zipped.ch.UpdateHp(zipped.hp);
		}
		dropList = info.dropList;

		turnLabel.text = Localization.Format("QST_TOTAL_TURN_FORMAT", info.turn);

		UpdateEventInfo(info.eventInfo);

		menu.UpdateQuestInfo(info);
		itemMenu.UpdateQuestInfo(info);
	}

	public GameObject totalTurn;
	public GameObject eventInfo;

	/// <summary>
	/// Applies the event's result info first, so the counters and party are current before the next
	/// step. A boss ending leaves the scene, an event object is hidden (flagged for ITEM or a
	/// changed item), and otherwise the code waits for a tap.
	/// </summary>
	public void EndQuestEvent(bool boss, QuestData.PlayEvent ev)
	{
		if (ev.info != null) {
			UpdateQuestInfo(ev.info, ev.nextPid);
		}

		if (boss) {
			EndQuestBossBattle();
		} else if (ev.evo != null) {
			ev.evo.Hide(ev.type == QuestData.EVENTTYPE.ITEM || ev.changedItem);
		} else {
			TapSpine(true);
			isWaitNextClick = true;
			OnWaitNextTap();
		}

		if (MonoSingleton<ProtocolManager>.instance.isTutorial && ev.type == QuestData.EVENTTYPE.BATTLE) {
			TutorialNavi();
		}
	}

	/// <summary>
	/// Also invoked by name from OnFinished after the 2 s flash. In debug mode it only reports
	/// completion.
	/// </summary>
	void StartQuestBossBattle()
	{
		if (bootDebug != null) {
			if (bootDebug.onFinished != null) {
				bootDebug.onFinished();
			}
			return;
		}

		if (MonoSingleton<ProtocolManager>.instance.isTutorial) {
			TutorialNavi();
		} else {
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestBoss, new QuestData.QuestBossBootParam(playData, GetCids(), autoMode));
		}
	}

	/// <summary>
	/// Invoked by name after the screen mask. When the result scene finishes, it calls
	/// GoNextEvents.
	/// </summary>
	void ShowBreakResult() 
	{
		_chara.RunEnd();
		_backGround.Suspend();

		var param = new QuestData.QuestResultBootParam(playData);
		param.onFinished = GoNextEvents;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestResult, param);
	}

	public void GoNextEvents()
	{
		MonoSingleton<SceneManager>.instance.HideFooter();
		MonoSingleton<SceneManager>.instance.ShowHeader();

		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestResult);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/play/next/";

		var sortCids = GetCids();
		// The current icon order is sent so the server knows the party arrangement for the next
		// stretch.
		service.request.param.Add("cids", sortCids);

		service.onRecieveResponse += OnReceiveNextEvents;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// Replaces the event queue with the server's next batch, resets the treasure box counter, and
	/// reloads assets. Clearing questInfo makes the following StartRun take the fresh-run path.
	/// </summary>
	public void OnReceiveNextEvents(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		MonoSingleton<SceneManager>.instance.HideLoading();
		MonoSingleton<SceneManager>.instance.HideSpineLoading();

		var param = service.responseObject.param;

		object dataObj;
		List<BonusData.Item> dropBonusList = new List<BonusData.Item>();
		// Old battle marks are destroyed here; new ones are created in
		// OnLoadAssetAfterBreakResult.
		NGUITools.DestroyChildren(_eventMarkParent.transform);


		if (param.TryGetValue("quest_info", out dataObj)) {
			var info = new QuestData.QuestInfo(dataObj as IDictionary<string, object>);
			UpdateQuestInfo(info);
		}

		if (param.TryGetValue("evrange", out dataObj)) {
			playData.eventRange = float.Parse(dataObj.ToString());
		}

		if (param.TryGetValue("events", out dataObj)) {
			playData.events.Clear();
			eventQue.Clear();

			foreach(var ev in dataObj as object[]) {
				// Each new event's index is the list count at the time it is added, so ids run 0,
				// 1, 2 and so on in server order.
				var playEvent = new QuestData.PlayEvent(loaders, ev as IDictionary<string, object>, playData.events.Count);
				playData.events.Add(playEvent);

				eventQue.Enqueue(playEvent);

				if (playEvent.type == QuestData.EVENTTYPE.BATTLE) {
					loader.Add(playEvent.MonsterAssetName());
				}
			}
		}

		if (param.TryGetValue("drop_bonus_list", out dataObj)) {
			dropBonusList = (dataObj as object[]).Select(o => new BonusData.Item(loaders, o as IDictionary<string, object>)).ToList();

			beforeDropNum = 0;
		}

		if (param.TryGetValue("bossflg", out dataObj)) {
			playData.bossflg = int.Parse(dataObj.ToString());
		}

		treasureBox.from = treasureBox.to = 0;
		treasureBox.value = 0;

		TapSpine(true);
		isWaitNextClick = true;
		_screenMask.gameObject.SetActive(false);
		playData.questInfo = null;

		loader.onLoad.Clear();
		// The delegate is bound by method name, and it replaces OnLoadAsset for this load.
		loader.onLoad.Add(new EventDelegate(this, "OnLoadAssetAfterBreakResult"));
		loader.Load();
	}

	/// <summary>
	/// Rebuilds marks and event objects for the new batch, shifted by the background's position
	/// offset, then resumes running.
	/// </summary>
	public void OnLoadAssetAfterBreakResult()
	{
		_backGround.UpdateDistantance(playData);
		_backGround.TuneOffsetAfterResultBreak();

		var width = viewWidth / 2 + 160f;
		foreach (var ev in eventQue) {
			if (ev.type == QuestData.EVENTTYPE.BATTLE) {
				CreateBattleEventMark(ev);
			}
			if (ev.type != QuestData.EVENTTYPE.BLANK) {
				ev.evo = CreateEventObject(ev, _backGround.Distance, width, _backGround.positionOffset);
			}
		}
		// Example: CurrentPosition 300 over Distance 1200 sets the bar to a quarter of its
		// parent's width.
		_progressBar.width = (int)(_eventMarkParent.width * _backGround.CurrentPosition / _backGround.Distance);

		TapSpine(false);
		StartRun();
	}

	public void EndQuestBossBattle()
	{
		ReturnScene();
	}

	/// <summary>
	/// Starts a fresh run when questInfo is null. Otherwise it resumes mid-quest by skipping events
	/// up to the one recorded in evno, or goes to the boss when no queued event is left.
	/// </summary>
	void StartRun()
	{
		AutoFastForward(true);
		if (playData.questInfo != null) {
			var gid = 0;
			if (playData.retryInfo != null) {
				// The retry record's a_pid selects which battalion party to restore.
				gid = playData.retryInfo.a_pid;
			}
			UpdateQuestInfo(playData.questInfo, gid);

			_progressBar.width = (int)(_eventMarkParent.width * _backGround.CurrentPosition / _backGround.Distance);

			if (playData.retryInfo != null && playData.retryInfo.retrystatus == QuestData.RETRYTYPE.SP_END) {
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestResult, new QuestData.QuestResultBootParam(playData) { bossData = new QuestData.PlayBoss(new QuestData.QuestBossBootParam(playData, GetCids(), autoMode)), isRetireOnSpecial = true });
			} else {

				if (playData.retryInfo != null && playData.retryInfo.retrystatus != QuestData.RETRYTYPE.NONE) {
					// With a retry status the index is evno - 1. For example, evno 3 dequeues
					// events 0 to 2 and restarts event 2.
					var index = playData.questInfo.evno - 1;
					if (index < eventQue.Count) {
						var skipEv = new QuestData.PlayEvent();
						for(int i = 0; i <= index; i++) {
							skipEv = eventQue.Dequeue();
						}
						RestartQuestEvent(skipEv);
						playData.retryInfo = null;
					} else {
						StartQuestBossBattle();
					}
				}else{
					// Without a retry the index is evno - 2. For example, evno 3 dequeues events 0
					// and 1 and restarts event 1.
					var index = playData.questInfo.evno - 2;
					if (index < eventQue.Count) {
						var skipEv = new QuestData.PlayEvent();
						for (int i = 0; i <= index; i++) {
							skipEv = eventQue.Dequeue();
						}
						RestartQuestEvent(skipEv);
						playData.retryInfo = null;
					} else {
						StartQuestBossBattle();
					}
				}
			}
		} else {

			// The request for the first queued event goes out before the run begins.
			AdvanceRequest();
			_progressBar.width = 0;
			_backGround.PlayAnimation();
			_chara.RunStart();
			isPlaying = true;
		}
	}

	void SuspendRun()
	{
		_backGround.Suspend();
		_chara.RunEnd();
		isPlaying = false;
	}

	/// <summary>
	/// Requests the next queued event ahead of reaching it, then restarts movement and event
	/// checks.
	/// </summary>
	void ResumeRun()
	{
		AutoFastForward(true);
		AdvanceRequest();
		_backGround.Resume();
		_chara.RunStart();
		isPlaying = true;
	}

	/// <summary>
	/// end is true when the ground is finished. With bossflg 1 the boss sequence plays and the boss
	/// scene starts after 2 s. Otherwise the layers reset and the break result appears after 1 s,
	/// with taps ignored in the meantime.
	/// </summary>
	public void OnFinished(bool end)
	{
		isPlaying = false;

		if (end) {
			if (playData.bossflg == 1) {
				_backGround.Suspend();

				_bossFlash.gameObject.SetActive(true);
				_chara.RunThrough();

				ShowSpineLoading();

				_screenMask.gameObject.SetActive(true);
				_screenMask.ResetToBeginning();
				_screenMask.PlayForward();
				MonoSingleton<SceneManager>.instance.HideHeader();

				Invoke("StartQuestBossBattle", 2f);
			} else {
				foreach(var layer in _backGround.layers) {
					layer.ResetPosition();
				}

				_screenMask.gameObject.SetActive(true);
				_screenMask.ResetToBeginning();
				_screenMask.PlayForward();
				Invoke("ShowBreakResult", 1f);
				isWaitNextClick = false;
			}
		} else {
			_chara.RunEnd();
		}
	}

	public void OnEndBossFlash()
	{
		// Fills the progress bar completely once the boss flash ends.
		_progressBar.width = _eventMarkParent.width;
		_bossFlash.gameObject.SetActive(false);
	}

	public void OnEndRunThrough()
	{
		AutoFastForward(false);
	}

	/// <summary>
	/// Ignored unless a tap is awaited. The comment shown is chosen by CurrentEventId before the
	/// run resumes.
	/// </summary>
	public void OnClickBackGround()
	{
		if (isWaitNextClick) {
			TapSpine(false);

			playComment.SetComment(CurrentEventId());

			ResumeRun();
			isWaitNextClick = false;
		}
	}

	//====================
	//	ポーション・合成

	public void OnClickHeal()
	{
		itemMenu.HealShow();
	}

	public void OnClickBuild()
	{
		itemMenu.BuildShow();
	}

	public void OnClickMenu()
	{
		menu.Show();
	}

	//====================
	//		Events

	private QuestPlayEventObject CreateEventObject(QuestData.PlayEvent ev, float objectWidth, float offset, float userOffset = 0f)
	{
		var go = Instantiate(_eventPrefab) as GameObject;
		go.transform.parent = _eventParent.transform;
		if (playData.flip) {
			go.transform.localScale = new Vector3(-1f, 1f, 1f);
		} else {
			go.transform.localScale = Vector3.one;
		}

		var eventObj = go.GetComponent<QuestPlayEventObject>();
		eventObj.Init(loader, ev, _questEvent.TreasureBoxAsset);
		eventObj.onEndHide = OnEndHideObject;

		// 初期位置設定
		var objectPos = objectWidth * ev.trigger + offset + userOffset;
		go.transform.localPosition = new Vector3(objectPos, 0f, 0f);
		go.SetActive(true);

		return eventObj;
	}

	void CreateBattleEventMark(QuestData.PlayEvent ev)
	{
		var go = Instantiate(_eventMarkPrefab) as GameObject;
		go.transform.parent = _eventMarkParent.transform;
		go.transform.localScale = Vector3.one;

		// 初期位置設定
		var objectPos = _eventMarkParent.width * (ev.trigger - 0.5f) ;
		go.transform.localPosition = new Vector3(objectPos, 0f, 0f);
		go.SetActive(true);
	}

	//================================================
	// Footer

	private void UpdateEventInfo(QuestData.EventInfo info)
	{
		if (info != null && info.enable) {
			// A positive value shows as grouped points, for example 12345 becomes "12,345pt" (the
			// separator follows the current culture). Zero or less shows "- pt".
			eventPoint.text = info.point > 0 ? string.Format("{0:#,0}pt", info.point) : "- pt";
			eventRank.text = info.ranking > 0 ? Localization.Format("CMN_RANK_COMMA_UNIT_FORMAT", info.ranking) : Localization.Get("CMN_NO_RANK");
			eventInfo.SetActive(true);
		} else {
			eventInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Leaves the quest according to its type. In debug mode it only reports completion.
	/// </summary>
	private void ReturnScene()
	{
		if (bootDebug != null) {
			if (bootDebug.onFinished != null) {
				bootDebug.onFinished();
			}
			return;
		}

		switch (playData.qType) {
		case QuestData.QUESTTYPE.EVENT:
			var eventParam = new EventQuestBootParam();
			eventParam.isSpecialQuest = false;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, eventParam);
			break;
		case QuestData.QUESTTYPE.SPECIAL:
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestResult, new QuestData.QuestResultBootParam(playData) { bossData = new QuestData.PlayBoss(new QuestData.QuestBossBootParam(playData, GetCids(), autoMode)), isRetireOnSpecial = true });
			break;
		default:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(playData.chapterId, 0, 0));
			break;
		}
	}

	// リタイヤ
	public void OnRetire()
	{
		ReturnScene();
	}

	/// <summary>
	/// Showing the tap prompt also lifts the click mask and allows member changes. Hiding it plays
	/// the touch animation once, blocks clicks while running, and hides the spine when that
	/// animation completes.
	/// </summary>
	private void TapSpine(bool show)
	{
		if (show) {
			_tapSpine.gameObject.SetActive(true);
			_tapSpine.SetAnimation("quest_move", true);

			clickMaskWhenRunning.SetActive(false);
			enableMemberChange = true;

			if (tutorialGuide.isFirstGuide) {
				tutorialGuide.OnLoadFirstGuide(loader, false);
				tutorialGuide.StartFirstGuide(0);
			}
		} else {
			var track = _tapSpine.SetAnimation("quest_move_touch", false);
			track.Complete += OnCompleteTapSpineEffect;

			clickMaskWhenRunning.SetActive(true);
			enableMemberChange = false;
		}
	}

	/// <summary>
	/// The id shown is the current event's id plus one; before any event it is the event count. For
	/// example, current id 2 gives 3.
	/// </summary>
	private int CurrentEventId()
	{
		var ev = playData.events.Count;
		if (currentEvent != null) {
			ev = currentEvent.id + 1;
		}
		return ev;
	}

	// ========= 直前にタップ指エフェクトを非表示にする =========
	void OnCompleteTapSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		_tapSpine.gameObject.SetActive(false);
	}

	void AdvanceRequest()
	{
		// beforeCount stops a second request for the same queue length. With 4 events queued, a
		// request is sent once, and the next one goes out only after an event has been dequeued.
		if (0 < eventQue.Count && eventQue.Count != beforeCount) {
			beforeCount = eventQue.Count;

			var ev = eventQue.Peek();
			if (ev != null) {
				ev.cids = GetCids();
				_questEvent.AdvanceRequest(ev);
			}
		}
	}

	int beforeCount;

	//================================================
	// Auto mode

	[HideInInspector]
	public bool autoMode;

	/// <summary>
	/// Toggling changes the time scale only while fast-forward is allowed. Turning auto on during a
	/// tap wait resumes at once.
	/// </summary>
	public void OnTapAutoButton()
	{
		autoMode = !autoMode;
		autoModeMask.SetActive(autoMode);
		autoButtonLabel.text = autoMode ? "STOP" : "AUTO";
		if (autoFastForward) {
			Time.timeScale = autoMode ? 2 : 1;
		}
		if (autoMode && isWaitNextClick) {
			OnClickBackGround();
		}
	}

	bool autoFastForward;

	void AutoFastForward(bool enable)
	{
		// The flag is stored even when the auto button is hidden, so a later toggle uses it; the
		// time scale is left alone in that case.
		autoFastForward = enable;

		if (!autoButton.gameObject.activeSelf) {
			return;
		}

		if (autoMode && autoFastForward) {
			Time.timeScale = 2;
		} else {
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// In auto mode the wait ends at once as if the background had been tapped.
	/// </summary>
	void OnWaitNextTap()
	{
		if (autoMode) {
			OnClickBackGround();
		}
	}
}
