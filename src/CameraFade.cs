/*
 * Fades the camera by tweening a required TweenCameraShaderValue, then runs onFadeIn or onFadeOut
 * when the tween finishes. FadeIn tweens the value from 1 to 0 and FadeOut from 0 to 1, and OnFade
 * tells them apart by the tween's target. With autoActivate set, the object is switched on for the
 * fade and off again when it ends or Stop is called.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TweenCameraShaderValue))]
public class CameraFade : MonoBehaviour
{
	[HideInInspector] public List<EventDelegate> onFadeIn = new List<EventDelegate>();
	[HideInInspector] public List<EventDelegate> onFadeOut = new List<EventDelegate>();
	[HideInInspector] public bool autoActivate = true;
	
	private TweenCameraShaderValue mTween;
	
	public void FadeIn (float duration, float delay = 0)
	{
		PlayAnimation(true, duration, delay);
	}
	
	public void FadeOut (float duration, float delay = 0)
	{
		PlayAnimation(false, duration, delay);
	}
	
	private void PlayAnimation (bool forward, float duration, float delay)
	{
		if (mTween == null)
			mTween = GetComponent<TweenCameraShaderValue>();
		// A fade that is already running is not interrupted; the new request is dropped until it
		// finishes or Stop disables the tween.
		if (mTween.enabled)
			return;
		
		if (autoActivate)
			gameObject.SetActive(true);
		
		mTween.style = UITweener.Style.Once;
		if (forward)
		{
			mTween.value = 1;
			mTween.from = 1;
			mTween.to = 0;
		}
		else
		{
			mTween.value = 0;
			mTween.from = 0;
			mTween.to = 1;
		}
		mTween.duration = duration;
		mTween.delay = delay;
		
		// Clearing first keeps exactly one OnFade listener no matter how many fades have been
		// played.
		mTween.onFinished.Clear();
		EventDelegate.Add(mTween.onFinished, new EventDelegate.Callback(OnFade));
		
		mTween.ResetToBeginning();
		mTween.PlayForward();
	}
	
	public void OnFade ()
	{
		if (mTween == null)
			mTween = GetComponent<TweenCameraShaderValue>();
		
		if (autoActivate)
			gameObject.SetActive(false);
		
		// A target of 0 means the fade came from FadeIn.
		if (mTween.to == 0)
			EventDelegate.Execute(onFadeIn);
		else
			EventDelegate.Execute(onFadeOut);
	}
	
	public void Stop ()
	{
		if (mTween == null)
			mTween = GetComponent<TweenCameraShaderValue>();
		
		mTween.enabled = false;
		
		if (autoActivate)
			gameObject.SetActive(false);
	}
}
