/*
 * Runs a summon reveal as a chain of coroutine stages. Start picks the charge, revival and
 * monolith prefabs from the configured types and builds one frame prefab per pull. EmitGachaEffect
 * then plays the movie slots in order. Stages wait on flags that ReceiveEvent sets when effect
 * prefabs send events through GachaEffectEvent's static event. Seeds are laid on a ring; each one
 * then flies to the destination, shows its character frame and is replaced by an icon. Sounds go
 * out through onPlaySE and onPlayBGM, and onFinished is called last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaEffect : MonoBehaviour {

	public enum GachaType {
		Character = 0,
		Accessary,
	}

	public enum GachaRarity {
		N = 0,
		HN,
		R,
		UR,
		GOD,
	}

	/// <summary>
	/// Any of the five FinishedMovie values releases the current movie wait. AppearedSeed releases
	/// the next seed and OpenedCard the next card. PlayBGM and PlaySE carry a sound ID.
	/// </summary>
	public enum EventType : int {
		FinishedMovie01 = 0,
		FinishedMovie02,
		FinishedMovie03,
		FinishedMovie04,
		FinishedMovie05,
		AppearedSeed,
		OpenedCard,
		PlayBGM,
		PlaySE,
	}

	//演出
	//青～赤
	[System.Serializable]
	public enum PlayType : int {
		Blue = 0,
		Red,
		Rainbow,
	}

	//溜め
	public enum ChargeType : int {
		Low = 0,
		Blue,
		Yellow,
		Red,
		Rainbow,
	}

	//復活の儀
	public enum RevivalType : int {
		Auge = 0,
		Miku,
	}

	//シードのタイプ
	public enum SeedType : int {
		Default = 0,
		Silver,
		Gold,
		Rainbow,
	}

	//枠のタイプ
	public enum FrameType : int {
		Default = 0,
		Rainbow,
	}

	/// <summary>
	/// Start reads both lists by index 0 to _count - 1, so each needs at least _count entries.
	/// </summary>
	public List<GachaType> _gachaTypeList;
	public List<GachaRarity> _gachaRarityList;

	public bool _isMonolithVoice  = false;
	public bool _isMonolithCutIn  = false;
	public bool _isSeedVoice      = false;
	public bool _isAuge           = false;
	public int  _augeSeedNum      = 0;

	public PlayType _playType             = PlayType.Blue;
	public ChargeType _chargeType         = ChargeType.Low;
	public RevivalType _revivalType       = RevivalType.Auge;

	/// <summary>
	/// EmitSeed reads this list per seed and EmitOpenCard per opened card, so each list needs an
	/// entry for every card.
	/// </summary>
	public List<SeedType> _seedTypeList;
	public List<FrameType> _frameTypeList;

	//配置するプレハブ
	public List<GameObject> _seedList;
	/// <summary>
	/// Both lists are indexed by GachaRarity value, so each needs five entries: N at 0 through GOD
	/// at 4.
	/// </summary>
	public List<GameObject> _charaPrefabList;
	public List<GameObject> _accessaryPrefabList;
	public GameObject _charaIconPrefab;
	public GameObject _frameDefaultPrefab;
	public GameObject _frameRainbowPrefab;
	public GameObject _augeSeedPrefab;
	public GameObject _cutinPrefab;

	//目的地
	public GameObject _destinationObject;

	//カードの親
	public Transform _frontPanel;
	/// <summary>
	/// Movies and monoliths go under the back panel, seeds and icons under the base panel, and the
	/// cut-in and character frames under the front panel.
	/// </summary>
	public Transform _basePanel;
	public Transform _backPanel;


	//ムービープレハブ ※なにも入れないときはエフェクトが発生しない
	public GameObject _movie0Prefab;
	/// <summary>
	/// These are used only when _count is 1 and the field is not null, and they replace movie slots
	/// 3 and 5.
	/// </summary>
	public GameObject _movie03ForOnlyOneGachaPrefab = null;
	public GameObject _movie05ForOnlyOneGachaPrefab = null;
	/// <summary>
	/// Slot 1 is the monolith stage, 2 the charge, 3 the seeds, 4 the revival and 5 the card
	/// appearance, and a null slot skips its stage. Start writes slots 2 and 4 and the coroutine
	/// reads up to slot 5, so the list needs at least six entries.
	/// </summary>
	public List<GameObject> _moviePrefabList;
	public List<GameObject> _chargePrefabList;
	public List<GameObject> _revivalPrefabList;
	public List<GameObject> _movieMonolithPrefabList;
	private GameObject _movieMonolithPrefab;
	public GameObject _augeMonolithPrefab;

	/// <summary>
	/// The number of pulls, which sets how many frame prefabs Start builds and how many seeds
	/// EmitSeeds creates.
	/// </summary>
	public int _count = 10;

	/// <summary>
	/// Optional per-card data matched by index; a card with no entry keeps what its prefab shows.
	/// </summary>
	[HideInInspector] public List<Texture2D> characterIllust = new List<Texture2D> ();
	[HideInInspector] public List<GameObject> characterIcon = new List<GameObject> ();

	private List<GameObject> _cardList;

	/// <summary>
	/// ReceiveEvent sets these flags. Each stage clears its flag before waiting, so only an event
	/// that arrives after the stage starts releases it.
	/// </summary>
	private bool _movieNext;
	private bool _seedNext;
	private bool _cardNext;

	// 各キャラのフレーム
	private List<GameObject> _cardFramePrefabList;

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;

	public delegate void OnPlayBGMCallback(int soundID);

	public OnPlayBGMCallback onPlayBGM;

	public delegate void OnPlaySECallback(int soundID);

	public OnPlaySECallback onPlaySE;

	public AudioSource _bgmTest;

	public int _seedToCenterSEID = 607;
	public int _cardToBasePositionSEID = 518;
	public int _appearSummonTextSEID = 610;

	public int _miku1SEID = 30013;
	public int _miku2SEID = 30014;
	public int _miku3SEID = 30015;

	/// <summary>
	/// The event is static and outlives this object, so the handler must be removed here or it
	/// keeps firing on a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		GachaEffectEvent.__sendEventDelegate -= ReceiveEvent;
	}

	// Use this for initialization
	void Start () {
		//サウンドイベントのハンドラを登録
		GachaEffectEvent.__sendEventDelegate += ReceiveEvent;

		_cardList = new List<GameObject> ();
		_cardFramePrefabList = new List<GameObject> ();

		switch ( _playType ) {
		case PlayType.Blue:
			_movieMonolithPrefab = _movieMonolithPrefabList [0];
			break;
		case PlayType.Red:
			_movieMonolithPrefab = _movieMonolithPrefabList [1];
			break;
		case PlayType.Rainbow:
			_movieMonolithPrefab = _movieMonolithPrefabList [2];
			break;
		default:
			_movieMonolithPrefab = _movieMonolithPrefabList [0];
			break;
		}
		// This writes into _moviePrefabList itself. For example, Yellow puts _chargePrefabList[2]
		// into slot 2, and an unlisted value falls back to index 0.
		switch ( _chargeType ) {
		case ChargeType.Low:
			_moviePrefabList [2] = _chargePrefabList [0];
			break;
		case ChargeType.Blue:
			_moviePrefabList [2] = _chargePrefabList [1];
			break;
		case ChargeType.Yellow:
			_moviePrefabList [2] = _chargePrefabList [2];
			break;
		case ChargeType.Red:
			_moviePrefabList [2] = _chargePrefabList [3];
			break;
		case ChargeType.Rainbow:
			_moviePrefabList [2] = _chargePrefabList [4];
			break;
		default:
			_moviePrefabList [2] = _chargePrefabList [0];
			break;
		}
		switch( _revivalType ) {
		case RevivalType.Auge:
			_moviePrefabList [4] = _revivalPrefabList [0];
			break;
		case RevivalType.Miku:
			_moviePrefabList [4] = _revivalPrefabList [1];
			break;
		default:
			_moviePrefabList [4] = _revivalPrefabList [0];
			break;
		}

		// Builds the frame list in pull order. For example, an R character pull adds
		// _charaPrefabList[2] and a GOD accessory pull adds _accessaryPrefabList[4].
		for ( int i = 0; i < _count; i ++ ) {
			switch ( _gachaTypeList[i] ) {
			case GachaType.Character:
				switch ( _gachaRarityList[i] ) {
				case GachaRarity.N:   _cardFramePrefabList.Add (_charaPrefabList[0]);   break;
				case GachaRarity.HN:  _cardFramePrefabList.Add (_charaPrefabList[1]);   break;
				case GachaRarity.R:   _cardFramePrefabList.Add (_charaPrefabList[2]);   break;
				case GachaRarity.UR:  _cardFramePrefabList.Add (_charaPrefabList[3]);   break;
				case GachaRarity.GOD: _cardFramePrefabList.Add (_charaPrefabList[4]);   break;
				default:              _cardFramePrefabList.Add (_charaPrefabList[0]);   break;
				}
				break;
			case GachaType.Accessary:
				switch ( _gachaRarityList[i] ) {
				case GachaRarity.N:   _cardFramePrefabList.Add ( _accessaryPrefabList[0] );	break;
				case GachaRarity.HN:  _cardFramePrefabList.Add ( _accessaryPrefabList[1] );	break;
				case GachaRarity.R:   _cardFramePrefabList.Add ( _accessaryPrefabList[2] );	break;
				case GachaRarity.UR:  _cardFramePrefabList.Add ( _accessaryPrefabList[3] );	break;
				case GachaRarity.GOD: _cardFramePrefabList.Add ( _accessaryPrefabList[4] );	break;
				default:   _cardFramePrefabList.Add (_accessaryPrefabList[0]);   break;
				}
				break;
			}
		}

		if (_count == 1) {
			if (_movie03ForOnlyOneGachaPrefab != null) {
				_moviePrefabList [3] = _movie03ForOnlyOneGachaPrefab;
			}
			if (_movie05ForOnlyOneGachaPrefab != null) {
				_moviePrefabList [5] = _movie05ForOnlyOneGachaPrefab;
			}
		}
		StartCoroutine (EmitGachaEffect ());
	}
	//エフェクト演出メインコルーチン
	private IEnumerator EmitGachaEffect() {

		//モノリス演出がnullかどうか
		if ( _moviePrefabList[1] != null)
		{
			// The monolith stage creates the slot 1 movie and the PlayType monolith with time 0,
			// so neither is removed on a timer, and puts both at z 1.
			GameObject movieObj = EmitEffectPrefab(_moviePrefabList[1], 0.0f, 0.0f);
			movieObj.transform.parent = _backPanel;
			movieObj.transform.localScale = Vector3.one;
			movieObj.transform.localPosition = new Vector3 (0,0,1);
			GameObject monolithObj = EmitEffectPrefab(_movieMonolithPrefab, 0.0f, 0.0f);
			monolithObj.transform.parent = _backPanel;
			monolithObj.transform.localScale = Vector3.one;
			monolithObj.transform.localPosition = new Vector3 (0,0,1);
			_movieNext = false;
			while(!_movieNext)
			{
				yield return null;
			}
			if ( _isMonolithVoice ) {
				ReceiveEvent( GachaEffect.EventType.PlaySE, _miku1SEID );
				yield return new WaitForSeconds (0.43f);
			}
			// The cut-in removes itself after 2 s, while this stage moves on after 1.5 s.
			if ( _isMonolithCutIn ) {
				GameObject monolithCutinObj = EmitEffectPrefab(_cutinPrefab, 2f, 0.0f);
				monolithCutinObj.transform.parent = _frontPanel;
				monolithCutinObj.transform.localScale = Vector3.one;
				monolithCutinObj.transform.localPosition = new Vector3 (0,0,1);
				yield return new WaitForSeconds ( 1.5f );
			}
			Destroy(movieObj, 0.1f);
			_movieNext = false;
		}

		//溜め演出
		if ( _moviePrefabList[2] != null)
		{
			// The charge stage sits at z 2. After its FinishedMovie event it holds 1 s more, then
			// removes the movie.
			GameObject movieObj = EmitEffectPrefab(_moviePrefabList[2], 0.0f, 0.0f);
			movieObj.transform.parent = _backPanel;
			movieObj.transform.localScale = Vector3.one;
			movieObj.transform.localPosition = new Vector3 (0,0,2);

			_movieNext = false;
			while (!_movieNext) {
				yield return null;
			}
			yield return new WaitForSeconds(1.0f);

			Destroy( movieObj, 0.05f );
			_movieNext = false;
		}

		//シード登場
		if ( _moviePrefabList[3] != null) 
		{
			//ゆらゆらエフェクト
			GameObject movieObj = EmitEffectPrefab(_moviePrefabList[3], 0.0f, 0.0f);
			// In the seed stage the movie's EffectController receives the front panel, so the slot
			// 3 prefab must carry that component.
			movieObj.transform.parent = _backPanel;
			movieObj.transform.localScale = Vector3.one;
			EffectController controller = movieObj.GetComponent<EffectController>();
			controller._frontPanel    = _frontPanel;
			if ( _isSeedVoice ) {
				ReceiveEvent( GachaEffect.EventType.PlaySE, _miku2SEID );
			}
			yield return null;
			movieObj.transform.localPosition = new Vector3(0,0,3);
			yield return StartCoroutine (EmitSeeds(_count));

			//オージェの場合
			if ( _isAuge && _moviePrefabList[4] != null ) {
				yield return new WaitForSeconds ( 1.0f );
				GameObject revivalObj = EmitEffectPrefab(_moviePrefabList[4], 0.0f, 0.0f );
				revivalObj.transform.parent = _backPanel;
				revivalObj.transform.localScale = Vector3.one;
				EffectController revivalController = revivalObj.GetComponent<EffectController>();
				revivalController._frontPanel = _frontPanel;

				GameObject monolithObj = EmitEffectPrefab(_augeMonolithPrefab, 0.0f, 0.0f);
				monolithObj.transform.parent = _backPanel;
				monolithObj.transform.localScale = Vector3.one;
				monolithObj.transform.localPosition = new Vector3 (0,0,1);
				// A Miku revival adds 2 s, with its voice 0.5 s in.
				if ( _revivalType == RevivalType.Miku ) {
					yield return new WaitForSeconds ( 0.5f );
					ReceiveEvent( GachaEffect.EventType.PlaySE, _miku3SEID );
					yield return new WaitForSeconds ( 1.5f );
				}

				_movieNext = false;
				while(!_movieNext)
				{
					yield return null;
				}
				_movieNext = false;

				//復活の儀！
				GameObject augeSeed = EmitEffectPrefab( _augeSeedPrefab, 0.0f,0.0f );
				augeSeed.transform.parent = _basePanel.transform;
				augeSeed.transform.localScale = Vector3.one;
				// Falls back to the first seed when the index is past the list; for example, 10
				// seeds and _augeSeedNum 12 give slot 0.
				int targetSeedNum = _augeSeedNum;
				if ( _cardList.Count <= _augeSeedNum ) {
					targetSeedNum = 0;
				}
				augeSeed.transform.localPosition = _cardList[targetSeedNum].transform.localPosition;
				// The revival seed takes over the old seed's position and list slot, so
				// EmitOpenCards opens it in that place.
				Destroy ( _cardList[targetSeedNum] );
				_cardList[targetSeedNum] = augeSeed;
				yield return new WaitForSeconds(0.42f);
			} else {
				yield return null;
			}

			//カードオープン
			yield return StartCoroutine (EmitOpenCards());

		}

		//カード登場
		if ( _moviePrefabList[5] != null) {
			// The card stage waits 1.5 s and plays the summon text sound. It then plays the slot 5
			// movie, which also needs an EffectController, and holds until its FinishedMovie
			// event.
			yield return new WaitForSeconds(1.5f);
			ReceiveEvent( GachaEffect.EventType.PlaySE, _appearSummonTextSEID );
			GameObject movieObj = EmitEffectPrefab(_moviePrefabList[5], 0.0f, 0.0f);
			movieObj.transform.parent = _backPanel;
			movieObj.transform.localScale = Vector3.one;
			EffectController controller = movieObj.GetComponent<EffectController>();
			controller._frontPanel    = _frontPanel;
			_movieNext = false;
			while(!_movieNext)
			{
				yield return null;
			}
			_movieNext = false;
		}
		if ( onFinished != null ) {
			onFinished();
		}
	}

	//シード配置
	private IEnumerator EmitSeeds(int count) {
		// Starts true so the first seed appears at once. Each later seed waits for an AppearedSeed
		// event, which may arrive while the previous seed is still holding.
		_seedNext = true;
		for ( int i = 0; i < count; i++ ) {
			//表示位置にシードが来るまで待つ
			while(!_seedNext)
			{
				yield return null;
			}
			_seedNext = false;
			yield return StartCoroutine(EmitSeed (count, i));
		}
	}

	/// <summary>
	/// Creates seed i from _seedTypeList[i] under the base panel and records it in _cardList one
	/// frame later.
	/// </summary>
	private IEnumerator EmitSeed(int count, int i) {
		float r = 210f;
		float offsety = 0;
		GameObject prefab = _seedList [0];

		switch (_seedTypeList [i]) {
		case SeedType.Silver:   prefab = _seedList [1];  break;
		case SeedType.Gold:     prefab = _seedList [2];  break;
		case SeedType.Rainbow:  prefab = _seedList [3];  break;
		default:                prefab = _seedList [0];  break;
		}

		//シードのカード生成
		GameObject cardObj = GameObject.Instantiate(prefab);
		cardObj.transform.parent = _basePanel.transform;
		cardObj.transform.localScale = Vector3.one;
		yield return null;
		_cardList.Add(cardObj);
		Vector3 p = cardObj.transform.localPosition;

		// Places the seeds on a ring of radius 210 around the prefab position; a single seed stays
		// at the prefab position.
		if ( count != 1 ) {
			// The angle is measured from the top, with x from the sine and y from the cosine. With
			// 10 seeds, seed 0 sits at -0.1π (about x -65, y +200) and seed 1 at -0.3π (about x
			// -170, y +123), so the seeds step counter-clockwise by 36 degrees.
			float radian = -2 * Mathf.PI * i * (1.0f/count) - (0.1f * Mathf.PI); 
			cardObj.transform.localPosition = new Vector3(
				p.x + r * Mathf.Sin(radian),
				p.y + r * Mathf.Cos(radian) + offsety,
				p.z);
		}
		// Each seed holds 0.39 s before the next one may start.
		yield return new WaitForSeconds(0.39f);
	}

	/// <summary>
	/// Uses the same gating as EmitSeeds, driven by OpenedCard events, with one card per entry of
	/// _cardList.
	/// </summary>
	private IEnumerator EmitOpenCards() {
		_cardNext = true;
		for ( int i = 0; i < _cardList.Count; i ++ ) {
			GameObject cardObj = _cardList[i];
			//表示位置にシードが来るまで待つ
			while(!_cardNext)
			{
				yield return null;
			}
			_cardNext = false;
			yield return StartCoroutine( EmitOpenCard(i, cardObj) );
		}
	}

	private IEnumerator EmitOpenCard(int i, GameObject cardObj) {
		// With no destination set, the seeds fly to this object.
		if ( _destinationObject == null ) {
			_destinationObject = this.gameObject;
		}
		float time = 0.3f;
		yield return new WaitForSeconds( time );
		Vector3 p = _destinationObject.transform.position;
		// The seed's starting world position, kept so the icon can return there.
		Vector3 basePoint = cardObj.transform.position;
		// Moves over 0.3 s to the destination's world x and y while keeping the seed's local z.
		// The two waits below add up to 0.6 s.
		iTween.MoveTo( cardObj, new Vector3( p.x, p.y, cardObj.transform.localPosition.z ),time );
		ReceiveEvent( GachaEffect.EventType.PlaySE, _seedToCenterSEID );
		yield return new WaitForSeconds( time );
		yield return new WaitForSeconds( time );

		//演出用カード生成
		GameObject charaObj = GameObject.Instantiate(_cardFramePrefabList[i]);
		charaObj.transform.parent = _frontPanel.transform;
		charaObj.transform.localScale = Vector3.one;
		// When card i has an illustration, the CharacterEffect sprite is hidden and its texture
		// shows the illustration at its pixel size.
		if ( i < characterIllust.Count ) {
			CharacterEffect characterEffect = charaObj.GetComponent<CharacterEffect>();
			if ( characterEffect != null ) {
				characterEffect._characterSpriteObject.SetActive(false);
				characterEffect._characterTextureObject.SetActive(true);
				UITexture tex = characterEffect._characterTextureObject.GetComponent<UITexture>();
				if ( tex != null ) {
					tex.mainTexture = characterIllust[i];
					tex.width = characterIllust[i].width;
					tex.height = characterIllust[i].height;
					// Images 500 pixels wide or more are drawn at 0.7 scale; for example, a
					// 600-pixel image appears 420 wide.
					if ( 500 <= tex.width ) {
						Vector3 scale = tex.gameObject.transform.localScale;
						scale.x = 0.7f;
						scale.y = 0.7f;
						tex.gameObject.transform.localScale = scale;
					}
				}
			}
		}
		// The frame scales to one over 0.5 s and is removed after 1.6 s, the same time this
		// coroutine waits.
		iTween.ScaleTo( charaObj, Vector3.one, 0.5f);
		Destroy( charaObj, 1.6f );
		yield return new WaitForSeconds( 1.6f );

		//キャラアイコン表示
		GameObject charaIconObj = GameObject.Instantiate(_charaIconPrefab);
		charaIconObj.transform.parent = _basePanel.transform;
		charaIconObj.transform.localScale = Vector3.one;
		charaIconObj.transform.localPosition = new Vector3(0,0,1);

		GameObject prefab = _frameDefaultPrefab;
		if (_frameTypeList [i] == FrameType.Rainbow) {
			prefab = _frameRainbowPrefab;
		}
		GameObject frameObj = GameObject.Instantiate( prefab );
		frameObj.transform.parent = charaIconObj.transform;
		frameObj.transform.localScale = Vector3.one;

		//キャラアイコン背景枠のダミー情報を消す
		GameObject dummy = charaIconObj.transform.Find ("1card").gameObject;
		// Transform.Find above needs a direct child named 1card in the icon prefab, or .gameObject
		// throws.
		dummy.SetActive(false);

		if ( i < characterIcon.Count ) {
			characterIcon[i].SetActive (true);
			characterIcon[i].transform.parent = charaIconObj.transform;
			characterIcon[i].transform.localScale = Vector3.one;
			characterIcon[i].transform.localPosition = Vector3.zero;
		}
		// The seed is destroyed and the icon slides back to the seed's starting position over 0.5
		// s. The coroutine returns without waiting for that move.
		Destroy( cardObj );
		iTween.MoveTo( charaIconObj, new Vector3(basePoint.x, basePoint.y, charaIconObj.transform.localPosition.z),0.5f );
		yield return new WaitForSeconds( 0.0f );
	}







	/// <summary>
	/// Returns null for a null prefab. A positive time schedules destruction, and 0 leaves the
	/// instance for the caller to remove.
	/// </summary>
	private GameObject EmitEffectPrefab( GameObject prefab, float time = 1.0f, float offsety = 0.0f) {
		GameObject instance = null;
		if ( prefab != null ) {
			instance = GameObject.Instantiate( prefab );
			if ( 0.0f < time ) {
				Destroy ( instance, time );
			}
		}
		return instance;
	}

	private void ReceiveEvent(GachaEffect.EventType e, int index = 0 ) {
		switch ( e ) {
		// All five movie events set the same flag, so whichever stage is waiting is released,
		// whatever number the sender used.
		case EventType.FinishedMovie01:
			_movieNext = true;
			break;
		case EventType.FinishedMovie02:
			_movieNext = true;
			break;
		case EventType.FinishedMovie03:
			_movieNext = true;
			break;
		case EventType.FinishedMovie04:
			_movieNext = true;
			break;
		case EventType.FinishedMovie05:
			_movieNext = true;
			break;
		case EventType.AppearedSeed:
			_seedNext = true;
			break;
		case EventType.OpenedCard:
			_cardNext = true;
			break;
		// Sound events are logged as warnings, then passed on only if a callback is assigned.
		case EventType.PlayBGM:
			Debug.LogWarning ("bgmID : " + index);
			if ( onPlayBGM != null ) {
				onPlayBGM( index );
			}

			break;
		case EventType.PlaySE:
			Debug.LogWarning ("soundID : " + index);
			if ( onPlaySE != null ) {
				onPlaySE( index );
			}

			break;
		}
	}

}
