/*
 * Plays a staged enhancement animation on _frontPanel, with each stage starting the next as a
 * coroutine. Part A calls onStart, flies the material cards from a circle to a destination, then
 * animates the EXP slider through each level-up. Part A2 removes the level UI and may show the
 * ultimate-skill effect. Part B emits stars, rings and counted text effects, and the optional part
 * C adds legend effects before onFinish. SkipExpPart can end part A early. Sound events arriving
 * through StrengthMixedEffectEvent are passed to onPlayBGM and onPlaySE.
 */
using UnityEngine;
using System.Collections;

public class StrengthMixed : MonoBehaviour
{
	public enum EventType
	{
		PlayBGM = 0,
		PlaySE = 1,
	}

	// 強化元レベル
	public int _fromLevel = 1;

	// 強化後レベル
	public int _toLevel = 5;

	// 強化元経験値
	public int _fromExpPercent;

	// 強化後経験値
	public int _toExpPercent = 50;

	// 素材添付SEのID
	public int _appearCardSEID = 502;

	public Transform _frontPanel;
	[Header("----- A part ----")]
	public UILabel _levelBaseText;
	public UILabel _levelupText;
	public GameObject _destinationObject;
	public GameObject _aPartBasePrefab;
	public GameObject _auraPrefab;
	public GameObject _pramidPrefab;
	public GameObject _pramid_eff_a_prefab;
	public GameObject _ultimateSkillPrefab;
	public GameObject _levelupPrefab;
	public GameObject _materialCardPrefab;
	public GameObject _sliderPrefab;
	UISlider _slider;

	[Header("----- B part ----")]
	// 覚醒
	public GameObject _starPrefab;

	// EXP
	public GameObject _extendRhombusPrefab;

	// リミットブレイク
	public GameObject _ringPrefab;

	// 継承カウント
	public GameObject _textPrefab;

	// 強化カウント
	public GameObject _text2Prefab;

	// 技能継承カウント
	public GameObject _text3Prefab;

	// 技能強化カウント
	public GameObject _text4Prefab;
	
	[Header("----- C part ----")]
	// レジェンドキャラ
	public GameObject _legendExclamationPrefab;

	public GameObject _legendRainbowPrefab;
	public GameObject _legendRainbowCirclePrefab;

	// アビリティ継承カウント
	public int _abilityInheritanceCount;

	// アビリティ強化カウント
	public int _abilityEvolutionCount;

	// 技能継承カウント
	public int _skillInheritanceCount;

	// 技能強化カウント
	public int _skillEvolutionCount;
	public float _A_PartTime = 4.13f;
	// 必殺技搭乗フラグ
	public bool _ultimateSkillFlag;
	public float _ultimateSkillTime = 2.0f;

	// レジェンドキャラ枠
	public bool _shingiFlag;

	public float _B_PartTime = 4.0f;

	public int _materialCount = 1;

	public GameObject _dummycharacter;
	public GameObject _spinecharacter;
	
	public float _delayPramidEffATime = 0.15f;

	public System.Collections.Generic.List<GameObject> _material_cards = new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// Holds the part A effects that SkipExpPart destroys. It is created in Start, so it exists
	/// only after Start has run.
	/// </summary>
	private System.Collections.Generic.List<GameObject> _skipObjectList;
	private Coroutine _A_PartCoroutine;
	private Coroutine _expGaugeCoroutine;
	/// <summary>
	/// This flag is set by a skip and also at the normal end of part A. Either way, EmitA2Part is
	/// started at most once.
	/// </summary>
	private bool _expSkipFlag = false;

	// Finish callback
	public delegate void OnFinish();
	public OnFinish onFinish;

	// Start callback
	public delegate void OnStart();
	public OnFinish onStart;

	// BGM callback
	public delegate void OnPlayBGMCallback(int soundID);
	public OnPlayBGMCallback onPlayBGM;

	// SE callback
	public delegate void OnPlaySECallback(int soundID);
	public OnPlaySECallback onPlaySE;

	void Start()
	{
		StrengthMixedEffectEvent.__sendEventDelegate += new StrengthMixedEffectEvent.SendEventDelegate(ReceiveEvent);
		_skipObjectList = new System.Collections.Generic.List<GameObject>();
		// The handle is kept so SkipExpPart can stop part A.
		_A_PartCoroutine = StartCoroutine(EmitAPart());
	}

