// Stand-in for NGUI's ActiveAnimation and UIPlayAnimation (NGUI, outside code): only the members the
// game's scripts call. Plays a clip of a legacy Animation and runs onFinished once the Animation
// stops playing (the stand-in's Animation plays every clip forward).
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Animation mAnim;
	bool mPlaying;

	/// <summary>Plays the clip (the default one when the name is empty); null when the Animation's object is inactive.</summary>
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		if (anim == null || !NGUITools.GetActive(anim.gameObject)) return null;
		var aa = NGUITools.Get<ActiveAnimation>(anim.gameObject) ?? anim.gameObject.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.onFinished.Clear();
		if (string.IsNullOrEmpty(clipName)) anim.Play(); else anim.Play(clipName);
		aa.mPlaying = true;
		aa.enabled = true;
		return aa;
	}

	/// <summary>Once the Animation has stopped: runs onFinished.</summary>
	void Update()
	{
		if (!mPlaying) { enabled = false; return; }
		if (mAnim != null && mAnim.isPlaying) return;
		mPlaying = false;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

/// <summary>Plays its target's default clip on a click or a Play call (NGUI's defaults: no clip name,
/// nothing enabled or disabled around it).</summary>
public class UIPlayAnimation : MonoBehaviour
{
	public Animation target;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void OnClick() { if (enabled) Play(true); }

	/// <summary>Plays the target (or an Animation below) forward, or the other way; onFinished runs at the end.</summary>
	public void Play(bool forward)
	{
		var anim = target;
		if (anim == null) { var all = GetComponentsInChildren<Animation>(); if (all.Length > 0) anim = all[0]; }
		var aa = ActiveAnimation.Play(anim, null, forward ? Direction.Forward : Direction.Reverse);
		if (aa == null) return;
		EventDelegate.Add(aa.onFinished, OnFinished, true);
	}

	void OnFinished() { EventDelegate.Execute(onFinished); }
}
