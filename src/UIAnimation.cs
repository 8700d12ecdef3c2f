using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a clip of the legacy Animation on its object, forward or backward at speed, and runs
/// onFinished when the clip has played out. At speed 0 the clip waits at its start.
/// </summary>
public class UIAnimation : MonoBehaviour {

	/// <summary>The direction of the last (or next parameterless) play.</summary>
	public bool forward = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private Animation mAnim;
	private float mSpeed = 1f;
	private string mClipName;
	private bool mPlaying = false;
	private bool mDisableWhenFinished = false;

	public Animation anim {
		get { return mAnim ?? (mAnim = GetComponent<Animation>()); }
	}

	public float speed {
		get { return mSpeed; }
		set {
			mSpeed = value;
			ApplySpeed();
		}
	}

	/// <summary>Plays the default clip in the direction of forward.</summary>
	public void Play() {
		Play(null, forward, false);
	}

	/// <summary>Plays the default clip.</summary>
	public void Play(bool forward) {
		Play(null, forward, false);
	}

	public void Play(string clipName) {
		Play(clipName, forward, false);
	}

	/// <summary>
	/// Plays the clip (the default one when clipName is empty) from its start, or from its end
	/// backward; with disableWhenFinished the object is deactivated once it has played.
	/// </summary>
	public void Play(string clipName, bool forward, bool disableWhenFinished) {
		this.forward = forward;
		Animation a = anim;
		if (a == null) {
			return;
		}
		if (string.IsNullOrEmpty(clipName) && a.clip != null) {
			clipName = a.clip.name;
		}
		if (string.IsNullOrEmpty(clipName) || !a.Play(clipName)) {
			return;
		}
		mClipName = clipName;
		mDisableWhenFinished = disableWhenFinished;
		mPlaying = true;
		ApplySpeed();
		if (!forward) {
			var state = a[mClipName];
			state.time = state.length;
		}
	}

	public void Stop() {
		mPlaying = false;
		if (anim != null) {
			anim.Stop();
		}
	}

	private void ApplySpeed() {
		if (!mPlaying || anim == null) {
			return;
		}
		var state = anim[mClipName];
		if (state != null) {
			state.speed = forward ? mSpeed : -mSpeed;
		}
	}

	private void Update() {
		if (!mPlaying || mSpeed == 0f) {
			return;
		}
		Animation a = anim;
		if (a != null) {
			if (forward) {
				if (a.IsPlaying(mClipName)) {
					return;
				}
			} else {
				var state = a[mClipName];
				if (state != null && a.IsPlaying(mClipName) && 0f < state.time) {
					return;
				}
				a.Stop(mClipName);
			}
		}
		mPlaying = false;
		EventDelegate.Execute(onFinished);
		if (mDisableWhenFinished) {
			gameObject.SetActive(false);
		}
	}
}
