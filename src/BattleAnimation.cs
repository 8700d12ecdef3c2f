/*
 * Plays back a battle whose outcome is already computed, as a scripted list of actions in an NGUI
 * scene. Init builds the player and enemy characters from a BattleDirection and queues every asset
 * the battle will need on an AssetBundleLoader. Once loading is done, StartAnimation takes the
 * loaded clips and textures and starts a chain: start effects, then the opening, then the ability
 * animation, then the stage. From there NextTurn hands each action to battleStage, and
 * ActionFinish/OnActionFinish step action_index forward until the list runs out. OnBattleEnd then
 * plays the finish and ending animations and reports back to the parent Battle. Pause, skip and
 * drag-to-fast-forward all work through Time.timeScale, which PlaySE and PlayVoice also read so
 * they stay silent above double speed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Acts as the hub that characters, battleStage, abilityAnim and the cutin call back into for
/// sound, draw order, cutins and action flow.
/// </summary>
public class BattleAnimation : MonoBehaviour
{
	public GameObject charaPrefab;
	public BattleSkillInfo player_skill;
	public BattleSkillInfo enemy_skill;
	public BattleStage battleStage;
	public BattleSlot slot;
	public BattleCutin cutin;
	public StageEffect stageEffect;
	public BattleTitleEffect titleEffect;
	public EffectAnimation areaEffectAnim;
	public UIPanel effectContainer;
	public UIPanel openingContainer;
	public UIPanel endingContainer;
	public AbilityAnimation abilityAnim;
    public GameObject debugPanel;
    public UILabel turnNum;
    public UISlider animSpeed;
	public UILabel animSpeedLabel;
	public GameObject playerPanel;
	public GameObject enemyPanel;
	public UITexture ground;
	public GameObject battleMenu;
	public GameObject menuPvp;
	public GameObject menuQuest;
	public TweenRotation tweenRotate;
	public GameObject FFObject;
	public UILabel FFLabel;
	public GameObject FFButton;
	public UISprite LineSprite;
	public GameObject enemyInfo;
	public UILabel enemyTitle;
	public UILabel enemyName;
	public UILabel enemyRank;
	public UILabel enemyPower;
	public UIPanel popupPanel;
	public UILabel scaleLabel;
	public UIPanel popupMask;
	public UILabel turnLabel;
	public UIAnimation skipAnimation;
	public BattleFinish battleFinishAnim;
	public TweenPosition menuQuestTweenL;
	public TweenPosition menuQuestTweenR;
	public TweenProgressColorBar turnBar;
	public GameObject globalContainer;
	public GameObject localContainer;
	public UISlider scaleSlider;

	[HideInInspector]
	public Battle.BATTLETYPE battleType;

	private Battle battleParent;
	private BattleOpening battleOpening;
	private BattleEnding battleEnding;

	/// <summary>
	/// Init replaces this with the direction's action list. action_index points at the action now
	/// playing, and skip_index marks the first action that has not been played once a skip has
	/// happened.
	/// </summary>
	public List<BattleData.BattleAction> actions = new List<BattleData.BattleAction>();
	private List<BattleData.Ability> abilities;
	private bool enableStage = false;
	private int action_index = 0;
	private int skip_index = 0;
	private bool pauseAnim = false;
	/// <summary>
	/// While true, Update re-sorts the draw order every frame. It is set through sortOrder.
	/// </summary>
	private bool _sort = false;
	private AssetBundleLoader loader;
	private bool isPressed;
	/// <summary>
	/// Set when a fast-forward drag is released. The chosen speed stays in force until the next
	/// press and release resets it to 1x.
	/// </summary>
	private bool isFastForward;
	private bool isRec;
	private bool isFinished = false;
	
	private BattleData.BattleDirection battleDirection;
	[HideInInspector]
	public Dictionary<int, BattleCharacter> players = new Dictionary<int, BattleCharacter>();
	[HideInInspector]
	public Dictionary<int, BattleCharacter> enemies = new Dictionary<int, BattleCharacter>();
	private List<BattleCharacter> characters = new List<BattleCharacter>();
	private List<StartEffect> battleEffects = new List<StartEffect>();
	private string groundId = "1";

	public float globalScale { get { return globalContainer.transform.localScale.x; } }
	public List<UIToggle> slotToggle = new List<UIToggle>();
	public List<UILabel> slotSwitch = new List<UILabel>();
	public List<UIToggle> pauseToggle = new List<UIToggle>();
	public List<UISprite> pauseSwitch = new List<UISprite>();
	public List<UILabel> enemyTrophys = new List<UILabel>();

	private float _timeScale = 1f;
	/// <summary>
	/// Reads 0 while paused, whatever was stored. The setter always stores, so the speed set during
	/// a pause comes back when play resumes.
	/// </summary>
	public float timeScale { get {return pauseAnim ? 0f : _timeScale; } set { _timeScale = value; } }

	private bool autoSkip;

	/// <summary>
	/// Every BGM id the battle may play. They are queued in Init, registered in StartAnimation and
	/// unregistered in OnEndingFinished.
	/// </summary>
	private List<int> bgmIDs = new List<int>();
	private int bgmId = -1;
	/// <summary>
	/// Init adds keys with null values as placeholders, and StartAnimation fills them with the
	/// loaded clips. A voice key is "{mid}_{voice:000}", so mid 1203 with voice 5 gives "1203_005".
	/// </summary>
	private Dictionary<string, AudioClip> voiceList = new Dictionary<string, AudioClip>();
	private Dictionary<int, AudioClip> seList = new Dictionary<int, AudioClip>();
	private int effectIndex;
	private string _enableSlot;

	/// <summary>
	/// Reads the "battle_slot" PlayerPrefs value once, defaulting to "1", and caches it. During the
	/// tutorial, if a slot hook is set, the result is forced to true whatever the stored preference
	/// is. The setter writes the value back to PlayerPrefs straight away.
	/// </summary>
	public bool enableSlot
	{
		get{
			if(_enableSlot == null)
			{
				_enableSlot = PlayerPrefs.GetString("battle_slot", "1");
			}
			if(MonoSingleton<ProtocolManager>.instance.isTutorial && slot.hookCallback != null)
			{
				return true;
			}
			return _enableSlot == "1";
		}
		set{
			_enableSlot = value ? "1" : "0";
			PlayerPrefs.SetString("battle_slot", _enableSlot);
		}
	}

	public delegate void HookCallback(BattleAnimation anim);
	private HookCallback actionFinishedHook;

	/// <summary>
	/// Everything Init needs for one battle: optional opening and ending prefabs, the script, hooks
	/// that can take over action, ability and slot flow, and flags for recording and auto-skip.
	/// </summary>
	public class Param
	{
		public GameObject opening;
		public GameObject ending;
		public BattleData.BattleDirection direction;
		public Battle battle;
		public BgmId bgmId;
		public string groundId;
		public bool isRec;
		public bool isRecNoName;
		public Battle.BATTLETYPE type;
		public BattleAnimation.HookCallback actionFinishedHook;
		public AbilityAnimation.HookCallback abilityHook;
		public BattleSlot.HookCallback slotHook;
		public bool hideControl;
		public bool autoSkip;
		public List<StartEffect> effects = new List<StartEffect>();
	}
	
	/// <summary>
	/// The stage stays hidden until OnAbilityAnimationFinished sets it up and shows it.
	/// </summary>
	void Awake()
	{
		battleStage.gameObject.SetActive(false);
	}

	/// <summary>
	/// A checked toggle means paused. The inequality guard makes a call with the value already in
	/// force do nothing, so syncing the other toggles below cannot cycle. Resuming goes through
	/// OnSpeedChange, so the slider's speed comes back rather than 1x.
	/// </summary>
	public void OnPlayValueChange(UIToggle toggle)
	{
		if(toggle.value != pauseAnim)
		{
			pauseAnim = toggle.value;
			foreach(UIToggle t in pauseToggle)
			{
				t.value = pauseAnim;
			}
			foreach(UISprite t in pauseSwitch)
			{
				t.spriteName = pauseAnim ? "pause" : "play";
				t.MakePixelPerfect();
			}
			if(pauseAnim)
			{
				Time.timeScale = 0f;
			}
			else
			{
				OnSpeedChange();
			}
		}
	}

	void Update()
	{
		if(_sort)
		{
			UpdateOrders();
		}
	}

	/// <summary>
	/// Freezes Time.timeScale without setting pauseAnim, so the timeScale property still reports
	/// the stored speed and a later OnSpeedChange unfreezes the game.
	/// </summary>
	public void Pause()
	{
		Time.timeScale = 0f;
	}

	/// <summary>
	/// A checked toggle turns the slot off. Each label names what pressing would do, so it shows
	/// the "off" text while the slot is on.
	/// </summary>
	public void OnSlotValueChange(UIToggle toggle)
	{
		enableSlot = !toggle.value;
		foreach(UILabel t in slotSwitch)
		{
			t.text = enableSlot ? Localization.Get("BTL_SLOTOFF") : Localization.Get("BTL_SLOTON");
		}
	}

	/// <summary>
	/// Skips to the result. It is ignored before the stage is live, while recording and while
	/// paused. The current action is counted as played: with action 3 of 10 showing, skip_index
	/// becomes 4 and action_index 9 (the last action). The stage is then reset straight to the end
	/// parameters. When the action list is empty, only the skip animation plays. OnSkipAnimFinished
	/// ends the battle.
	/// </summary>
	public void OnBattleExit()
	{
		if(!enableStage || isRec || pauseAnim) return;
		if(actions.Count > 0)
		{
			ClearAction();
			skip_index = action_index + 1;
			action_index = actions.Count - 1;
			if(curret_action != null && battleDirection.turnmax > 0)
			{
				// Shows the last action's turn minus one. With a turn of 5 and turnmax 20, the
				// label reads 4 and the bar goes to 0.2.
				int turn = curret_action.turn - 1;
				turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", turn);
				turnBar.SetValue((float)turn/(float)battleDirection.turnmax, 0.2f, 0f);
			}
			else
			{
				turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", 0);
				turnBar.value = 0f;
			}
			battleStage.Init();
			battleStage.Reset(this,battleDirection.endparam);
		}
		popupMask.gameObject.SetActive(true);
		skipAnimation.gameObject.SetActive(true);
		skipAnimation.Play(true);
	}

	public void OnSkipAnimFinished()
	{
		skipAnimation.gameObject.SetActive(false);
		OnBattleEnd();
	}

	/// <summary>
	/// The press handler for fast-forward. Pressing sets the anchor, dragging away from it sets the
	/// speed, and releasing keeps that speed until the next tap.
	/// </summary>
	void OnPress(bool isDown)
	{
		if(!enableStage || isRec || pauseAnim) return;

        // 解除
        if (isFastForward)
        {
            // While a speed is latched, pressing down is swallowed. Only the release that follows
            // drops back to 1x and hides the scale label.
            if (!isDown)
            {
                isFastForward = false;
                scaleLabel.gameObject.SetActive(false);
                SetSpeed();
            }
            return;
        }

        // Only the first press moves the anchor, so later drag distances are measured from where
        // the finger first came down.
        if(!isPressed && isDown)
        {
            Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
            FFButton.transform.position = pos;
			LineSprite.transform.position = pos;
        }

		isPressed = isDown;
		
		OnDragFF(isPressed);
	}

    void OnDrag(Vector2 delta)
    {
		if(!enableStage || isRec || pauseAnim) return;
		OnDragFF(isPressed);
    }

    /// <summary>
    /// Measures the finger's distance from the anchor in FFButton's local space. That distance over
    /// 320 is clamped to 0..1 and maps speed to MINSCALE..MAXSCALE and the button scale to 1..1.6.
    /// A distance of 160 gives a ratio of 0.5, speed 5.0 and button scale 1.3. A tap with no
    /// movement still gives 2.0x.
    /// </summary>
    void OnDragFF(bool isDrag) {
        Vector2 vec = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		Vector2 front = FFButton.transform.InverseTransformPoint(vec);
		if(isDrag)
		{
			float speed = Vector2.Distance(front, Vector2.zero);
			float ratio = Mathf.Clamp01(speed / 320f);
			float tscale = Mathf.Lerp(1f, 1.6f, ratio);
			float bscale = Mathf.Lerp(MINSCALE, MAXSCALE, ratio);
			SetSpeed(bscale);
			tweenRotate.transform.localScale = new Vector3(tscale, tscale, 1f);
			FFLabel.text = String.Format("{0:0.0}", bscale);
			// Points the line sprite from the anchor toward the finger. The -90 degrees lines the
			// sprite's height axis up with the direction, and the height is set to the distance.
			LineSprite.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(front.y, front.x) * Mathf.Rad2Deg - 90f);
			LineSprite.height = (int)speed;
			FFObject.transform.position = vec;
			if (!FFButton.gameObject.activeSelf) {
				FFButton.gameObject.SetActive(true);
				FFObject.gameObject.SetActive(true);
				LineSprite.gameObject.SetActive(true);
			}
			if(!scaleLabel.gameObject.activeSelf) {
				scaleLabel.gameObject.SetActive(true);
			}
            scaleLabel.text = Localization.Format("CMN_XSCALE_FORMAT", bscale);
		}
		else
		{
			// The release path: the drag visuals are hidden, the current speed stays, and the
			// latch is set.
			FFButton.gameObject.SetActive(false);
			FFObject.gameObject.SetActive(false);
			LineSprite.gameObject.SetActive(false);
			isFastForward = true;
		}
    }

	/// <summary>
	/// Drops fast-forward state and visuals and returns to 1x. OnBattleEnd relies on this so the
	/// ending does not play fast.
	/// </summary>
	private void ResetFF()
	{
		isPressed = false;
		isFastForward = false;
		FFButton.gameObject.SetActive(false);
		FFObject.gameObject.SetActive(false);
		LineSprite.gameObject.SetActive(false);
		scaleLabel.gameObject.SetActive(false);
		SetSpeed();
	}

	/// <summary>
	/// A negative id stops the BGM, 0 leaves whatever is playing, and a positive id plays that BGM.
	/// </summary>
	public void PlayBgm(int id)
	{
		if (id < 0) {
			MonoSingleton<SoundManager>.instance.StopBGM (true, 1f);
		} else if (id != 0) {
			MonoSingleton<SoundManager>.instance.PlayBGM (id.ToString(), true, 1f);
		}
	}

	#region Speed Animation
	private static float MINSCALE = 2.0f;
	private static float MAXSCALE = 8.0f;
	/// <summary>
	/// Stores the speed as a fraction of MAXSCALE so that OnSpeedChange, which multiplies by
	/// MAXSCALE, gets the value back. For example, 1 becomes slider 0.125, which gives 1.0.
	/// </summary>
	private void SetSpeed(float value = 1f)
	{
		animSpeed.value = (value / MAXSCALE);
		OnSpeedChange();
	}
	#endregion
	#region Animation
	/// <summary>
	/// X offsets indexed by Data.pos, so pos must be 0 or 1. Enemies use the negated value, which
	/// mirrors them to the other side.
	/// </summary>
	private static float[] position_x = new float[] {-220f,  -170f };
	/// <summary>
	/// Has to run before the loader loads, because it only queues asset names. StartAnimation reads
	/// them once loading finishes. All per-battle state is reset here so the component can be
	/// reused.
	/// </summary>
	public void Init(BattleAnimation.Param param, AssetBundleLoader loader)
	{
		actionFinishedHook = param.actionFinishedHook;
		abilityAnim.hookCallback = param.abilityHook;
		slot.hookCallback = param.slotHook;
		autoSkip = param.autoSkip;
		isRec = param.isRec;
		SetSpeed();
		isPressed = false;
		isFastForward = false;
		isFinished = false;
		groundBaseScale = 1f;
		groundImageScale = 1f;
		skip_index = 0;
		action_index = 0;

		pauseAnim = false;
		foreach(UIToggle t in pauseToggle)
		{
			t.value = pauseAnim;
		}
		foreach(UISprite t in pauseSwitch)
		{
			t.spriteName = pauseAnim ? "pause" : "play";
			t.MakePixelPerfect();
		}
		
		battleParent = param.battle;
		battleType = param.type;
		battleDirection = param.direction;
		abilities = battleDirection.abilities;

		//BGM
		if(battleDirection.bgmid != 0)
		{
			bgmId = battleDirection.bgmid;
		}
		else
		{
			bgmId = (int)param.bgmId;
		}

		foreach(UIToggle t in slotToggle)
		{
			t.value = !enableSlot;
		}
		foreach(UILabel t in slotSwitch)
		{
			t.text = enableSlot ? Localization.Get("BTL_SLOTOFF") : Localization.Get("BTL_SLOTON");
		}

		// The enemy panel is shown only when the enemy has a name. Trophy labels beyond the
		// enemy's trophy count read "x0".
		if(battleDirection.enemyInfo != null && !string.IsNullOrEmpty(battleDirection.enemyInfo.name))
		{
			enemyInfo.gameObject.SetActive(true);
			BattleData.UserInfo _info = battleDirection.enemyInfo;
			enemyTitle.text = TitleData.GetTitle(_info.title1, _info.title2).name;
			enemyName.text = _info.name;
			enemyRank.text = Localization.Get("CMN_RANK") + _info.rank;
			enemyPower.text = _info.bpt;
			for(int i = 0; i < enemyTrophys.Count; i++)
			{
				if(i < _info.trophys.Count)
				{
					enemyTrophys[i].text = String.Format("x{0}", _info.trophys[i]);
				}
				else
				{
					enemyTrophys[i].text = "x0";
				}
			}
		}
		else
		{
			enemyInfo.gameObject.SetActive(false);
		}

		// Clears the previous battle's characters and sound placeholders before new ones are made.
		players.Clear();
		enemies.Clear();
		characters.Clear();
		voiceList.Clear();
		seList.Clear();
		//キャラクター
		NGUITools.DestroyChildren(playerPanel.transform);
		NGUITools.DestroyChildren(enemyPanel.transform);
		int pIndex = 0;
		float position_y = 0f;
		// The UI scale applies only to x positions; pos_y is used as it stands.
		float scale = UIScaler.GetScale(GetComponentInParent<UIRoot>());
		// Parties are walked in key order. StartParam is matched by position in that order, and a
		// party beyond the startparam list gets no StartParam.
		var orderedPlayer = from p in battleDirection.players orderby p.Key select p;
		foreach (KeyValuePair<int, BattleData.BattleParty> pair in orderedPlayer)
		{
			BattleData.BattleParty _party = pair.Value;
			//味方
			BattleCharacter _chara = NGUITools.AddChild(playerPanel.gameObject, charaPrefab).GetComponent<BattleCharacter>();
			_chara.battle = this;
			_chara.Data = _party;
			_chara.name = _party.index.ToString();
            if(pIndex < battleDirection.startparam.players.Count)
            {
                _chara.StartParam = battleDirection.startparam.players[pIndex];
            }
			_chara.transform.localPosition = new Vector3(position_x[_chara.Data.pos]*scale, _chara.Data.pos_y, 0f);
			position_y = Mathf.Min(position_y, _chara.Data.pos_y);
			loader.Add(_chara.character.asset.assetName);
			_chara.Clear();
			players[_party.index] = _chara;
			characters.Add(_chara);
			pIndex++;
		}
		pIndex = 0;
		var orderedEnemy = from p in battleDirection.enemies orderby p.Key select p;
		foreach (KeyValuePair<int, BattleData.BattleParty> pair in orderedEnemy)
		{
			BattleData.BattleParty _party = pair.Value;
			//敵
			BattleCharacter _chara = NGUITools.AddChild(enemyPanel.gameObject, charaPrefab).GetComponent<BattleCharacter>();
			_chara.battle = this;
			_chara.Data = _party;
			_chara.name = _party.index.ToString();
            if(pIndex < battleDirection.startparam.enemies.Count)
            {
                _chara.StartParam = battleDirection.startparam.enemies[pIndex];
            }
			_chara.transform.localPosition = new Vector3(-position_x[_chara.Data.pos]*scale, _chara.Data.pos_y, 0f);
			position_y = Mathf.Min(position_y, _chara.Data.pos_y);
			loader.Add(_chara.character.asset.assetName);
			_chara.Clear();
			enemies[_party.index] = _chara;
			characters.Add(_chara);
			//敵消滅
			if(_party.defeatSeId != 0)
			{
				seList[_party.defeatSeId] = null;
				loader.Add("se/"+_party.defeatSeId);
			}
			pIndex++;
		}

		UpdateOrders();

		//アニメーション
		bgmIDs.Clear();
		actions = battleDirection.actions;

		effectIndex = 0;
		battleEffects.Clear();
		// Start effects are created hidden. A failure on one effect is swallowed, so the rest
		// still load.
		if(param.effects != null)
		{
			for(int i = 0; i < param.effects.Count; i++)
			{
				try{
					StartEffect _effect = NGUITools.AddChild(effectContainer.gameObject, param.effects[i].gameObject).GetComponent<StartEffect>();
					_effect.gameObject.SetActive(false);
					battleEffects.Add(_effect);
				}
				catch(Exception) {}
			}
		}
		
		// With autoSkip there is no opening, and battleOpening stays null.
		if(param.opening != null && !autoSkip)
		{
			try{
				battleOpening = NGUITools.AddChild(openingContainer.gameObject, param.opening).GetComponent<BattleOpening>();
				battleOpening.gameObject.SetActive(false);
			}
			catch(Exception) {}
		}

		if(param.ending != null)
		{
			try{
				battleEnding = NGUITools.AddChild(endingContainer.gameObject, param.ending).GetComponent<BattleEnding>();
				battleEnding.gameObject.SetActive(false);
			}
			catch(Exception) {}
		}

        //SE
        foreach (SEID se in Enum.GetValues(typeof(SEID)))
        {
            seList[(int)se] = null;
            loader.Add("se/" + (int)se);
        }
        foreach (BattleData.BattleAction action in battleDirection.actions)
        {
            //Voice
            if (action.voice != 0)
            {
                try
                {
                    // An unknown character index throws here and is swallowed, so that voice is
                    // left out.
                    var r = action.is_player ? players[action.index] : enemies[action.index];
                    var key = String.Format("{0}_{1:000}", r.Data.mid, action.voice);
                    voiceList[key] = null;
                    loader.Add("voice/" + key);
                }
                catch (Exception) { }
            }
            //backgroundImage, voice
            foreach (BattleData.BattleParam p in action.prms)
            {
                // Backgrounds and BGM that individual action parameters switch to are also
                // preloaded.
                if (p.bgid != 0)
                {
                    loader.Add("battle_bg/battle_bg_" + p.bgid);
                }
                if (p.bgm != 0)
                {
                    bgmIDs.Add(p.bgm);
                }
                foreach (BattleData.BattleTarget t in p.target)
                {
                    AddVoice(loader, t, t.dmg_voice);
                    AddSE(loader, t.dmg_se);
                    AddVoice(loader, t, t.tra_in_voice);
                    AddSE(loader, t.tra_in_se);

                    AddVoice(loader, t, t.tra_loop_voice);
                    AddSE(loader, t.tra_loop_se);

                    AddVoice(loader, t, t.tra_out_voice);
                    AddSE(loader, t.tra_out_se);
                }
            }
        }

		//Effect
		EffectAnimation.AddAssets(battleDirection, loader);

		// cutinSprites is passed in, and its keys are queued as "cutin_char/" bundles at the end
		// of Init. Anything these calls add to it must happen before that loop.
		cutin.AddAssets(battleDirection, loader, cutinSprites);
		foreach(var _effect in battleEffects)
		{
			_effect.Init(battleDirection, loader);
		}
		if(battleOpening != null)
		{
			if(!string.IsNullOrEmpty(param.groundId))
			{
				battleOpening.SetGround(param.groundId);
			}
			battleOpening.Init(battleType, battleDirection, loader, cutinSprites, param.isRecNoName);
		}
		if(battleEnding != null)
		{
			battleEnding.AddAssets(battleDirection, loader);
		}
		
		//BackgroundImage
		if(!String.IsNullOrEmpty(param.groundId))
		{
			groundId = param.groundId;
		}
		else 
		{
			groundId = battleDirection.bgid.ToString();
		}

		if(param.hideControl)
		{
			menuQuestTweenL.gameObject.SetActive(false);
			menuQuestTweenR.gameObject.SetActive(false);
		}
		
		loader.Add("battle_bg/battle_bg_" + groundId);
		if(bgmId > 0)
		{
			bgmIDs.Add(bgmId);
		}
		foreach(int id in bgmIDs)
		{
			loader.Add(SoundManager.BgmAssetName(id.ToString()));
		}

		battleFinishAnim.AddAssets(battleType, battleDirection, loader);
		// Copies the keys first, because cutinSprites is a live dictionary.
		foreach(long id in new List<long>(cutinSprites.Keys))
		{
			loader.Add("cutin_char/"+id);
		}
	}

	private float groundBaseScale = 1f;
	private float groundImageScale = 1f;
    private static float STAGESCALE_MIN = 0.4f;
    private static float STAGESCALE_MAX = 2f;
    private static float STAGEPOS_MIN = -568f;
    private static float STAGEPOS_MAX = 568f;
	/// <summary>
	/// groundBaseScale is the inverse of the container scale, and the ground gets that times
	/// groundImageScale. A scale of 0.5 with an image scale of 2 gives a ground scale of 4.
	/// </summary>
	public void SetStageScale(float scale)
	{
		globalContainer.transform.localScale = new Vector3(scale, scale, 1f);
		groundBaseScale = 1f / scale;
		scale = groundBaseScale * groundImageScale;
		ground.transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// An id of 0 means no voice. A repeated key just overwrites the same placeholder.
	/// </summary>
	private void AddVoice(AssetBundleLoader loader, BattleData.BattleTarget t, int voice)
	{
		if(voice != 0)
		{
			try{
				var r = t.is_player ? players[t.index] : enemies[t.index];
				var key = String.Format("{0}_{1:000}", r.Data.mid, voice);
				voiceList[key] = null;
				loader.Add("voice/" + key);
			}
			catch(Exception){}
		}
	}

	/// <summary>
	/// Zero ids are skipped, and repeats collapse into a single entry in seList.
	/// </summary>
	private void AddSE(AssetBundleLoader loader, List<int> seids)
	{
		foreach(int seid in seids)
		{
			if(seid != 0)
			{
				seList[seid] = null;
				loader.Add("se/" + seid);
			}
		}
	}

	/// <summary>
	/// Maps the slider's 0..1 to a container scale of 0.5..1. Unlike SetStageScale, it leaves the
	/// ground's scale alone.
	/// </summary>
	public void OnStageScaleChaged()
	{
		float value = Mathf.Lerp(0.5f, 1f, scaleSlider.value);
		globalContainer.transform.localScale = new Vector3(value, value, 1f);
	}
	
	/// <summary>
	/// Setting sorts once immediately, whatever the value. After that, true keeps re-sorting every
	/// frame through Update.
	/// </summary>
	public bool sortOrder{
		set{
			UpdateOrders();
			_sort = value;
		}
		get{
			return _sort;
		}
	}
	
	BattleCharacter _current = null;
	/// <summary>
	/// Sorts by descending y, so characters with a lower y get a higher sortingOrder. On equal y,
	/// the current actor goes last so it draws above the others. Other ties return 0, and List.Sort
	/// may reorder them.
	/// </summary>
	private int Compare(BattleCharacter a, BattleCharacter b)
	{
		if(a.position.y < b.position.y) return 1;
		if(a.position.y > b.position.y) return -1;
		if(a == b) return 0;
		if(a == _current) return 1;
		if(b == _current) return -1;
		return 0;
	}
	
	public void UpdateOrders()
	{
		BattleData.BattleAction _action = curret_action;
		// Finds the actor of the current action so Compare can lift it. It is null once
		// action_index is past the list.
		_current = _action != null ? (_action.is_player ? players[_action.index] : enemies[_action.index]) : null;
		characters.Sort(Compare);
		for(int i = 0; i < characters.Count; i++)
		{
			characters[i].sortingOrder = i;
		}
	}
	
	/// <summary>
	/// Call this after the loader has finished loading what Init queued. BGM is registered and
	/// played first. Then each placeholder clip is filled, using ToArray so the dictionary can be
	/// written while its keys are walked.
	/// </summary>
	public void StartAnimation(AssetBundleLoader loader)
	{
		this.loader = loader;
		foreach(int id in bgmIDs)
		{
			MonoSingleton<SoundManager>.instance.RegistLoadedBGM(loader, id.ToString());
		}
		PlayBgm(bgmId);
		enableStage = false;

		//Prepare Sound
		foreach(string key in voiceList.Keys.ToArray())
		{
			voiceList[key] = loader.LoadObject("voice/" + key, key) as AudioClip;
		}
		foreach(int key in seList.Keys.ToArray())
		{
			seList[key] = loader.LoadObject("se/" + key, key.ToString()) as AudioClip;
		}

		EffectAnimation.LoadAssetAll(loader);
		cutin.LoadAssetAll(loader);
		foreach(BattleCharacter player in players.Values)
		{
			// The first draw order comes from the data's order field. It holds until UpdateOrders
			// runs.
			player.sortingOrder = player.Data.order;
			player.character.Create(loader, string.Empty);
			player.character.FlipX = !player.is_player;
		}
		
		foreach(BattleCharacter enemy in enemies.Values)
		{
			enemy.sortingOrder = enemy.Data.order;
			enemy.character.Create(loader, string.Empty);
			enemy.character.FlipX = !enemy.is_player;
		}
		SetBackground(groundId);

		abilityAnim.onTap = OnAbilityTap;
		if(!autoSkip)
		{
			// With autoSkip the ability animation is never initialized, and OnOpeningFinished
			// bypasses it.
			abilityAnim.Initialize(this, abilities, loader, players, enemies, isRec);
		}
		
		battleFinishAnim.LoadAssets(loader);
		if(battleEnding != null)
		{
			battleEnding.LoadAssets(loader);
		}
		if(battleOpening != null)
		{
			battleOpening.LoadAssets(loader);
		}
		
		foreach(var _effect in battleEffects)
		{
			_effect.LoadAssets(loader);
		}
		
		foreach(long key in new List<long>(cutinSprites.Keys))
		{
			Texture2D sprite = loader.LoadObject("cutin_char/" + key, "char.png") as Texture2D;
			if(sprite != null)
			{
				// Builds each cutin sprite with a centered pivot at 1 pixel per unit. Keys whose
				// texture failed to load keep their previous value.
				cutinSprites[key] = Sprite.Create( sprite, new Rect (0,0, sprite.width, sprite.height), new Vector2 (0.5f, 0.5f), 1f);
			}
		}
		
		// Starts the intro chain. The first start effect plays, and each finish moves through
		// StartEffect until the opening begins. With no effects, the opening starts right away.
		effectIndex = 0;
		if(battleEffects.Count > 0)
		{
			isEffectPlaying = true;
			battleEffects[effectIndex].Play(OnEffectFinished);
		}
		else
		{
			StartOpening();
		}
	}

	/// <summary>
	/// Also reads an optional "basescale.txt" from the background bundle, clamped to 0.5..4.
	/// Malformed text makes Single.Parse throw. When the text is missing, the field resets to 1 but
	/// the ground transform keeps its current scale until SetStageScale runs.
	/// </summary>
	public void SetBackground(string id)
	{
		ground.mainTexture = loader.LoadObject("battle_bg/battle_bg_" + id, "bg.png") as Texture2D;
		if(ground.mainTexture != null)
		{
			ground.width = ground.mainTexture.width;
			ground.height = ground.mainTexture.height;
		}
		groundImageScale = 1f;
		TextAsset asset = loader.LoadObject("battle_bg/battle_bg_" + id, "basescale.txt") as TextAsset;
		if(asset != null)
		{
			groundImageScale = Mathf.Clamp(Single.Parse(asset.text, CultureInfo.InvariantCulture), 0.5f, 4f);
			float scale = groundBaseScale * groundImageScale;
			ground.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	bool isEffectPlaying = false;
	/// <summary>
	/// Stops the effect at effectIndex and plays the next one, returning false after the last. With
	/// two effects: effect 0 finishes, so 0 stops and 1 plays. When 1 finishes, the index becomes 2
	/// and the method returns false, so the caller starts the opening.
	/// </summary>
	private bool StartEffect()
	{
		if(effectIndex < battleEffects.Count)
		{
			battleEffects[effectIndex].Stop();
		}
		effectIndex++;
		if(effectIndex < battleEffects.Count)
		{
			isEffectPlaying = true;
			battleEffects[effectIndex].Play(OnEffectFinished);
			return true;
		}
		else
		{
			isEffectPlaying = false;
			return false;
		}
	}
	
	void OnEffectFinished()
	{
		if(!StartEffect())
		{
			StartOpening();
		}
	}

	void StartOpening()
	{
		if(battleOpening != null)
		{
			battleOpening.StartAnimation(cutinSprites, OnOpeningFinished);
		}
		else
		{
			OnOpeningFinished();
		}
	}
	
	public void StartCutin(BattleCutin.CutinDelegate sd, BattleCharacter bc, int cutinId)
	{
		cutin.StartCutin(cutinSprites, sd, bc, cutinId);
	}

	/// <summary>
	/// A tap skips the current start effect if one is playing, or else skips the whole opening.
	/// During the ability animation it does nothing here.
	/// </summary>
	private void OnAbilityTap()
	{
		if(isEffectPlaying)
		{
			if(!StartEffect())
			{
				StartOpening();
			}
		}
		else if(battleOpening != null)
		{
			battleOpening.Skip();
			OnOpeningFinished();
		}
	}
	
	/// <summary>
	/// With autoSkip the ability animation is skipped and the stage is entered directly.
	/// </summary>
	private void OnOpeningFinished()
	{
		if(autoSkip)
		{
			OnAbilityAnimationFinished();
		}
		else
		{
			abilityAnim.StartAnimation();
		}
	}

	/// <summary>
	/// Keys are added in Init, values filled in StartAnimation, and the sprites and textures
	/// destroyed in Clear.
	/// </summary>
	private Dictionary<long, Sprite> cutinSprites = new Dictionary<long, Sprite>();

	/// <summary>
	/// Tears down the opening and brings up the stage at scale 1. Each character gets a random
	/// animation speed of 0.9..1.1 so idle loops fall out of step. Characters already dead jump to
	/// the last frame of their death animation and are tinted. The first turn is started through
	/// Invoke rather than called directly.
	/// </summary>
	public void OnAbilityAnimationFinished()
	{
		if(battleOpening != null)
		{
			battleOpening.Stop();
			try{
				NGUITools.DestroyChildren(openingContainer.transform);
			}catch(System.Exception){}
			battleOpening = null;
		}
		battleStage.Setup();
		SetStageScale(1f);
		battleStage.gameObject.SetActive(true);
		stageEffect.OpeningZoomStart();
		
		foreach(BattleCharacter player in players.Values)
		{
			player.character.timeScale = UnityEngine.Random.Range(0.9f, 1.1f);
			if(player.is_die)
			{
				var te = player.character.SetAnimation(CHRANIM.DEAD, false);
				if(te != null)
				{
					te.time = te.endTime;
				}
				player.SetColor(BattleCharacter.deadColor);
				player.died = true;
			}
			else
			{
				player.character.SetAnimation(CHRANIM.WAIT, true);
			}
			player.awakeid = player.Data.awake;
			player.InitHPBar();
			player.UpdateHPBar(0.5f, 0.4f);
            player.AdjustStatus(player.StartParam);
			player.CheckStatusPanel();
		}
		
		foreach(BattleCharacter enemy in enemies.Values)
		{
			enemy.character.timeScale = UnityEngine.Random.Range(0.9f, 1.1f);
			if(enemy.is_die)
			{
				var te = enemy.character.SetAnimation(CHRANIM.DEAD, false);
				if(te != null)
				{
					te.time = te.endTime;
				}
				enemy.SetColor(BattleCharacter.deadColor);
				enemy.died = true;
			}
			else
			{
				enemy.character.SetAnimation(CHRANIM.WAIT, true);
			}
			enemy.awakeid = enemy.Data.awake;
			enemy.InitHPBar();
			enemy.UpdateHPBar(0.5f, 0.4f);
            enemy.AdjustStatus(enemy.StartParam);
			enemy.CheckStatusPanel();
		}
		if(isRec)
		{
			battleMenu.SetActive(false);
		}
		else
		{
			battleMenu.SetActive(true);
			// Dungeon battles show the PvP menu; every other type shows the quest menu.
			if(battleType == Battle.BATTLETYPE.DUNGEON)
			{
				menuPvp.SetActive(true);
				menuQuest.SetActive(false);
			}
			else
			{
				menuPvp.SetActive(false);
				menuQuest.SetActive(true);
			}
		}
		enableStage = true;
		Invoke("NextTurn", 0f);
	}
	
	/// <summary>
	/// isFinished makes this run only once, even when a skip and the natural end both reach it.
	/// When the stage is skipping, the ending waits skipDelay seconds.
	/// </summary>
	private void OnBattleEnd()
	{
		if(isFinished) return;
		isFinished = true;
		enableStage = false;
		popupMask.gameObject.SetActive(true);
		ResetFF();
		if(actions.Count > 0 && battleDirection.turnmax > 0)
		{
			int turn = actions[actions.Count - 1].turn - 1;
			turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", turn);
			turnBar.SetValue((float)turn/(float)battleDirection.turnmax, 0.2f, 0f);
		}
		else
		{
			turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", 0);
			turnBar.value = 0f;
		}
		if(battleStage.isSkip)
		{
			Invoke("StartEnding", battleStage.skipDelay);
		}
		else
		{
			StartEnding();
		}
	}

	private void StartEnding()
	{
		battleFinishAnim.StartAnimation(battleEnding, isRec, autoSkip, OnEndingFinished);
	}
	
	/// <summary>
	/// Hands control back to the parent Battle and unregisters the BGM that StartAnimation
	/// registered.
	/// </summary>
	public void OnEndingFinished()
	{
		enableStage = false;
		battleParent.OnBattleFinish();
		foreach(int id in bgmIDs)
		{
			MonoSingleton<SoundManager>.instance.UnRegistBGM(id.ToString());
		}
	}
	
	/// <summary>
	/// Returns actions from skip_index on. Without a skip that index is 0, so every action is
	/// returned.
	/// </summary>
	public List<BattleData.BattleAction> GetRemainActions()
	{
		List<BattleData.BattleAction> _actions = new List<BattleData.BattleAction>();
		for(int i = skip_index; i < actions.Count; i++)
		{
			_actions.Add(actions[i]);
		}
		return _actions;
	}

	/// <summary>
	/// Null when action_index is outside the list, as it is once the index reaches actions.Count
	/// after the last action.
	/// </summary>
	public BattleData.BattleAction curret_action
	{
		get{
			return (action_index >= 0 && action_index < actions.Count) ? actions[action_index] : null;
		}
	}

	/// <summary>
	/// Shows the current action's turn and hands the action to the stage. An empty script ends the
	/// battle at once. With autoSkip the exit runs right after entering, so the battle jumps
	/// straight to its result.
	/// </summary>
	private void NextTurn()
	{
		if(action_index < actions.Count)
		{
			if(curret_action != null && battleDirection.turnmax > 0)
			{
				turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", curret_action.turn);
				turnBar.SetValue((float)curret_action.turn/(float)battleDirection.turnmax, 0.2f, 0f);
			}
			else
			{
				turnLabel.text = Localization.Format("BTL_REST_TURN_FORMAT", 0);
				turnBar.value = 0f;
			}
		}

		if(actions.Count == 0)
		{
			OnBattleEnd();
		}
		else if(action_index < actions.Count)
		{
			battleStage.OnStateEnter(this);
		}
		if(autoSkip)
		{
			OnBattleExit();
		}
	}

	/// <summary>
	/// Frees the per-battle sounds and cutin textures and unloads the cutin bundles. Time.timeScale
	/// goes back to 1, because pause and fast-forward changed the global value.
	/// </summary>
	public void Clear()
	{
		MonoSingleton<SoundManager>.instance.StopSE();
		voiceList.Clear();
		seList.Clear();
		EffectAnimation.Clear();
		foreach(var sprite in cutinSprites.Values)
		{
			if(sprite != null)
			{
				if(sprite.texture != null)
				{
					DestroyImmediate(sprite.texture, true);
				}
				DestroyImmediate(sprite);
			}
		}
		foreach(long key in new List<long>(cutinSprites.Keys))
		{
			loader.Unload("cutin_char/" + key);
		}
		cutinSprites.Clear();
		
		MonoSingleton<SceneManager>.instance.enableMotionBlur(false, 2);
		Time.timeScale = 1f;
	}
	
	#region speed control
	/// <summary>
	/// Above this speed, PlaySE and PlayVoice return true without playing. At exactly 2.0x, the
	/// fast-forward minimum, sound still plays.
	/// </summary>
	private static float soundEnableSpeed = 2f;
	public void OnSpeedChange()
	{
		// The slider holds the speed as a fraction of MAXSCALE, so 0.25 means 2x. While paused,
		// the getter returns 0, so this keeps the game frozen.
		timeScale = animSpeed.value * MAXSCALE;
		Time.timeScale = timeScale;
	}
	#endregion

	/// <summary>
	/// Survivors blend into a looping IDLE with a mix of 0.2. The BGM stops and motion blur is
	/// turned off.
	/// </summary>
	public void BattleEnd()
	{
		foreach(BattleCharacter player in players.Values)
		{
			if(!player.is_die)
			{
				player.character.defaultMix = 0.2f;
				player.character.SetAnimation(CHRANIM.IDLE, true);
			}
		}
		foreach(BattleCharacter enemy in enemies.Values)
		{
			if(!enemy.is_die)
			{
				enemy.character.defaultMix = 0.2f;
				enemy.character.SetAnimation(CHRANIM.IDLE, true);
			}
		}
		MonoSingleton<SoundManager>.instance.StopBGM (true, 1f);
		MonoSingleton<SceneManager>.instance.enableMotionBlur(false, 2);
	}

	/// <summary>
	/// Peeks at the following action without advancing, returning null at the last one.
	/// </summary>
	public BattleData.BattleAction NextAction()
	{
		int next = action_index + 1;
		if(next < actions.Count)
		{
			return actions[next];
		}
		return null;
	}

	public void CancelActionFinishedHook()
	{
		actionFinishedHook = null;
	}

	/// <summary>
	/// While a hook is set, the script does not advance here. Only a call to OnActionFinish moves
	/// it on.
	/// </summary>
	public void ActionFinish()
	{
		if(actionFinishedHook != null)
		{
			actionFinishedHook(this);
		}
		else
		{
			OnActionFinish();
		}
	}
	
	/// <summary>
	/// Advances to the next action, or ends the battle when the index reaches the count. After a
	/// skip has set the last index, finishing that action lands exactly on the count. The equality
	/// check means an extra call past the count does nothing more.
	/// </summary>
	public void OnActionFinish()
	{
		ClearAction();
		action_index++;
		
		if(action_index < actions.Count)
		{
			enableStage = true;
			Invoke("NextTurn", 0f);
		}
		else
		{
			enableStage = false;
			if (action_index == actions.Count)
			{
				OnBattleEnd();
			}
		}
	}

	/// <summary>
	/// Clears the cursor on the current actor and the target flag on every character, so the next
	/// action starts with no highlights.
	/// </summary>
	public void ClearAction()
	{
		if(action_index < actions.Count)
		{
			BattleData.BattleAction _action = actions[action_index];
			var role = curret_action.is_player ? players[curret_action.index] : enemies[curret_action.index];
			role.is_cursor = false;
			foreach(var _role in players.Values)
			{
				_role.is_target = false;
			}
			foreach(var _role in enemies.Values)
			{
				_role.is_target = false;
			}
		}
	}

	/// <summary>
	/// Sound effect ids the battle plays itself. Init preloads every value as "se/" plus the
	/// number.
	/// </summary>
	public enum SEID
	{
		SKILL = 76,
		ARIA = 77,
		DEAD = 78,
		ABILITY_START = 124,
		ABILITY_ACTION = 122,
		ABILITY_INVOKE = 123,
		ABILITY_DOWN = 63,
		ABILITY_UP = 60,
		BATTLE_START = 104,
		REVOLVER_START = 124,
		ENEMY_DEFEAT = 36,
		SLOT_START = 10001,
		SLOT_FIX = 10002,
		SKILLCANCEL = 134,
		SKILLSUCCESS = 102,
	}

	public bool PlaySE(SEID id){ return PlaySE((int)id); }
	/// <summary>
	/// Returns false when the clip was never queued or failed to load.
	/// </summary>
	public bool PlaySE(int id)
	{
		if(Time.timeScale > soundEnableSpeed) return true;
		AudioClip c;
		if(seList.TryGetValue(id, out c) && c != null)
		{
			MonoSingleton<SoundManager>.instance.PlaySE(c);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The key must be built in the same "{mid}_{id:000}" form as in Init, or the lookup misses.
	/// </summary>
	public bool PlayVoice(long mid, int id)
	{
		if(Time.timeScale > soundEnableSpeed) return true;
		string key = string.Format("{0}_{1:000}", mid, id);
		AudioClip c;
		if(voiceList.TryGetValue(key, out c) && c != null)
		{
			MonoSingleton<SoundManager>.instance.PlayMultiVoice(c);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the control.
	/// </summary>
	public void ShowControl()
	{
		//Pause Skip
		menuQuestTweenL.enabled = true;
		// Undoes the hiding Init does for param.hideControl, re-enabling both menu tweens and
		// their objects.
		menuQuestTweenL.gameObject.SetActive(true);
		menuQuestTweenR.enabled = true;
		menuQuestTweenR.gameObject.SetActive(true);
	}

	#endregion
}
