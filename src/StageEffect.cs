using System.Collections;
using UnityEngine;

/// <summary>
/// Camera work on the battle stage: the zoom-out that opens the battle, the zoom onto a fighter
/// for a special skill and back, the shake of a heavy hit, and the dark veil over the stage while
/// one fighter acts.
/// </summary>
public class StageEffect : MonoBehaviour
{
	public delegate void OnFinished();

	[SerializeField] private Transform stage;           // 拡縮・揺れの対象
	[SerializeField] private TweenAlpha fadeMask;        // 暗転
	[SerializeField] private float zoomScale = 1.5f;
	[SerializeField] private float openingScale = 1.3f;
	[SerializeField] private float openingDuration = 0.5f;
	[SerializeField] private float shakeDuration = 0.3f;
	[SerializeField] private float shakeWidth = 10f;

	[HideInInspector]
	public bool is_zoomin;

	private Coroutine zoom;
	private Coroutine shake;

	/// <summary>
	/// The stage starts closer and eases back to its normal size.
	/// </summary>
	public void OpeningZoomStart()
	{
		Reset();
		stage.localScale = new Vector3(openingScale, openingScale, 1f);
		zoom = StartCoroutine(CoZoom(Vector3.one, Vector3.zero, openingDuration, null));
	}

	/// <summary>
	/// Zooms onto the fighter over duration seconds, then calls back.
	/// </summary>
	public void ZoomIn(OnFinished callback, BattleCharacter target, float duration)
	{
		StopZoom();
		is_zoomin = true;
		// The stage moves so that the fighter ends up in the middle.
		Vector3 pos = -stage.InverseTransformPoint(target.center) * zoomScale;
		pos.z = 0f;
		zoom = StartCoroutine(CoZoom(new Vector3(zoomScale, zoomScale, 1f), pos, duration, callback));
	}

	/// <summary>
	/// Goes back to the whole stage over duration seconds, then calls back.
	/// </summary>
	public void ZoomOut(OnFinished callback, float duration)
	{
		StopZoom();
		is_zoomin = false;
		zoom = StartCoroutine(CoZoom(Vector3.one, Vector3.zero, duration, callback));
	}

	/// <summary>
	/// Shakes the stage after delay seconds.
	/// </summary>
	public void Shake(float delay)
	{
		if (shake != null)
		{
			StopCoroutine(shake);
		}
		shake = StartCoroutine(CoShake(delay));
	}

	/// <summary>
	/// false lays the dark veil over the stage, true lifts it.
	/// </summary>
	public void Fade(bool clear)
	{
		fadeMask.gameObject.SetActive(true);
		if (clear)
		{
			fadeMask.PlayReverse();
		}
		else
		{
			fadeMask.PlayForward();
		}
	}

	/// <summary>
	/// Stops everything and puts the stage back as it was.
	/// </summary>
	public void Reset()
	{
		StopZoom();
		if (shake != null)
		{
			StopCoroutine(shake);
			shake = null;
		}
		is_zoomin = false;
		stage.localScale = Vector3.one;
		stage.localPosition = Vector3.zero;
		fadeMask.ResetToBeginning();
		fadeMask.enabled = false;
		fadeMask.gameObject.SetActive(false);
	}

	private void StopZoom()
	{
		if (zoom != null)
		{
			StopCoroutine(zoom);
			zoom = null;
		}
	}

	private IEnumerator CoZoom(Vector3 scale, Vector3 pos, float duration, OnFinished callback)
	{
		Vector3 fromScale = stage.localScale;
		Vector3 fromPos = stage.localPosition;
		float time = 0f;
		while (time < duration)
		{
			yield return null;
			time += Time.deltaTime;
			float rate = Mathf.Clamp01(time / duration);
			stage.localScale = Vector3.Lerp(fromScale, scale, rate);
			stage.localPosition = Vector3.Lerp(fromPos, pos, rate);
		}
		stage.localScale = scale;
		stage.localPosition = pos;
		zoom = null;
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator CoShake(float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		Vector3 basePos = stage.localPosition;
		float time = 0f;
		while (time < shakeDuration)
		{
			// The swing narrows as the shake ends.
			float width = shakeWidth * (1f - time / shakeDuration);
			stage.localPosition = basePos + new Vector3(Random.Range(-width, width), Random.Range(-width, width), 0f);
			yield return null;
			time += Time.deltaTime;
		}
		stage.localPosition = basePos;
		shake = null;
	}
}