	void OnDestroy()
	{
		// A new delegate wrapping the same instance method compares equal, so this removes the
		// handler added in Start. Otherwise the static delegate would keep referencing this
		// destroyed component.
		StrengthMixedEffectEvent.__sendEventDelegate -= new StrengthMixedEffectEvent.SendEventDelegate(ReceiveEvent);
	}

	/// <summary>
	/// Destroys the part A effects that are still alive and stops part A and the gauge coroutine.
	/// It then jumps to EmitA2Part; repeat calls do nothing.
	/// </summary>
	public void SkipExpPart()
	{
		if(_expSkipFlag)
		{
			return;
		}
		_expSkipFlag = true;

		foreach(var item in _skipObjectList)
		{
			if(item != null)
			{
				GameObject.Destroy(item);
			}
		}
		_skipObjectList = new System.Collections.Generic.List<GameObject>();
		StopCoroutine(_A_PartCoroutine);
		if(_expGaugeCoroutine != null)
		{
			// The gauge runs as its own coroutine, so stopping part A does not stop it. Tweens
			// that iTween has already started are not stopped here.
			StopCoroutine(_expGaugeCoroutine);
		}
		StartCoroutine(EmitA2Part());
	}

	public void SkipEffect()
	{
		Debug.Log("SkipEffect");
	}

	IEnumerator EmitAPart()
	{
		if (onStart != null) {
			onStart();
		}

		// スライダー・レベルアップ枠
		GameObject sliderObj = EmitEffectPrefab(_sliderPrefab);

		// Lv.*
		_levelBaseText.text = "Lv. " + _fromLevel.ToString();
		_levelupText.text = string.Empty;

		_skipObjectList.Add(EmitEffectPrefab(_aPartBasePrefab));
		_skipObjectList.Add(EmitEffectPrefab(_auraPrefab));
		_skipObjectList.Add(EmitEffectPrefab(_pramidPrefab));
		// This copy lives _A_PartTime seconds. DelayEmit adds a second copy after
		// _delayPramidEffATime that lives for the rest of that span. With the defaults, it waits
		// 0.15 s and lives 4.13 - 0.15 = 3.98 s, so both end at about the same time.
		_skipObjectList.Add(EmitEffectPrefab(_pramid_eff_a_prefab, _A_PartTime));

		// 1フレーム時間を空ける
		yield return null;

		// スライダー位置
		sliderObj.transform.localPosition = new Vector3(0,-153,0);

		// スライダー設定
		_slider = sliderObj.GetComponent<UISlider>();
		// Converts a percent to the slider's 0 to 1 range, so 50 becomes 0.5.
		_slider.value = 0.01f * _fromExpPercent;

		// カードを表示（強化キャラのスロット部分）
		yield return StartCoroutine(EmitCards(_materialCardPrefab, _material_cards));
		
		StartCoroutine(DelayEmit(_pramid_eff_a_prefab, _delayPramidEffATime, _A_PartTime - _delayPramidEffATime));
		yield return new WaitForSeconds(_A_PartTime);

		// エフェクト
		EmitEffectPrefab(_extendRhombusPrefab, 2);

		// Part A2 starts once the gauge has finished.
		_expGaugeCoroutine = StartCoroutine(EXPGuageEffect(_fromLevel, _toLevel, _fromExpPercent, _toExpPercent));
		yield return _expGaugeCoroutine;

		_expSkipFlag = true;
		StartCoroutine(EmitA2Part());
	}

	/// <summary>
	/// Waits 0.5 s and then removes the level texts and the slider. The Unity null checks allow for
	/// objects that are already gone. If _ultimateSkillFlag is set, it waits for the full
	/// ultimate-skill effect before part B.
	/// </summary>
	IEnumerator EmitA2Part()
	{
		yield return new WaitForSeconds(0.5f);

		if(_levelupText != null && _levelupText.gameObject != null)
		{
			Destroy(_levelupText.gameObject);
		}
		if(_levelBaseText != null && _levelBaseText.gameObject != null)
		{
			Destroy(_levelBaseText.gameObject);
		}

		if(_slider != null && _slider.gameObject != null)
		{
			Destroy(_slider.gameObject);
		}
		
		if(_ultimateSkillFlag)
		{
			EmitEffectPrefab(_ultimateSkillPrefab, _ultimateSkillTime);
			yield return new WaitForSeconds(_ultimateSkillTime);
		}

		StartCoroutine(EmitBPart());
	}

