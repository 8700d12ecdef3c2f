/*
 * Waits _delayTime, eases the card with an iTween cubic ease-in to the target's world x and y
 * while keeping its own local z, and destroys it when the move ends.
 */
using UnityEngine;
using System.Collections;

public class WakeUpMixedIcon : MonoBehaviour 
{
	// アニメーション再生時間
	public float _animationTime = 0.5f;

	// アニメーション開始の待ち時間
	public float _delayTime = 1.5f;

	#region public method 
	public void MoveTo(GameObject baseObj)
	{
		StartCoroutine(MoveTo(baseObj, _delayTime));
	}

	public IEnumerator MoveTo(GameObject baseObj, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		// カードの位置を取る
		var pos = baseObj.transform.position;

		// ガイドの位置にあわせて、カードを移動
		Hashtable hash = new Hashtable();
		hash.Add("position", new Vector3(pos.x, pos.y, transform.localPosition.z));
		hash.Add("time", _animationTime);
		hash.Add("easetype", "easeInCubic");
		iTween.MoveTo(gameObject, hash);
		
		// The destroy uses the tween's duration, so the card is removed as it arrives.
		Destroy(gameObject, _animationTime);
	}
	#endregion
}
