// Stand-in for NGUI's ActiveAnimation and UIPlayAnimation (NGUI, outside code): only the members the
// game's scripts call. Plays a clip of a legacy Animation and runs onFinished once the Animation
// stops playing.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Animation mAnim;
	Direction mLastDirection = Direction.Toggle;
	DisableCondition mDisableDirection = DisableCondition.DoNotDisable;
	bool mPlaying;

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	/// <summary>Plays the clip (the default one when the name is empty); null when the Animation's object is inactive and may not be enabled.</summary>
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (anim == null) return null;
		if (!NGUITools.GetActive(anim.gameObject))
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
			NGUITools.SetActive(anim.gameObject, true);
		}
		var aa = NGUITools.Get<ActiveAnimation>(anim.gameObject) ?? anim.gameObject.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.mDisableDirection = disableCondition;
		aa.onFinished.Clear();
		if (playDirection == Direction.Toggle) playDirection = aa.mLastDirection == Direction.Forward ? Direction.Reverse : Direction.Forward;
		aa.mLastDirection = playDirection;
		if (string.IsNullOrEmpty(clipName)) anim.Play(); else anim.Play(clipName);
		aa.mPlaying = true;
		aa.enabled = true;
		return aa;
	}

	/// <summary>Once the Animation has stopped: disables the object if asked for this direction, then runs onFinished.</summary>
	void Update()
	{
		if (!mPlaying) { enabled = false; return; }
		if (mAnim != null && mAnim.isPlaying) return;
		mPlaying = false;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (mDisableDirection != DisableCondition.DoNotDisable && (int)mLastDirection == (int)mDisableDirection)
			NGUITools.SetActive(gameObject, false);
	}
}

public class UIPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void OnClick() { if (trigger == Trigger.OnClick && enabled) Play(true); }

	/// <summary>Plays the target (or an Animation below) forward, or the other way; onFinished runs at the end.</summary>
	public void Play(bool forward)
	{
		var anim = target;
		if (anim == null) { var all = GetComponentsInChildren<Animation>(); if (all.Length > 0) anim = all[0]; }
		var dir = forward ? playDirection : (Direction)(-(int)playDirection);
		var aa = ActiveAnimation.Play(anim, clipName, dir, ifDisabledOnPlay, disableWhenFinished);
		if (aa == null) return;
		EventDelegate.Add(aa.onFinished, OnFinished, true);
	}

	void OnFinished() { EventDelegate.Execute(onFinished); }
}