	/// <summary>
	/// Tweens the slider, 0.4 s per step. For levels 1→5 at 0%→50%: 0→1 (Lv. 2, "+1"), then three
	/// full passes for i = 2, 3, 4 (Lv. 3 "+2", Lv. 4 "+3", Lv. 5 "+4"), then 0→0.5. That is five
	/// steps, 2.0 s in all. When the levels are equal, the routine starts a single tween and ends
	/// without waiting.
	/// </summary>
	IEnumerator EXPGuageEffect(int fromLevel, int toLevel, int fromExpPercent, int toExpPercent)
	{
		var time = 0.4f;
		if(fromLevel == toLevel)
		{
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from",_slider.value,
				"to",0.01f * toExpPercent,
				"time",time,
				"onupdate","SetSliderValue"));
		}
		else
		{
			// MAXまで動かす
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", _slider.value,
				"to", 1.0f,
				"time", time,
				"onupdate", "SetSliderValue"
				));

			yield return new WaitForSeconds(time);

			_levelBaseText.text = "Lv. " + (fromLevel + 1).ToString();
			_levelupText.text = "+1";
			// Each level-up flash lives 0.46 s, which is 0.4 × 1.15.
			EmitEffectPrefab(_levelupPrefab, time * 1.15f);

			// 残りのレベル計算
			for (var i = fromLevel + 1; i < toLevel; ++i)
			{
				iTween.ValueTo(this.gameObject, iTween.Hash(
					"from", 0.0f,
					"to", 1.0f,
					"time", time,
					"onupdate", "SetSliderValue"
					));

				// スライダーの待ち時間
				yield return new WaitForSeconds(time);

				// レベルとコンボ数増やす
				_levelBaseText.text = "Lv. " + (i + 1).ToString();
				_levelupText.text = "+" + (i - fromLevel + 1).ToString();
				EmitEffectPrefab(_levelupPrefab, time * 1.15f);
			}
			// MAXにしない
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", 0.0f,
				"to", 0.01f * toExpPercent,
				"time", time,
				"onupdate", "SetSliderValue"
				));
			yield return new WaitForSeconds(time);
		}
	}

	/// <summary>
	/// The tweens name this method as a string in "onupdate", so renaming it breaks them.
	/// </summary>
	void SetSliderValue(float v)
	{
		_slider.value = v;
	}

	/// <summary>
	/// Timeline: a star at 0 s, rings at 1.0 s and 1.15 s, then the four text groups one after
	/// another at 0.4 s per item. For counts 2, 1, 0, 0 the texts take 1.2 s. Then a 1 s pause,
	/// plus 1 s more and part C when _shingiFlag is set, then onFinish.
	/// </summary>
	IEnumerator EmitBPart()
	{
		// 星
		EmitEffectPrefab(_starPrefab, _B_PartTime);

		// 1秒待つ
		yield return new WaitForSeconds(1.0f);
		
		// 輪っか
		EmitEffectPrefab(_ringPrefab, _B_PartTime);

		yield return new WaitForSeconds(0.15f);
		
		EmitEffectPrefab(_ringPrefab, _B_PartTime);

		// テキストイベント
		yield return StartCoroutine(EmitText(_textPrefab, _abilityInheritanceCount));
		yield return StartCoroutine(EmitText(_text2Prefab, _abilityEvolutionCount));
		yield return StartCoroutine(EmitText(_text3Prefab, _skillInheritanceCount));
		yield return StartCoroutine(EmitText(_text4Prefab, _skillEvolutionCount));

		yield return new WaitForSeconds(1.0f);

		// レジェンドキャラ枠
		if(_shingiFlag)
		{
			// 表示を遅らせる
			yield return new WaitForSeconds(1.0f);

			// EmitCPart returns right after spawning the 3 s rainbows, so onFinish fires while
			// they are still showing.
			yield return StartCoroutine(EmitCPart());
		}
		if (onFinish != null) {
			onFinish();
		}
	}

	/// <summary>
	/// Wraps each card in a frame under _frontPanel and spreads the frames on a circle of radius
	/// 260, raised by 110. The angle runs clockwise from straight up. For four cards the offsets
	/// are (0, 370), (260, 110), (0, -150) and (-260, 110). An empty list places nothing, and the
	/// 1/count division is never reached.
	/// </summary>
	IEnumerator EmitCards(GameObject prefab, System.Collections.Generic.List<GameObject> cards)
	{
		System.Collections.Generic.List<StrengthCard> cardList = new System.Collections.Generic.List<StrengthCard>();

		var r = 260;

		float offsety = 110;

		var count = cards.Count;
		var i = 0;
		foreach(var card in cards)
		{
			// フレーム追加
			var obj = GameObject.Instantiate(prefab) as GameObject;
			var cardObj = obj.GetComponent<StrengthCard>();
			cardObj.transform.parent = _frontPanel;
			cardObj.transform.localScale = Vector3.one;

			// キャラ追加
			card.gameObject.SetActive(true);
			card.transform.parent = cardObj.transform;
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;

			cardList.Add(cardObj);

			// 円状に配置
			var p = cardObj.transform.localPosition;
			var radian = (2 * Mathf.PI * i) * (1.0f / count);
			cardObj.transform.localPosition = new Vector3(
				p.x + r * Mathf.Sin(radian),
				p.y + r * Mathf.Cos(radian) + offsety,
				p.z);
			++i;
		}

		foreach(var cardObj in cardList)
		{
			// 合体処理先のオブジェクトが指定されていなければ自分自身
			if(_destinationObject == null)
			{
				// The fallback destination is stored in the field, so later calls reuse it.
				_destinationObject = gameObject;
			}
			// カードの集まる位置に当たり判定に合わせて移動する
			cardObj.MoveTo(_destinationObject);
		}
		// Only one frame is yielded. Part A goes on while StrengthCard.MoveTo moves the cards.
		yield return null;
	}

	/// <summary>
	/// Emits count copies 0.4 s apart, each living _B_PartTime. A count of zero or less returns at
	/// once.
	/// </summary>
	IEnumerator EmitText(GameObject prefab ,int count)
	{
		for (var index = 0; index < count; ++index)
		{
			EmitEffectPrefab(prefab, _B_PartTime);

			// 一定間隔で生成
			yield return new WaitForSeconds(0.4f);
		}
	}

	IEnumerator EmitCPart()
	{
		EmitEffectPrefab(_legendExclamationPrefab, 1.5f);
		yield return new WaitForSeconds(1.5f);

		EmitEffectPrefab(_legendRainbowPrefab, 3.0f);

		EmitEffectPrefab(_legendRainbowCirclePrefab, 3.0f);
	}

	IEnumerator DelayEmit(GameObject prefab, float delayTime, float endTime)
	{
		yield return new WaitForSeconds(delayTime);
		EmitEffectPrefab(prefab, endTime);
		yield return new WaitForSeconds(endTime);
	}

	/// <summary>
	/// A null prefab returns null, and callers tolerate this. Otherwise the copy goes under
	/// _frontPanel with the prefab's own local position and scale. A time of 0 or less keeps the
	/// copy alive indefinitely.
	/// </summary>
	GameObject EmitEffectPrefab(GameObject prefab, float time = 0, float offsety = 0)
	{
		GameObject returnObj = null;

		if(prefab != null)
		{
			returnObj = GameObject.Instantiate(prefab) as GameObject;
			returnObj.transform.parent = _frontPanel;
			returnObj.transform.localPosition = prefab.transform.localPosition;
			returnObj.transform.localScale = prefab.transform.localScale;

			if( 0 < time )
			{
				Destroy(returnObj, time);
			}
		}
		return returnObj;
	}

	void ReceiveEvent(EventType e, int index = 0)
	{
		switch(e)
		{
		case EventType.PlayBGM:
			if(onPlayBGM != null)
			{
				onPlayBGM(index);
			}
			break;
		case EventType.PlaySE:
			// Sound requests are logged as warnings before they are passed on.
			Debug.LogWarning("soundID : " + index);
			if(onPlaySE != null)
			{
				onPlaySE(index);
			}
			break;
		}
	}

}
