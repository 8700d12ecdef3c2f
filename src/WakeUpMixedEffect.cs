/*
 * On Start, picks one of ten effect prefabs from the pair of wake-up counts and instantiates it
 * under this object. It passes the material type to the effect and places _basecharacter in the
 * effect's container. After _delayTime, CreateCard lays the material cards on a circle, sends them
 * to the destination, may emit ability text, and then calls onFinish. BGM and SE requests, both
 * from WakeUpMixedEffectEvent and from this class, go through ReceiveEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WakeUpMixedEffect : MonoBehaviour 
{
	public enum EventType
	{
		PlayBGM = 0,
		PlaySE = 1,
	}

	public enum MaterialType
	{
		Character,
		Accessory
	}
	// マテリアルの種類（アクセサリはテクスチャがデカいので、テクスチャをキャラ用に変更する
	public MaterialType _materialType = MaterialType.Character;
	
	// カード
	public GameObject _cardPrefab;
	
	// 星
	public int _fromWakeUpCount = 0;

	// アビリティ追加カウント
	public int _abilityEvolutionCount = 0;
	
	// キャラが吸収される場所
	public GameObject _destinationObject;

	// エフェクト
	public GameObject _wakeUpMixedPrefab01;
	public GameObject _wakeUpMixedPrefab02;
	public GameObject _wakeUpMixedPrefab03;
	public GameObject _wakeUpMixedPrefab04;
	public GameObject _wakeUpMixedPrefab12;
	public GameObject _wakeUpMixedPrefab13;
	public GameObject _wakeUpMixedPrefab14;
	public GameObject _wakeUpMixedPrefab23;
	public GameObject _wakeUpMixedPrefab24;
	public GameObject _wakeUpMixedPrefab34;
	private GameObject	_wakeUpMixedPrefab;

	public float _delayTime = 0.5f;

	// 覚醒回数
	public int _toWakeUpCount = 1;

	// 素材添付SEのID
	public int _appearMaterialSEID = 524;

	// 素材収束SEのID
	public int _moveMaterialSEID = 525;

	public GameObject _abilityEvolutionTextPrefab;

	// Finish callback
	public delegate void OnFinish();
	public OnFinish onFinish;
	
	// BGM callback
	public delegate void OnPlayBGMCallback(int soundID);
	public OnPlayBGMCallback onPlayBGM;

	// SE callback
	public delegate void OnPlaySECallback(int soundID);
	public OnPlaySECallback onPlaySE;
	
	public List<GameObject> _materials = new List<GameObject>();
	public GameObject	_basecharacter;

	void Start()
	{
		WakeUpMixedEffectEvent.__sendEventDelegate += new WakeUpMixedEffectEvent.SendEventDelegate(ReceiveEvent);
		
		
		// The from/to pair picks the prefab, for example from 1 to 3 gives _wakeUpMixedPrefab13.
		// Any other pair, such as 2→2 or 3→1, leaves the prefab null. Then no effect and no cards
		// appear, and onFinish is never called.
		switch (_fromWakeUpCount)
		{
		case 0:
			switch(_toWakeUpCount)
			{
			case 1:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab01;
				break;
			case 2:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab02;
				break;
			case 3:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab03;
				break;
			case 4:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab04;
				break;
			}
			break;
		case 1:
			switch(_toWakeUpCount)
			{
			case 2:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab12;
				break;
			case 3:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab13;
				break;
			case 4:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab14;
				break;
			}
			break;
		case 2:
			switch(_toWakeUpCount)
			{
			case 3:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab23;
				break;
			case 4:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab24;
				break;
			}
			break;
		case 3:
			switch(_toWakeUpCount)
			{
			case 4:
				_wakeUpMixedPrefab = _wakeUpMixedPrefab34;
				break;
			}
			break;
		}
		
		if( _wakeUpMixedPrefab != null)
		{
			// エフェクトプレハブをインスタンス化
			var wakeupMixedObj = GameObject.Instantiate(_wakeUpMixedPrefab).GetComponent<EffectController>();
			
			// If the instance has no EffectController, it stays at the scene root and the base
			// character is not placed.
			if(wakeupMixedObj != null)
			{
				wakeupMixedObj.transform.parent = transform;
				wakeupMixedObj.transform.localScale = Vector3.one;
				
				wakeupMixedObj.materialType = _materialType;
				
				if(_basecharacter != null && wakeupMixedObj.container != null)
				{
					_basecharacter.gameObject.SetActive(true);
					_basecharacter.transform.parent = wakeupMixedObj.container.transform;
					_basecharacter.transform.localPosition = Vector3.zero;
					_basecharacter.transform.localScale = Vector3.one;
				}
			}

			// カードを出現させる
			StartCoroutine(CreateCard(_delayTime));
		}
	}

	/// <summary>
	/// Cards are parented to this object's parent, one per material, on a circle of radius 242
	/// starting straight up. Three materials give about (0, 242), (209.6, -121) and (-209.6, -121).
	/// An appear SE plays for each card.
	/// </summary>
	IEnumerator CreateCard(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		List<GameObject> cardList = new List<GameObject>();

		// カードの配置
		int maxNum = 4;
		var r = 242; // Radiusの略
		var offsety = 0;

		for(var i=0; i < _materials.Count; ++i)
		{
			// フレーム追加
			var cardObj = GameObject.Instantiate(_cardPrefab) as GameObject;
			cardObj.transform.parent = transform.parent;
			cardObj.transform.localScale = Vector3.one;
			
			// キャラ追加
			_materials[i].gameObject.SetActive(true);
			
			_materials[i].transform.parent = cardObj.transform;
			_materials[i].transform.localScale = Vector3.one;
			
			// 出現SE再生
			ReceiveEvent(EventType.PlaySE, _appearMaterialSEID);

			cardList.Add(cardObj);

			// 円状に配置
			var p = cardObj.transform.localPosition;
			var radian = (2 * Mathf.PI * i) * (1.0f / _materials.Count);
			cardObj.transform.localPosition = new Vector3(
				p.x + r * Mathf.Sin(radian),
				p.y + r * Mathf.Cos(radian) + offsety,
				p.z);
		}
		
		// Waits one frame for each slot left empty out of four. One material means three frames;
		// four or more means none.
		for(var i=0; i < (maxNum - _materials.Count); ++i)
		{
			yield return null;
		}

		// カード移動
		foreach(var cardObj in cardList)
		{
			// _cardPrefab needs a WakeUpMixedIcon for the move to run.
			var card = cardObj.GetComponent<WakeUpMixedIcon>();
			
			// 合体処理先のオブジェクトが指定されていなければ自分自身
			if(_destinationObject == null)
			{
				_destinationObject = gameObject;
			}
			// カードの集まる位置に移動する
			card.MoveTo(_destinationObject);
		}
		
		// 移動SE再生
		ReceiveEvent(EventType.PlaySE, _moveMaterialSEID);

		// With ability text, onFinish comes 2.5 s plus count × 0.4 s later. Without it, onFinish
		// comes after 3 s.
		if(0 < _abilityEvolutionCount)
		{
			yield return new WaitForSeconds(2.5f);

			// 強化表現テキストを表示
			yield return StartCoroutine(EmitText(_abilityEvolutionTextPrefab, _abilityEvolutionCount));
		}
		else
		{
			yield return new WaitForSeconds(3.0f);
		}

		if (onFinish != null) {
			onFinish();
		}
	}

	/// <summary>
	/// Each text copy lives 4 s. It is not parented, so it appears at the scene root.
	/// </summary>
	IEnumerator EmitText(GameObject prefab ,int count)
	{
		for (var index = 0; index < count; ++index)
		{
			EmitEffectPrefab(prefab, 4.0f);

			// 一定間隔で生成
			yield return new WaitForSeconds(0.4f);
		}
	}

	GameObject EmitEffectPrefab(GameObject prefab, float time = 0, float offsety = 0)
	{
		GameObject returnObj = null;

		if(prefab != null)
		{
			returnObj = GameObject.Instantiate(prefab) as GameObject;
			returnObj.transform.localScale = Vector3.one;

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
			Debug.LogWarning("soundID : " + index);
			if(onPlaySE != null)
			{
				onPlaySE(index);
			}
			break;
		}
	}
}
