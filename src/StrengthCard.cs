/*
 * After a delay, moves this card to another object's position while shrinking it, then destroys it
 * when the animation ends.
 */
using UnityEngine;
using System.Collections;

public class StrengthCard : MonoBehaviour {

	public float _animationTime = 0.5f;
	public float _delayTime = 1.5f;

	/// <summary>
	/// 位置を移動します。
	/// </summary>
	public void MoveTo(GameObject baseObj)
	{
		StartCoroutine(MoveTo(baseObj, _delayTime));
	}

	/// <summary>
	/// 位置を移動します。(遅延)
	/// </summary>
	public IEnumerator MoveTo(GameObject baseObj, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		// 位置移動
		Vector3 p = baseObj.transform.position;
		iTween.MoveTo(gameObject, new Vector3(p.x, p.y, transform.localPosition.z), _animationTime);
		iTween.ScaleTo(gameObject, new Vector3(0, 0, transform.localPosition.z), _animationTime );
		// Destroy is timed to the tween length, so the object is removed as the shrink finishes.
		Destroy( gameObject, _animationTime );
	}
}
