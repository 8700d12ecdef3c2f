/*
 * Manages one combatant's battle display. That covers a Spine body with stacked effect layers
 * (ground, aura, awake, dead, upper, cursor, target), an HP bar with status widgets, and floating
 * damage, miss and critical text. Assigning Data loads the character asset and sets up aura, death
 * state, the HP bar and left/right mirroring. The Set*Effect methods then apply each BattleTarget:
 * they update status and parameters, adjust HP and start an effect animation. Each Spine Event or
 * Complete callback is routed back to the caller's delegate through per-TrackEntry dictionaries
 * held in the animations list. Awake must fill that list before any animation call, and colour
 * fades started by SetColor advance in Update.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using System.Reflection;


public class BattleCharacter : MonoBehaviour
{

	/// <summary>
	/// One entry per ANIMTYPE: the Spine player plus the callbacks registered for each of its
	/// TrackEntries, which OnSpineEvent and OnSpineComplete look up.
	/// </summary>
	[System.Serializable]
	public class AnimInfo
	{
		public SpineUtility anim;
		/// <summary>
		/// Keyed by TrackEntry so a callback fires only for the entry it was registered with;
		/// SetAnim and PlayUpperEffect clear these before starting a new entry.
		/// </summary>
		public Dictionary<TrackEntry, EventInfo> Event = new Dictionary<TrackEntry, EventInfo>();
		public Dictionary<TrackEntry, CompleteInfo> Complete = new Dictionary<TrackEntry, CompleteInfo>();
	};
	/// <summary>
	/// Layer offsets used by the sortingOrder setter; each layer sits at baseOrder plus its value
	/// here.
	/// </summary>
	public enum ORDER
	{
		CHARA = 1,
		GROUND = 2,
		AURA = 3,
		AWAKE = 4,
		DEAD = 5,
		UPPER = 6,
		STATUS = 7,
		CURSOR = 8,
		TARGET = 9
	};

	/// <summary>
	/// Doubles as the index into animations, so the order must match the Add calls in Awake.
	/// </summary>
	public enum ANIMTYPE
	{
		CHARACTER = 0,
		UNDEREFFECT, UPPEREFFECT
	};

	//------------------------------------------------------
	public  CharaStatus				charaParams;		//キャラの下についてる能力値１ 攻撃　防御　速度とか
	/// <summary>
	/// Receives the buff/debuff table via SetStatus; its active state is toggled together with
	/// hpBar by enableStatus.
	/// </summary>
	public	CharaStatus				charaStatus;		//キャラStateと思ったらバトル状態？ 

	//攻撃されるとNUM系のプレハブが一時的に作られていく奴、生成方式なのでだから、これはプレハブっぽい。。
	public	GameObject				damagePrefab;
	/// <summary>
	/// Used instead of damagePrefab when showDamage is called with finish set.
	/// </summary>
	public	GameObject				finishDamagePrefab;
	public	GameObject				missPrefab;
	public	GameObject				criticalPrefab;
	public	GameObject				abilityPrefab;

	//style bar
	public	BattleHPBar				hpBar;
	/// <summary>
	/// Its sprite is chosen from the rarity value by HPBarSpriteName.
	/// </summary>
	public	UISprite				charaRare;
	public	UISprite				charaAttr;
	/// <summary>
	/// The tween that moves the body; Ready, Enter, Move and Step all drive it, and its onFinished
	/// list carries the MoveEnd/StepEnd hooks.
	/// </summary>
	public	TweenPosition			charapos;				//キャラの位置
	public	SpineChara				character;				//キャラ本体　表示
	public	TweenScale				charaCont;				//そのデカさ
	public	EffectAnimation			groundEffect;			//足元のエフェクト　基本表示なし
	public	EffectAnimation			auraEffect;				//足元のエフェクト　キラキラしてる緑のエフェクト
	public	EffectAnimation			awakeEffect;			//awake
	public	EffectAnimation			upperEffect;			//残滓
	public	EffectAnimation			deadEffect;
	public	EffectAnimation			cursorEffect;			//対象になってるときに出てるカーソ
	public	EffectAnimation			targetEffect;			//対象指示エフェクト

	//------------
	public	UIPanel					upperPanel;
	public	UIPanel					popupPanel;
	
	public	UISprite				shadow;		//影

	public float skipDelay;
	/// <summary>
	/// Read by CheckStatusPanel to hide a dead monster's gauges; Clear resets it to false.
	/// </summary>
	[HideInInspector]
	public	bool					died = false;
	//死から復活するかが入ってる
	[HideInInspector]
	public	bool					is_revive = false;
	[HideInInspector]
	public	bool					effectfinish;
	/// <summary>
	/// Read by ShowText and showMessage to pick between critical, evade/miss and plain number
	/// popups.
	/// </summary>
	[HideInInspector]
	public	BattleData.ATTACKSTATE 	critical;
	[HideInInspector]
	public	int						endflg = 0;

	//一時停止するか
	[HideInInspector]
	public	bool					is_suspend = false;	
	//キャラ式
	[HideInInspector]
	public	BattleData.BattleTarget	param;
	//生きてるかフラグ
	[HideInInspector]
	public	bool					is_alive;
	//SE
	[HideInInspector]
	public	List<int>				dmg_se;				// ダメージSE
	[HideInInspector]
	public	List<int>				tra_se;				// 移行　＋召喚SE
	[HideInInspector]
	public	int						dmg_voice;			// ダメージボイス
	[HideInInspector]
	public	int						tra_voice;			// 召喚ボイス
	[HideInInspector]
	public	bool					se_enable;
	[HideInInspector]
	public	bool					voice_enable;

	//移行フラグ(倒された後に、次のモンスターが出現しているかどうか)
	[HideInInspector]
	public	bool					transforming;


	//攻撃、スキル、回復を行う元になるバトルスクリプト
	[HideInInspector]
	public	BattleAnimation			battle;


	/// <summary>
	/// Signature of the MoveEnd and StepEnd hooks, which receive the character whose tween
	/// finished.
	/// </summary>
	public delegate void ActionEndDelegate(BattleCharacter chara);

	/// <summary>
	/// Completion callback; the type and param echo what was registered, so one handler can serve
	/// several layers.
	/// </summary>
	public delegate void CmpDelegate(BattleCharacter character,
											BattleCharacter.ANIMTYPE type,
											string param);
	/// <summary>
	/// Spine event callback; when no animation entry could be started, it is called at once with a
	/// synthetic event named "noentry".
	/// </summary>
	public delegate void EvtDelegate(BattleCharacter character,
											BattleCharacter.ANIMTYPE type,
											string param,
											Spine.Event e);
	
	/// <summary>
	/// Called by OnMoveEnd after a Move tween finishes; null is allowed.
	/// </summary>
	public ActionEndDelegate MoveEnd;
	public ActionEndDelegate StepEnd;

	// 以後、普通にフィールドを宣言しています
	// バトルキャラクターのデータ
	private BattleData.BattleParty _data;
	// バトル開始時のパラメータ
	private BattleData.BattlePartyParam	_startParam;
	// 死亡フラグ
	private	bool _is_die;

	//オーラエフェクトが付いてる時のaura数
	private	int _aura_id;
	/// <summary>
	/// Last awake level shown; awakeid only displays the effect for values of 4 or more.
	/// </summary>
	private	int _awake_id;

	/// <summary>
	/// Value returned by charaParams.SetParam, reused as the aura id; is_die restores the aura from
	/// it on revival.
	/// </summary>
	private int maxparam;

	/// <summary>
	/// Filled in Awake in ANIMTYPE order; GetAnimation returns null while it is shorter than the
	/// requested index.
	/// </summary>
	public	List<AnimInfo>			animations = new List<AnimInfo>();		// アニメーション情報
	/// <summary>
	/// Each Data assignment multiplies these scales by rate_e, so the factor compounds if Data is
	/// assigned more than once.
	/// </summary>
	public	List<UnityEngine.GameObject>	scales = new List<UnityEngine.GameObject>();	// 拡縮対象
	public	List<UnityEngine.GameObject>	centers = new List<UnityEngine.GameObject>();	// CENTER_T適用対象

	[HideInInspector]
	public bool is_player = true;//本来の場所
	/// <summary>
	/// Non-zero means a colour fade is pending for Update; 0 means no fade.
	/// </summary>
	private float startTime = 0;
	/// <summary>
	/// Fade length in seconds, counted from startTime plus delay.
	/// </summary>
	private float duration;//long /Fadeで短期間に中期間に長期間を指定
	private float delay;//待ち時間

	// カラー強弱
	private Color startColor = Color.white;
	private Color targetColor = Color.white;

	/// <summary>
	/// Flash colour set at the start of a DAMAGE motion by OnStart, then faded back to white.
	/// </summary>
	public static Color damageColor = new Color32(191, 0, 0, 255);
	public static Color deadColor = new Color32(102, 102, 102, 255);

	/// <summary>
	/// Already multiplied by 20 in the sortingOrder setter.
	/// </summary>
	private int baseOrder = 0;

	public int pos_c
	{
		// Cursor offset scaled by the current distance scale and truncated: scale 0.8 with pos_c
		// 200 gives 160.
		get { return (int)(charaCont.transform.localScale.x * Data.pos_c); }
	}
	// 死亡フラグ
	public bool is_die
	{
		get { return _is_die; }
		// Dying hides both aura and awake effects; reviving restores the aura from maxparam and
		// the awake level from Data.awake.
		set {
			_is_die = value;
			// 死んだらオーラｏｆｆ
			if (value)
			{
				auraid = 0;
				awakeid = 0;
			}
			else
			{
				auraid = this.maxparam;
				awakeid = Data.awake;
			}
		}
	}

	// カーソル表示有無
	public bool is_cursor
	{
		get{ return NGUITools.GetActive(cursorEffect); }
		// Starts the cursor only when it is inactive, so setting true repeatedly does not restart
		// it; characters with size above 1 use the "loop2" animation.
		set {
			if (value)
			{
				// 表示開始
				if (!cursorEffect.gameObject.activeSelf)
				{
					// サイズで使い分け
					cursorEffect.PlayCursor((_data.size > 1) ? "loop2" : "loop", "1");
				}
			}
			else
			{
				// 表示終了
				if (cursorEffect.gameObject.activeSelf)
				{
					cursorEffect.Stop();
					cursorEffect.gameObject.SetActive( false );
				}
			}
		}
	}

	// ターゲットマーク表示有無
	public bool is_target
	{
		get{ return NGUITools.GetActive(targetEffect); }
		set {
			if (value)
			{
				// 表示開始
				if (!targetEffect.gameObject.activeSelf)
				{
					targetEffect.PlayTarget("1");
				}
			}
			else
			{
				// 表示終了
				if (targetEffect.gameObject.activeSelf)
				{
					targetEffect.Stop();
					targetEffect.gameObject.SetActive( false );
				}
			}
		}
	}

	/// <summary>
	/// A non-zero id is stored only after PlayAura returns an entry, so a failed play keeps the old
	/// id and the next set retries; 0 hides the effect and stores 0.
	/// </summary>
	public int auraid {
		get { return _aura_id; }
		set {
			if (value != 0) {
				//同じ数値だと省略
				if (_aura_id != value) {
					if (auraEffect.PlayAura ("1", value.ToString ()) != null) {
						_aura_id = value;
					}
				}
			} else {
				//0だと過去の表示が出ているときは削除
				if (auraEffect.gameObject.activeSelf) {
					auraEffect.Stop ();
					auraEffect.gameObject.SetActive (false);
				}
				_aura_id = value;
			}
		}
	}

	/// <summary>
	/// Values from 4 up play the awake effect with that value; anything lower hides it but is still
	/// stored, e.g. 3 hides the effect and reads back 3.
	/// </summary>
	public int awakeid {
		get{ return _awake_id; }
		set {
			if (value >= 4) {
				//数値が違えば更新する
				if (_awake_id != value) {
					if (awakeEffect.PlayAwake ("4", value.ToString ()) != null) {
						_awake_id = value;
					}
				}
			} else {
				//そうでなければ消す
				if (awakeEffect.gameObject.activeSelf) {
					awakeEffect.Stop ();
					awakeEffect.gameObject.SetActive (false);
				}
				_awake_id = value;
			}
		}
	}

	// 左右反転
	public bool FlipX
	{
		set { character.FlipX = value; }
	}

	//モーション移行のスピード条件
	public float defaultMix
	{
		get { return character.defaultMix; }
		set { character.defaultMix = value; }
	}

	//キャラの透明度
	public Color color
	{
		get { return character.color; }
		set { character.color = value; }
	}

	// 死亡開始
	public bool PlayDead()
	{
		//入門は死亡音は鳴らない　SE無しのままになる。
		if (battle.battleType != Battle.BATTLETYPE.TUTORIAL)
		{
			// Only monsters get a defeat sound; the data's own sound id is used when non-zero,
			// otherwise the default enemy defeat sound.
			if (this.Data.type == BattleData.CHARTYPE.MONSTER)
			{
				//SE敵死亡
				if (Data.defeatSeId != 0)
				{
					this.battle.PlaySE(Data.defeatSeId);
				}
				else
				{
					this.battle.PlaySE(BattleAnimation.SEID.ENEMY_DEFEAT);
				}
			}

		}

		// Characters larger than size 2 return false without the dead effect; the sound above has
		// already played.
		if (Data.size > 2)
			return false;

		return deadEffect.PlayDead(Data.deadmotion.ToString());
	}

	// Tints the character only; the effects go back to white.
	public void SetColor( Color charaCol )
	{
		// The fade arguments default to 0, so the colour is applied immediately and any pending
		// fade is cancelled.
		SetColor( charaCol, Color.white );
	}

	// 色変更
	public void SetColor( Color charaCol, Color effectCol, float alpha = 1f, float t = 0, float d = 0 )
	{
		// With t non-zero the character fades from its current skeleton colour to charaCol over t
		// seconds, starting after d, in Update. With t zero it snaps and startTime is zeroed to
		// cancel any running fade. The aura and awake effects and the panel alpha always change at
		// once.
		var skeleton = character.skeletonAnimation.skeleton;
		if (skeleton != null)
		{
			if ( t != 0 )
			{
				startTime = Time.time;
				duration = t;
				delay = d;
				startColor = new Color(skeleton.r, skeleton.g, skeleton.b, skeleton.a);
				targetColor = charaCol;
			}
			else
			{
				startTime = 0;
				skeleton.SetColor (charaCol);
			}
		}

		skeleton = auraEffect.skeletonAnimation.skeleton;
		if (skeleton != null)
			skeleton.SetColor( effectCol );

		skeleton = awakeEffect.skeletonAnimation.skeleton;
		if (skeleton != null)
			skeleton.SetColor( effectCol );

		upperPanel.alpha = alpha;
	}

	//バイタルゲージを表示するか　基本的には死んでたら見えないよ。
	public void CheckStatusPanel()
	{
		// Dead monsters lose their gauges; player characters keep them even when dead.
		if (died && Data.type == BattleData.CHARTYPE.MONSTER)
		{
			enableStatus = false;
		}
		else
		{
			enableStatus = true;
		}
	}

	//バイタルゲージ、アトリビュート、色ランクを表示するか
	public bool enableStatus
	{
		set
		{
			// Uses hpBar's active state as the shared state of all four objects, so they switch
			// only when it differs from the new value.
			if (hpBar.gameObject.activeSelf != value)
			{
				hpBar.gameObject.SetActive( value );
				charaParams.gameObject.SetActive( value );
				charaStatus.gameObject.SetActive( value );
				shadow.gameObject.SetActive( value );
			}
		}
	}

	/// <summary>
	/// Advances the fade set up by SetColor. Nothing changes until the delay has passed. Rate is
	/// elapsed time over duration, capped at 1, which also ends the fade; with duration 0.5 and
	/// delay 0.2, at 0.45s after start the colour is halfway. A zero or negative duration snaps to
	/// the target, and a missing skeleton cancels the fade.
	/// </summary>
	private void Update()
	{
		if ( startTime != 0 )
		{
			var skeleton = character.skeletonAnimation.skeleton;
			if( skeleton != null )
			{
				if ( duration > 0 )
				{
					var t = Time.time - startTime - delay;
					if ( t > 0 )
					{
						var rate = t/duration;
						if ( rate >= 1 )
						{
							rate = 1;
							startTime = 0;
						}

						skeleton.r = startColor.r + (targetColor.r - startColor.r)*rate; 
						skeleton.g = startColor.g + (targetColor.g - startColor.g)*rate;
						skeleton.b = startColor.b + (targetColor.b - startColor.b)*rate;
						skeleton.a = startColor.a + (targetColor.a - startColor.a)*rate;
					}
				}
				else
				{
					skeleton.SetColor( targetColor );
					startTime = 0;
				}
			}
			else
				startTime = 0;
		}
	}
	
	//------データでHPバー更新 0100000
	public void InitHPBar()
	{
		// Empties the bar at once; a later UpdateHPBar animates it to the real ratio.
		hpBar.value = 0f;
	}

	/// <summary>
	/// Target is hp/mhp. A negative duration picks a length from the size of the change, Lerp(0.2,
	/// 0.8, |difference|): going from 1.0 to 0.5 takes 0.5s. Nothing is sent when the bar already
	/// shows the value.
	/// </summary>
	public void UpdateHPBar(float duration = -1, float delay = 0f)
	{
		var new_value = (float)_data.hp / (float)_data.mhp;
		if (hpBar.value != new_value)
		{
			if (duration < 0f)
			{
				duration = Mathf.Lerp(0.2f, 0.8f, Mathf.Abs(hpBar.value - new_value));
			}
			
			hpBar.SetValue (new_value, duration, delay);
		}
	}

	// HPバースプライト名取得
	string HPBarSpriteName( int rare )
	{
		// Maps rarity to a bar background: 30/35/40/45 give sliderbg2, 50 sliderbg3, 55 sliderbg4,
		// 60/90 sliderbg5, anything else sliderbg1.
		int sprNo = 1;
		switch (rare)
		{
		case 30: case 35: case 40: case 45:
			sprNo = 2;
			break;
		case 50:
			sprNo = 3;
			break;
		case 55:
			sprNo = 4;
			break;
		case 60: case 90:
			sprNo = 5;
			break;
		default:
			sprNo = 1;
			break;
		}
		
		return "sliderbg" + sprNo.ToString ();
	}

	//エフェクトを前後に切り替えられるらしい
	public int sortingOrder
	{
		get
		{
			return this.baseOrder;
		}
		// Gives each character a band of 20 orders so the layers of neighbouring characters,
		// offset up to 9, do not interleave. The getter returns the multiplied base, so setting 3
		// reads back 60.
		set
		{
			this.baseOrder = value * 20;
			character.sortingOrder = this.baseOrder + 1;
			groundEffect.sortingOrder = this.baseOrder + 2;
			auraEffect.sortingOrder = this.baseOrder + 3;
			awakeEffect.sortingOrder = this.baseOrder + 4;
			upperEffect.sortingOrder = this.baseOrder + 6;
			cursorEffect.sortingOrder = this.baseOrder + 8;
			deadEffect.sortingOrder = this.baseOrder + 5;
			targetEffect.sortingOrder = this.baseOrder + 9;
		}
	}

	public BattleData.BattlePartyParam StartParam
	{
		get { return _startParam; }
		set{ _startParam = value; }
	}

	// 距離拡縮
	public void SetScale( float scale )
	{
		// Only x and y are scaled; z stays 1.
		charaCont.transform.localScale = new Vector3( scale, scale, 1f );
	}

	// パーティデータ
	public BattleData.BattleParty Data
	{
		get { return _data; }
		// Order matters here. The asset loads first, then awakeid is set before is_die because
		// is_die false sets awakeid and auraid again. The bar animates to the loaded HP.
		set {
			_data = value;
			character.SetAsset("char", _data.mid, "motion");

			is_player = value.is_player;
			
			// オーラ表示決定
			awakeid = _data.awake;

			// 死亡フラグ設定は、オーラ表示決定後
			is_die = _data.hp <= 0;

			// HPゲージ更新
			UpdateHPBar (-1f, 0f);
			
			// 属性スプライト取得
			charaAttr.spriteName = "attr"  + CommonAtlasSprite.ConvertAttr( Data.attr );
			// ランクスプライト取得
			charaRare.spriteName = HPBarSpriteName( Data.rare );

			// Enemies mirror the overhead panel and both status widgets on x; their attribute icon
			// is mirrored as well.
			if( is_player )
			{
				upperPanel.transform.localScale = new Vector3( 1f, 1f, 1f );

				charaStatus.transform.localScale = new Vector3( 1f, 1f, 1f );
				charaStatus.flip = false;

				charaParams.transform.localScale = new Vector3( 1f, 1f, 1f );
				charaParams.flip = false;
			}
			else
			{
				upperPanel.transform.localScale = new Vector3( -1f, 1f, 1f );

				charaStatus.transform.localScale = new Vector3( -1f, 1f, 1f );
				charaStatus.flip = false;

				charaParams.transform.localScale = new Vector3( -1f, 1f, 1f );
				charaParams.flip = false;

				charaAttr.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
			}

			// サイズによるスケール変更
			foreach( var obj in scales )
			{
				obj.transform.localScale *= _data.rate_e;
			}

			// 頭上補正設定
			foreach( var obj in centers )
			{
				// Raises every centre object to the character's head height pos_t.
				obj.transform.localPosition = new Vector3( 0, (float)_data.pos_t, 0 );
			}

			//カーソルのポヂション変更
			cursorEffect.transform.localPosition = new Vector3( 0, (float)(_data.pos_c - 150), 0 );
		}
	}

	// The prefab's animation list, in ANIMTYPE order: the character, the effect under it, the one over it.
	void Awake()
	{
		// Index 1 (UNDEREFFECT) is the ground effect and index 2 (UPPEREFFECT) the upper effect;
		// the casts in the effect methods rely on this.
		animations.Add(new AnimInfo { anim = character });
		animations.Add(new AnimInfo { anim = groundEffect });
		animations.Add(new AnimInfo { anim = upperEffect });
	}

	//毎回のバトルの初期化
	public void Clear()
	{
		// Restores HP to the battle start value bhp before the bar and death flag are recomputed
		// from it.
		Data.hp = Data.bhp;
		UpdateHPBar(-1,0);
		ResetUpperEffect();
		StopSkillEffect();
		charaParams.ResetParam();
		charaStatus.ResetStatus();
		is_target = false;
		is_cursor = false;
		is_die = (Data.hp <= 0);
		died = false;
		is_revive = false;

		// auraid is zeroed after is_die, because is_die false restores the old maxparam as the
		// aura id.
		maxparam = 0;
		auraid = 0;
		awakeid = Data.awake;

		var damages = upperPanel.GetComponentsInChildren<BattleDamage>(true);
		foreach( var damage in damages )
		{
			GameObject.Destroy( damage.gameObject );
		}

		var misses = upperPanel.GetComponentsInChildren<BattleMiss>(true);
		foreach( var miss in misses )
		{
			GameObject.Destroy( miss.gameObject );
		}
	}

	//初期位置
	public void ResetPosition()
	{
		// Clearing onFinished first keeps a pending MoveEnd or StepEnd from firing after the
		// reset.
		charapos.onFinished.Clear();
		charapos.enabled = false;
		charapos.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// World-space point pos_t units above the moving body.
	/// </summary>
	public Vector3 center
	{
		get { return charapos.transform.TransformPoint( new Vector3(0,Data.pos_t,0) ); }
	}

	//バトルのスタンバGO
	public void Ready()
	{
		// Places the body 400 units off its own side: left for players, right for enemies.
		charapos.gameObject.transform.localPosition = new Vector3( is_player ? -400 : 400, 0, 0);
	}

	//キャラの移動位置
	public Vector3 position
	{
		get { return charapos.transform.position; }
	}

	//キャラの移動REST->BATTLE
	public void Enter()
	{
		// Runs the body from the Ready position to its home spot over one second with a looping
		// run motion.
		character.SetAnimation(CHRANIM.RUN, true);
		charapos.from = new Vector3( is_player ? -400 : 400, 0, 0);
		charapos.to = new Vector3(0,0,0);
		charapos.duration = 1.0f;
		charapos.ResetToBeginning();
		charapos.PlayForward();
	}

	//キャラの移動
	public float Move(BattleCharacter ch = null)
	{
		var now_pos = charapos.transform.localPosition;
		float x,y,dur;
		// With a target, the body shifts by the negation of this object's local x and by the y
		// difference to the target, over 0.25s. Without one it returns to its home spot in 0.04s.
		if (ch != null)
		{
			x = -this.transform.localPosition.x;
			y = ch.transform.localPosition.y - this.transform.localPosition.y;
			dur = 0.25f;
		}
		else
		{
			x = 0;
			y = 0;
			dur = 0.04f;
		}

		charapos.from = new Vector3(now_pos.x, now_pos.y, now_pos.z);
		charapos.to = new Vector3(x, y, now_pos.z);
		charapos.duration = dur;
		
		// Blur stays on until OnMoveEnd turns it off.
		MonoSingleton<SceneManager>.instance.enableMotionBlur(true, 2);
		
		// Clearing first ensures only this move's OnMoveEnd is attached; the returned duration
		// lets callers wait for it.
		charapos.onFinished.Clear();
		EventDelegate.Add(charapos.onFinished, OnMoveEnd);
		charapos.ResetToBeginning();
		charapos.PlayForward();

		return dur;
	}

	/// <summary>
	/// Nudges 30 units over 0.1s. For enemies the direction is reversed so forward points at the
	/// opponent: a player at x 0 steps to 30, an enemy to -30.
	/// </summary>
	public float Step(bool forward)
	{
		const float	WIDTH = 30f;
		
		var now_pos = charapos.transform.localPosition;

		float dif;
		float dur;
		
		if (forward)
		{
			dif = WIDTH;
			dur = 0.1f;
		}
		else
		{
			dif = -WIDTH;
			dur = 0.1f;
		}
		
		charapos.from = new Vector3(now_pos.x, now_pos.y, now_pos.z);
		charapos.to = this.is_player ? new Vector3(now_pos.x + dif, now_pos.y, now_pos.z) : new Vector3(now_pos.x - dif, now_pos.y, now_pos.z);
		charapos.duration = dur;
		
		charapos.onFinished.Clear();
		EventDelegate.Add(charapos.onFinished, OnStepEnd);
		charapos.ResetToBeginning();
		charapos.PlayForward();

		return dur;
	}

	// 移動完了
	void OnMoveEnd()
	{
		// モーションブラー無効化
		MonoSingleton<SceneManager>.instance.enableMotionBlur(false, 2);

		// Detaches itself so a later tween that does not clear onFinished won't call MoveEnd
		// again.
		charapos.onFinished.Clear();
		
		if (MoveEnd != null)
		{
			MoveEnd( this );
		}
	}
	
	// 移動法要件
	void OnStepEnd()
	{

		charapos.onFinished.Clear();
		
		if (StepEnd != null)
		{
			StepEnd( this );
		}
	}

	/// <summary>
	/// For ABILITYTYPE.Null the callback runs synchronously and nothing is created, so callers can
	/// chain on it either way. Otherwise the callback is handed to the BattleAbility popup as
	/// onFinish.
	/// </summary>
	public void ShowAbilityEffect( BattleData.ABILITYTYPE type, BattleAbility.OnFinished callback = null, float delay = 0 )
	{
		if ( type == BattleData.ABILITYTYPE.Null )
		{
			if ( callback != null )
			{
				callback();
			}
			return;
		}
		
		var obj = (GameObject)Instantiate (abilityPrefab);
		obj.transform.parent = upperPanel.transform;
		obj.transform.localPosition = new Vector3 (0, 40, 0);
		obj.transform.localScale = Vector3.one;
		
		var ability = obj.GetComponent<BattleAbility>();
		ability.onFinish = callback;
		ability.type = type;
		ability.delay = delay;
		ability.flip = !is_player;
		ability.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Matches the cases ShowText handles: evade or miss, or a DAMAGE, HEAL or DOT target.
	/// </summary>
	public bool IsShowText()
	{
		switch (critical)
		{
		case BattleData.ATTACKSTATE.EVADE:
		case BattleData.ATTACKSTATE.MISS:
			{
				return true;
			}
		default:
			if ( param != null )
			{
				switch (param.type)
				{
				case BattleData.ATTACKTYPE.DAMAGE:
				case BattleData.ATTACKTYPE.HEAL:
				case BattleData.ATTACKTYPE.DOT:
					return true;
				}
			}
			
			return false;
		}
	}
	
	//バトルの開始でダメージがスキルで使用されるせいで0になると 対象に対してNUMとMISSが0.8秒後になるんよ
	public void ShowText()
	{
		float d = 0;
		bool damage = true;
		
		// CRITICAL/MISS/EVADE
		switch (critical)
		{
		// A critical shows its popup and delays the number by 0.2s so the two don't appear
		// together.
		case BattleData.ATTACKSTATE.CRITICAL:
			showMessage(0);
			d = 0.2f;
			break;
		// Evade and miss show only the text, never a number.
		case BattleData.ATTACKSTATE.EVADE:
		case BattleData.ATTACKSTATE.MISS:
			showMessage(0.0f);
			damage = false;
			break;
		}
		
		if ( damage && param != null )
		{
			// DAMAGE/HEAL
			switch (param.type)
			{
			case BattleData.ATTACKTYPE.DAMAGE:
			case BattleData.ATTACKTYPE.DOT:
				// ダメージ表示
				showDamage(param, false, d);
				break;
			case BattleData.ATTACKTYPE.HEAL:
				// HP+表示
				showDamage(param, true, d);
				break;
			}
		}
	}
	
	// テキストでメッセージ表示
	public void showMessage(string text, int size, float delay, Color top, Color bottom )
	{
		// ミスの表示
		var obj = (GameObject)Instantiate (missPrefab);
		// Same popup as the evade/miss text, but with caller-supplied text, size and colours.
		obj.transform.parent = upperPanel.transform;
		obj.transform.localPosition = new Vector3 (0, 40, 0);
		
		var message = obj.GetComponent<BattleMiss>();
		message.delay = delay;
		message.transform.localScale = is_player ? new Vector3(1.0f, 1.0f, 1.0f) : new Vector3(-1.0f, 1.0f, 1.0f);
		message.label.text = text;
		message.label.gradientTop = top;
		message.label.gradientBottom = bottom;
		message.label.fontSize = size;
		message.gameObject.SetActive (true);
	}
	
	// ダメージを文字で表現(ダメージ+ミス)
	bool showMessage(float delay = 0)
	{
		// CRITICAL/MISS/EVADEの判定
		if (critical == BattleData.ATTACKSTATE.CRITICAL )
		{
			// Critical uses its own prefab; mirroring is passed through flip rather than the label
			// scale.
			var co = (GameObject)Instantiate (criticalPrefab);
			co.transform.parent = upperPanel.transform;
			co.transform.localPosition = new Vector3 (0, 40, 0);
			co.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

			
			var criticalEffect = co.GetComponent<BattleCritical>();
			criticalEffect.delay = delay;
			criticalEffect.flip = !is_player;
			criticalEffect.gameObject.SetActive (true);
		}
		else
		{
			// テキスト
			string text;
			
			// 色
			Color top, bottom;
			int	size = 40;
			
			switch (critical)
			{
			case BattleData.ATTACKSTATE.EVADE:
				text = Localization.Get("BTL_EVADE");
				top = new Color( 1.0f, 0.5f, 0.0f );
				bottom = Color.yellow;
				break;
			case BattleData.ATTACKSTATE.MISS:
				text = Localization.Get("BTL_MISS");
				top = new Color( 0.89019608f, 0.63137257f, 1.0f );
				bottom = new Color(0.65098041f, 0.4862745f, 1.0f);
				break;
			default:
				// Any other attack state creates nothing and returns false.
				return false;
			}

			// critical/miss
			var obj = (GameObject)Instantiate (missPrefab);
			obj.transform.parent = upperPanel.transform;
			obj.transform.localPosition = new Vector3 (0, 40, 0);
			
			var message = obj.GetComponent<BattleMiss>();
			message.delay = delay;
			message.transform.localScale = is_player ? new Vector3(1.0f, 1.0f, 1.0f) : new Vector3(-1.0f, 1.0f, 1.0f);
			message.label.text = text;
			message.label.gradientTop = top;
			message.label.gradientBottom = bottom;
			message.label.fontSize = size;
			message.gameObject.SetActive (true);
		}
		
		return true;
	}
	
	// ダメージ表現
	public void showDamage( BattleData.BattleTarget target, bool plus, float delay, bool finish = false )
	{
		// HEALでなければダメージ0は表示しない
		if ( !plus && target.value == 0 && target.critical != BattleData.ATTACKSTATE.NODMG )
			return;
		
		// Zero damage is skipped unless the state is NODMG, while heals are shown even at zero.
		var obj = (GameObject) Instantiate ( finish ? finishDamagePrefab : damagePrefab);
		obj.transform.parent = upperPanel.transform;
		obj.transform.localPosition = new Vector3 (0, 100, 0);
		
		var damage = obj.GetComponent<BattleDamage>();
		damage.delay = delay;
		damage.transform.localScale = is_player ? new Vector3(1.0f, 1.0f, 1.0f) : new Vector3(-1.0f, 1.0f, 1.0f);
		
		// Colour codes: 1 is white at 75, 2 orange-to-yellow at 75, 3 green-to-yellow at 60, 4
		// green-to-yellow at 75; any other value is white at 60.
		switch ( target.color )
		{
		default:
			damage.label.gradientTop = Color.white;
			damage.label.gradientBottom = Color.white;
			damage.label.fontSize = 60;
			break;

		case 1:
			damage.label.gradientTop = Color.white;
			damage.label.gradientBottom = Color.white;
			damage.label.fontSize = 75;
			break;

		case 2:
			damage.label.gradientTop = new Color(1.0f, 0.5f, 0.0f); // 橙色
			damage.label.gradientBottom = Color.yellow;
			damage.label.fontSize = 75;
			break;

		case 3:
			damage.label.gradientTop = Color.green;
			damage.label.gradientBottom = Color.yellow;
			damage.label.fontSize = 60;
			break;

		case 4:
			damage.label.gradientTop = Color.green;
			damage.label.gradientBottom = Color.yellow;
			damage.label.fontSize = 75;
			break;
		}

		if ( plus )
		{
			// Absolute value, so a heal carried as a negative value still shows as "+50".
			damage.label.text = string.Format( "+{0}", System.Math.Abs( target.value ) );
		}
		else
		{
			damage.label.text = string.Format("{0}", System.Math.Abs(target.value));
		}

		damage.gameObject.SetActive (true);
	}

	/// <summary>
	/// Overwrites HP with an authoritative value. Above max it is capped at mhp. A dead character
	/// with positive HP is only flagged is_revive, and zero or less is pinned at 0 and marks death.
	/// The bar gets duration 0 rather than the automatic length.
	/// </summary>
	public void AdjustStatus( BattleData.BattlePartyParam party )
	{
		if (party == null)
			return;

		Data.hp = party.hp;
		if (Data.hp > Data.mhp)
		{
			Data.hp = Data.mhp;
		}
		else if (Data.hp > 0)
		{
			// 表示上は生き返ってるのでリザレクションの生きたのは、単にエフェクトを出すだけで戻さないといけない
			if ( is_die )
				is_revive = true;
		}
		else
		{
			Data.hp = 0;
			is_die = true;
		}

		// HP調整
		UpdateHPBar (0, 0);
		
		
		// ステ調整
		charaStatus.SetStatus (party.almt);
		
		// パラメータ
		this.maxparam = charaParams.SetParam (party.prms);
		
		// auraid
		this.auraid = is_die ? 0 : this.maxparam;
	}

	// スキル発動時は、まずこれを呼ぶ
	public void StartSkillEffect(BattleData.BattleEffect effect)
	{
		var anim = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;
		// Plays "NN_in" once on the ground effect, with NN the colour as two digits (colour 3
		// gives "03_in"). Only if that starts is "03_loop" queued to loop after it.
		if (anim.SetAria(!is_player, effect.id.ToString(), effect.color, string.Format("{0:00}_in", effect.color), false) != null)
		{
			anim.AddAria(!is_player, effect.id.ToString(), effect.color, string.Format("{0:00}_loop", effect.color), true);
		}
	}

	// スキル終了時は、まずこれを呼ぶ
	public void EndSkillEffect(BattleData.BattleEffect effect)
	{
		// Plays "NN_out" for the same colour to close the loop started by StartSkillEffect.
		var anim = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;
		anim.SetAria(!is_player, effect.id.ToString(), effect.color, string.Format("{0:00}_out", effect.color), false);
	}

	public void SetStatus( Dictionary<int, int> almt )
	{
		charaStatus.SetStatus( almt );
	}

	/// <summary>
	/// Applies status, parameters and aura like the damage variants but leaves HP alone, then plays
	/// the transition motion; returns the target type.
	/// </summary>
	public BattleData.ATTACKTYPE SetTransEffect( BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null )
	{
		this.param = target;
		// バフ・デバフ調整
		charaStatus.SetStatus( target.almt );
		
		// パラメータ
		this.maxparam = charaParams.SetParam( target.prms );
		this.auraid = this.maxparam;

		PlayTransEffect(target, evt, cmp);
		
		return target.type;
	}

	/// <summary>
	/// Applies status and parameters, then HP for DAMAGE/DOT or HEAL, then plays the upper effect.
	/// Its body matches SetAttackDamageEffect.
	/// </summary>
	public BattleData.ATTACKTYPE SetSkillDamageEffect( BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null )
	{
		this.param = target;
		// バフ・デバフ調整
		charaStatus.SetStatus( target.almt );
		
		// パラメータ
		this.maxparam = charaParams.SetParam( target.prms );
		this.auraid = this.maxparam;

		switch (target.type)
		{
		case BattleData.ATTACKTYPE.DAMAGE:
		case BattleData.ATTACKTYPE.DOT:
			// Example: hp 30 taking 45 becomes -15, pinned at 0, and is_die true hides the aura
			// just set from maxparam.
			Data.hp -= target.value;
			if (Data.hp > 0)
			{
				// 表示上は生き返ってるのでリザレクションの生きたのは、単にエフェクトを出すだけで戻さないといけない
				if ( is_die )
					is_revive = true;
			}
			else
			{
				// HPが0以下にはしない
				Data.hp = 0;
				is_die = true;
			}
			break;

		case BattleData.ATTACKTYPE.HEAL:
			// HEAL subtracts target.value as damage does, so HP rises only for a negative value:
			// hp 100, value -50, mhp 120 gives 150, capped at 120.
			Data.hp -= target.value;
			
			// HPは最大値を超えない
			if (Data.hp > Data.mhp)
			{
				Data.hp = Data.mhp;
			}
			
			// HPが0よりも上なら生き返った処理もする
			if ((Data.hp > 0) && is_die)
			{
				is_revive = true;
			}
			break;
		}
		
		PlayUpperEffect(target, evt, cmp);
		
		return target.type;
	}

	// 攻撃エフェクト発生
	public BattleData.ATTACKTYPE SetAttackDamageEffect(BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null)
	{
		// Same HP and death handling as SetSkillDamageEffect; the param stored here is what
		// ShowText later reads.
		this.param = target;
		// バフ・デバフ調整
		charaStatus.SetStatus( target.almt );
		
		// パラメータ
		this.maxparam = charaParams.SetParam( target.prms );
		this.auraid = this.maxparam;

		switch (target.type)
		{
		case BattleData.ATTACKTYPE.DAMAGE:
		case BattleData.ATTACKTYPE.DOT:
			// ダメージ調整
			Data.hp -= target.value;
			if (Data.hp > 0)
			{
				// 表示上は生き返ってるのでリザレクションの生きたのは、単にエフェクトを出すだけで戻さないといけない
				if ( is_die )
					is_revive = true;
			}
			else
			{
				// HPが0以下にはしない
				Data.hp = 0;
				is_die = true;
			}
			break;

		case BattleData.ATTACKTYPE.HEAL:
			// ダメージ調整
			Data.hp -= target.value;
			
			// HPは最大値を超えない
			if (Data.hp > Data.mhp)
			{
				Data.hp = Data.mhp;
			}
			
			// HPが0よりも上なら生き返った処理もする
			if ((Data.hp > 0) && is_die)
			{
				is_revive = true;
			}
			break;
		}

		PlayUpperEffect(target, evt, cmp);
		
		return target.type;
	}
	
	// 発生エフェクトクリア
	public void ResetUnderEffect()
	{
		// Resets the ground effect player, the one StartSkillEffect uses.
		var anim = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;
		anim.Reset ();
	}
	
	// 発生エフェクトクリア
	public void ResetUpperEffect()
	{
		var anim = (EffectAnimation)GetAnimation(ANIMTYPE.UPPEREFFECT).anim;
		anim.Reset ();
	}
	
	// エフェクト停止　下
	public void StopUnderEffect()
	{
		EffectAnimation anim = (EffectAnimation)GetAnimation(ANIMTYPE.UNDEREFFECT).anim;
		anim.Stop ();
	}
	
	// エフェクト停止
	public void StopUpperEffect()
	{
		EffectAnimation anim = (EffectAnimation)GetAnimation(ANIMTYPE.UPPEREFFECT).anim;
		anim.Stop ();
	}
	
	// エフェクト停止
	public void StopSkillEffect()
	{
		// Stops both skill layers; Clear calls this between battles.
		StopUnderEffect();
		StopUpperEffect();
	}
	

	/// <summary>
	/// Clears the character layer's callbacks before playing the transition motion once; always
	/// returns true.
	/// </summary>
	public bool PlayTransEffect( BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null )
	{
		var info = GetAnimation(ANIMTYPE.CHARACTER);
		info.Event.Clear ();
		info.Complete.Clear ();
		var anim = (SpineChara)info.anim;

		SetMotion( CHRANIM.TRANS_IN, false, evt, cmp);

		return true;
	}

	// 効果エフェクト
	public void PlayUpperEffect( BattleData.BattleTarget target, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null )
	{
		var info = GetAnimation( ANIMTYPE.UPPEREFFECT );
		info.Event.Clear ();
		info.Complete.Clear();
		var anim = (EffectAnimation)info.anim;

		TrackEntry entry = null;
		// Only these attack types play an effect; any other type leaves entry null and falls to
		// the immediate callbacks below.
		switch (target.type)
		{
		case BattleData.ATTACKTYPE.DAMAGE:
		case BattleData.ATTACKTYPE.HEAL:
		case BattleData.ATTACKTYPE.BUFF:
		case BattleData.ATTACKTYPE.DEBUFF:
		case BattleData.ATTACKTYPE.CTRL:
		case BattleData.ATTACKTYPE.DOT:
			entry = anim.SetEffect( is_player, target.effect.spine, target.effect.color, target.effect.anim, false);
			break;
			
		default:
			break;
		}

		if ( entry != null )
		{
			RegistEvent( ANIMTYPE.UPPEREFFECT, entry, evt, cmp, param );
		}
		else
		{
			// With no effect entry, both callbacks run at once with a "noentry" event so a caller
			// waiting on them does not stall.
			if ( evt != null )
			{
				evt( this, ANIMTYPE.UPPEREFFECT, param, new Spine.Event( new Spine.EventData( "noentry" ) ) );
			}
			if ( cmp != null )
			{
				cmp( this, ANIMTYPE.UPPEREFFECT, param );
			}
		}
	}

	// モーション設定
	public TrackEntry SetMotion( CHRANIM anim, bool loop, EvtDelegate evt = null, CmpDelegate cmp = null )
	{
		// Replaces the current motion and drops any callbacks registered for earlier character
		// entries.
		return SetAnim( ANIMTYPE.CHARACTER, anim, loop, evt, cmp );
	}
	// モーション設定
	public TrackEntry AddMotion(CHRANIM anim, bool loop, float delay = 0, EvtDelegate evt = null, CmpDelegate cmp = null)
	{
		// Queues after the current motion with the given delay and keeps existing registrations.
		return AddAnim(ANIMTYPE.CHARACTER, anim, loop, delay, evt, cmp );
	}

	// 待機中ON/OFF
	public bool trans
	{
		get{ return character.trans; }
		set{ character.trans = value; }
	}

	// モーション取得
	public CHRANIM GetMotion()
	{
		// Matches the name of the track 0 animation against each CHRANIM's text; NONE when nothing
		// is playing or no name matches.
		TrackEntry entry = this.GetCurrent( 0 );

		if ( entry != null && entry.animation != null )
		{
			var names = System.Enum.GetValues( typeof( CHRANIM ) );
			foreach( CHRANIM name in names )
			{
				if ( EnumExtention.ToText( name ) == entry.animation.name )
				{
					return name;
				}
			}
		}

		return CHRANIM.NONE;
	}

	// トラック取得
	public TrackEntry GetCurrent( int trackIndex = 0 )
	{
		return character.state.GetCurrent( trackIndex );
	}

	//一時停止状態の本体
	public TrackEntry SuspendMotion( int trackIndex = 0 )
	{
		// モーション停止
		character.skeletonAnimation.valid = false;
		// Freezes the skeleton; only SetAnim clears this, so the next SetMotion resumes it while
		// AddMotion does not.
		is_suspend = true;

		return character.state.GetCurrent( trackIndex );
	}
	
	//イベント破棄
	public void ClearEvent()
	{
		// Drops every registered callback. Spine handlers stay attached, but their lookups then
		// find nothing and call nothing.
		foreach( var info in this.animations )
		{
			info.Event.Clear ();
			info.Complete.Clear();
		}
	}

	//spineのイベント
	private void OnSpineEvent( AnimationState state, int trackIndex, Spine.Event e )
	{
		// Finds the layer whose AnimationState raised the event and dispatches for the entry
		// currently on that track, stopping at the first match.
		for( var i = 0;i < animations.Count;i ++ )
		{
			var info = animations[i];

			if( info.anim.state == state )
			{
				var entry = state.GetCurrent(trackIndex);
				EventInfo ev = null;

				if ( info.Event.TryGetValue(entry, out ev ) )
				{
					if ( ev.callback != null )
					{
						ev.callback( this, ev.type, ev.param, e );
					}
				}

				break;
			}
		}
	}
	
	
	/// <summary>
	/// Same lookup as OnSpineEvent; loopCount is ignored, so a looping entry calls back each time
	/// Spine raises Complete.
	/// </summary>
	private void OnSpineComplete( AnimationState state, int trackIndex, int loopCount )
	{
		for( var i = 0;i < animations.Count;i ++ )
		{
			var info = animations[i];

			if( info.anim.state == state )
			{
				var entry = state.GetCurrent(trackIndex);

				CompleteInfo comp = null;
				if (info.Complete.TryGetValue(entry, out comp))
				{
					if ( comp.callback != null )
					{
						comp.callback( this, comp.type, comp.param );
					}
				}

				break;
			}
		}
	}

	// アニメーション存在チェック
	public bool ContainAnim( string name )
	{
		// Linear scan of the loaded skeleton's animation names.
		foreach( var anim in character.skeletonAnimation.skeleton.data.animations )
		{
			if ( anim.name == name )
			{
				return true;
			}
		}
		
		return false;
	}

	//アニメーションの開始で、チェインを切って開始される
	private TrackEntry SetAnim(ANIMTYPE type, CHRANIM anim, bool loop, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
	{
		// Starting a motion always lifts a suspension set by SuspendMotion.
		character.skeletonAnimation.valid = true;
		is_suspend = false;

		var info = GetAnimation(type);
		if (info == null)
			return null;

		// Clearing first leaves only the new entry's callbacks on this layer.
		info.Event.Clear ();
		info.Complete.Clear();

		var entry = info.anim.SetAnimation(anim, loop);

		// Passing the state makes RegistEvent run OnStart right away, so the colour for the new
		// motion applies without waiting for Spine's Start.
		return RegistEvent (type, entry, evt, cmp, param,info.anim.state);
	}

	private TrackEntry AddAnim(ANIMTYPE type, CHRANIM anim, bool loop, float delay = 0, EvtDelegate evt = null, CmpDelegate cmp = null, string param = null)
	{
		var info = GetAnimation(type);
		if (info == null)
			return null;

		// No state is passed below, so OnStart runs from the entry's Start event when the queued
		// motion begins.
		var entry = info.anim.AddAnimation( anim, loop, delay);

		return RegistEvent(type, entry, evt, cmp, param);
	}

	//spine内のオブジェクトが開始されると呼ばれる
	public void OnStart( AnimationState state, int trackIndex )
	{
		// Tints the body by motion. DEAD, unless noblack is set, snaps to white, waits 40% of
		// endTime and then fades to deadColor over 60%: with endTime 1.0, that is a 0.4s wait then
		// a 0.6s fade. Any other motion snaps to white.
		var entry = state.GetCurrent(trackIndex);
		var motionName = entry.animation.Name;

		if (CharaAnimExtention.IsEqual(CHRANIM.DEAD, motionName) && !Data.noblack )
		{
			SetColor( Color.white, Color.white, 1f, 0, 0);
			SetColor( deadColor, Color.white, 1f, entry.endTime * 0.6f, entry.endTime * 0.4f );
		}
		else if (CharaAnimExtention.IsEqual(CHRANIM.DAMAGE, motionName) )
		{
			// DAMAGE flashes red and fades back to white over 14/15 of endTime; an endTime of 0.75
			// gives 0.7s.
			SetColor( damageColor, Color.white, 1f, 0, 0 );
			SetColor( Color.white, Color.white, 1f, entry.endTime * 14f/15, 0 );
		}
		else
		{
			// 初期化
			SetColor( Color.white, Color.white, 1f, 0, 0);
		}
	}

	/// <summary>
	/// Records the callbacks for this entry and subscribes the shared Spine handlers, which then
	/// look them up by entry. With a state, OnStart runs now; otherwise it waits for the entry to
	/// start.
	/// </summary>
	private TrackEntry RegistEvent(ANIMTYPE type, TrackEntry entry, EvtDelegate evt, CmpDelegate cmp, string param, AnimationState state = null )
	{
		if (entry != null)
		{
			var info = GetAnimation(type);
			
			if ( evt != null )
			{
				info.Event[entry] = new EventInfo(evt, type, param);
				entry.Event += OnSpineEvent;
			}

			if ( cmp != null )
			{
				info.Complete[entry] = new CompleteInfo(cmp, type, param);
				entry.Complete += OnSpineComplete;
			}

			if ( state != null )
			{
				OnStart( state, 0 );
			}
			else
			{
				entry.Start += OnStart;
			}
		}
		else
		{
			// With no entry, the callbacks run synchronously with a "noentry" event, so every
			// caller still gets its event and completion.
			if ( evt != null )
			{
				evt( this, ANIMTYPE.CHARACTER, param, new Spine.Event( new Spine.EventData( "noentry" ) ) );
			}
			if ( cmp != null )
			{
				cmp( this, ANIMTYPE.CHARACTER, param );
			}
		}

		return entry;
	}

	//アニメーション取得
	private AnimInfo GetAnimation(ANIMTYPE type)
	{
		// Casts the enum to an index; returns null until Awake has added that many entries.
		if ((int)type < this.animations.Count)
		{
			return this.animations[(int)type];
		}

		return null;
	}

	//イベント情報
	public class EventInfo
	{
		/// <summary>
		/// Called from OnSpineEvent with the stored type and param plus the Spine event.
		/// </summary>
		public EvtDelegate callback;
		public ANIMTYPE type;
		public string param;
		
		public EventInfo( EvtDelegate _callback, ANIMTYPE _type, string _param )
		{
			callback = _callback;
			type = _type;
			param = _param;
		}
	};

	//完成したイベント情報
	public class CompleteInfo
	{
		/// <summary>
		/// Called from OnSpineComplete with the stored type and param.
		/// </summary>
		public CmpDelegate callback;
		public ANIMTYPE type;
		public string param;
		
		public CompleteInfo( CmpDelegate _callback, ANIMTYPE _type, string _param )
		{
			callback = _callback;
			type = _type;
			param = _param;
		}
	};
}
