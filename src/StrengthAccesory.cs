/*
 * Plays an accessory strengthening effect. Start subscribes ReceiveEvent to
 * StrengthAccesoryEvent's static event and starts CreateCard. CreateCard creates the EXP slider,
 * shows the starting level and waits _delayTime. It then lays one card per material on a ring and
 * sends every card toward the destination through StrengthCard.MoveTo. After 1 s EXPGuageEffect
 * fills the slider level by level, then onFinish is called. Sound requests leave through onPlaySE
 * and onPlayBGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrengthAccesory : MonoBehaviour {

	public enum EventType {
		PlayBGM = 0,
		PlaySE,
	}

	public GameObject _cardPrefab;
	public GameObject _destinationObject;

	public float  _delayTime       = 0.5f;
	public int    _fromLevel       = 1;
	public int    _toLevel         = 5;
	public int    _fromExpPercent  = 0;
	public int    _toExpPercent    = 50;

	public Transform     _frontPanel;
	public GameObject    _sliderPrefab;
	public UILabel       _levelBaseText;
	public UILabel       _levelupText;
	public List<GameObject> _materials = new List<GameObject>();
	[HideInInspector] public List<GameObject> accessoryIconList = new List<GameObject>();
	public GameObject    _levelupPrefab;
	public UITexture     _baseCardTexture;

	public int    _appearMaterialSEID  = 502;

	private UISlider     _slider;

	private bool _expSkipFlag;

	public delegate void OnFinish();

	public OnFinish onFinish;

	public delegate void OnPlayBGMCallback(int soundID);

	public OnPlayBGMCallback onPlayBGM;

	public delegate void OnPlaySECallback(int soundID);

	public OnPlaySECallback onPlaySE;

	// Use this for initialization
	void Start () {
		StrengthAccesoryEvent.__sendEventDelegate += ReceiveEvent;
		StartCoroutine ( CreateCard ( _delayTime ) );
	}

	/// <summary>
	/// Removes the handler from the static event so a destroyed component stops receiving.
	/// </summary>
	void OnDestroy () {
		StrengthAccesoryEvent.__sendEventDelegate -= ReceiveEvent;
	}

	private IEnumerator CreateCard(float delayTime) {
		// The slider is created with time 0, so it stays under the front panel for the whole
		// effect.
		GameObject sliderObj = EmitEffectPrefab(_sliderPrefab);
		sliderObj.transform.localPosition = new Vector3( 0, -153f, 0);
		_levelBaseText.text = "Lv. " + _fromLevel.ToString();
		_levelupText.text = string.Empty;
		yield return new WaitForSeconds(delayTime);
		_slider = sliderObj.GetComponent<UISlider>();
		// Experience is given in percent, so 40 becomes a slider value of 0.4.
		_slider.value = 0.01f * _fromExpPercent;
		List<GameObject> cardList = new List<GameObject>();
		float r = 260f;
		float offsety = 110f;
		for (int i = 0; i < _materials.Count; i++) {
			GameObject cardObj = GameObject.Instantiate(_cardPrefab) as GameObject;
			cardObj.transform.parent = this.transform.parent;
			cardObj.transform.localScale = Vector3.one;
			_materials[i].gameObject.SetActive ( true );
			_materials[i].transform.parent = cardObj.transform;
			_materials[i].transform.localScale = Vector3.one;
			ReceiveEvent ( EventType.PlaySE, _appearMaterialSEID );
			cardList.Add(cardObj);
			Vector3 p = cardObj.transform.localPosition;
			// The ring has radius 260 and is raised by 110; it starts at the top and runs
			// clockwise. With 4 materials, card 1 sits at π/2, about x +260 and y +110. With no
			// materials the loop never runs, so nothing divides by zero.
			float radian = 2 * Mathf.PI * i * (1.0f/_materials.Count);
			cardObj.transform.localPosition = new Vector3 (
				p.x + r * Mathf.Sin (radian),
				p.y + r * Mathf.Cos (radian) + offsety,
				p.z);

			// An icon is attached only when the list has an entry for this index.
			if ( i < accessoryIconList.Count ) {
				accessoryIconList[i].SetActive (true);
				accessoryIconList[i].transform.parent = cardObj.transform;
				accessoryIconList[i].transform.localScale = Vector3.one;
				accessoryIconList[i].transform.localPosition = Vector3.zero;
			}
		}
		foreach (GameObject cardObj in cardList) {
			StrengthCard card = cardObj.GetComponent<StrengthCard>();
			if ( _destinationObject == null ) {
				_destinationObject = this.gameObject;
			}
			card.MoveTo(_destinationObject);
		}

		yield return new WaitForSeconds( 1.0f );
		yield return StartCoroutine( EXPGuageEffect(_fromLevel, _toLevel, _fromExpPercent, _toExpPercent ) );

		if ( onFinish != null ) {
			onFinish();
		}
	}


	private IEnumerator EXPGuageEffect(int fromLevel, int toLevel, int fromExpPercent, int toExpPercent) {
		float time = 0.4f;
		// When the level does not change, a single tween runs from the current value to the
		// target, and this branch returns without waiting for it.
		if ( fromLevel == toLevel ) {
			iTween.ValueTo(this.gameObject, iTween.Hash("from", _slider.value, "to", 0.01f * _toExpPercent, "time", time, "onupdate", "SetSliderValue"));
		}
		else {			
			// Otherwise the bar fills to full and the level rises once per fill, ending at the
			// target percent. From Lv 1 to 5 at 50%, it fills once (Lv. 2 +1), fills three more
			// times (up to Lv. 5 +4) and then rises from 0 to 0.5. That makes five 0.4 s tweens.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", _slider.value, "to", 1.0f, "time", time, "onupdate", "SetSliderValue"));
			yield return new WaitForSeconds(time);
			_levelBaseText.text = "Lv. " + (fromLevel + 1).ToString();
			_levelupText.text = "+1";
			// The level-up effect removes itself after 0.46 s.
			EmitEffectPrefab(_levelupPrefab, time * 1.15f);
			for ( int i = fromLevel + 1; i < toLevel; i ++ ) {
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1.0f, "time", time, "onupdate", "SetSliderValue"));
				yield return new WaitForSeconds(time);
				_levelBaseText.text = "Lv. " + (i + 1).ToString();
				_levelupText.text = "+" + (i - fromLevel + 1).ToString();
				EmitEffectPrefab(_levelupPrefab, time * 1.15f);
			}
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 0.01f * toExpPercent, "time", time, "onupdate", "SetSliderValue"));
			yield return new WaitForSeconds(time);
		}
	}

	/// <summary>
	/// iTween calls this by name from onupdate, so renaming it breaks the bar animation.
	/// </summary>
	private void SetSliderValue(float v) {
		_slider.value = v;
	}

	/// <summary>
	/// Parents the instance under _frontPanel. A positive time schedules destruction, and 0 keeps
	/// the instance.
	/// </summary>
	private GameObject EmitEffectPrefab( GameObject prefab, float time = 0f, float offsety = 0f ) {
		GameObject instance = null;
		if ( prefab != null ) {
			instance = GameObject.Instantiate( prefab ) as GameObject;
			instance.transform.parent = _frontPanel.transform;
			instance.transform.localScale = Vector3.one;
			if ( 0.0f < time ) {
				Destroy ( instance, time );
			}
		}
		return instance;
	}

	private void ReceiveEvent( EventType e, int index = 0 ) {
		switch ( e ) {
		case EventType.PlayBGM:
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
