/*
 * Spawns each listed effect prefab after its own frame-count delay. Start gives every entry its
 * own coroutine. Each spawned object is parented under the front panel or this object, and its
 * scale and position are reset. It gets the controller's material type when it has a WingSetEffect
 * component. It is then destroyed after its duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//エフェクト再生用のコントローラクラス
//プレハブを登録して、生成する。
//タイミング、生存時間、前後パネル描画を調整できる。

public class EffectController  : MonoBehaviour {
	public List<EffectData> _effectList;
	
	//キャラクターの描画
	public Transform _frontPanel;//描画用の前面パネル。keep表示になっていることが必要
	public GameObject _frontToBackObj; //前後レイヤの入れ替え用オブジェクトの登録。

	//コントローラの配置オブジェクト。
	public GameObject container;

	//マテリアルタイプ指定
	public WakeUpMixedEffect.MaterialType materialType;

	int _countFrame;
	
	// Use this for initialization
	void Start () {
		//データ設定に基づいてタイミング制御
		foreach( EffectData data in _effectList ){
			// All coroutines start in the same frame, so each delay counts from Start rather than
			// from the previous effect.
			StartCoroutine( EmitEffect( data ) );
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	//エフェクト生成コルーチン
	IEnumerator EmitEffect(EffectData data){
		// Delays assume 30 fps regardless of the real frame rate, e.g. 15 frames wait 0.5 s.
		float time = data._delayFrames * ( 1.0f / 30.0f );
		yield return new WaitForSeconds( time );
				
		// An entry without a prefab still waits out its delay and then does nothing.
		if( data._prefab != null ){
			//生成
			GameObject obj;
			obj = (GameObject)GameObject.Instantiate( data._prefab );

			//マテリアルタイプの指定
			WingSetEffect effect = obj.GetComponent<WingSetEffect>();
			if( effect != null ){
				effect.materialType = materialType;
			}

			//描画パネルの切り替え
			if( data._isFront && _frontPanel != null ){
				//偽パネルに表示（キャラクターの前面描画に使用）
				obj.transform.parent = _frontPanel;
			}else{
				//自分に表示
				obj.transform.parent = gameObject.transform;
			}
			
			//必要に応じて親に入ると大きさが変わるのでスケールを直す			
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			
			//時間になったら消す
			if( data._durationSeconds != 0.0f ){
				// A duration of zero leaves the object alive until something else destroys it or
				// its parent.
				Destroy( obj, data._durationSeconds ); 				
			}
		}
	}
}
