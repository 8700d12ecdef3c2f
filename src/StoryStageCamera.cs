/*
 * Drives a depth-of-field blur from story script commands. HandleCommand sends set_focus,
 * tween_focus and rand_focus to handlers that either write focalSize directly or run it through
 * the shared focus tween. A focal size of 20 counts as no blur, so the effect component is
 * switched off at that value. The tween's onFinished is routed to OnFinishedFade. While
 * randomFocus is set, that handler keeps a back-and-forth cycle going; otherwise it switches the
 * effect off once a tween has ended at 20. Stop and SetFocus cancel both the tween and the random
 * cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoryStageCamera : MonoBehaviour {

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished = null;

	[SerializeField]
	private TweenCameraFocus tweenCameraFocus = null;
	[SerializeField]
	private UnityStandardAssets.ImageEffects.DepthOfFieldDeprecated cameraFocus = null;

	private bool inProgress = false;

	/// <summary>
	/// Settings for one rand_focus cycle: the focal range it swings across, the bounds for each
	/// leg's random duration, and the direction the next leg plays.
	/// </summary>
	class RandomFocusStatus {
		public float from = 20.0f;
		public float to = 0.0f;
		public float minTime = 0.5f;
		public float maxTime = 1.0f;
		public bool reverse = false;
	};
	private RandomFocusStatus randomFocus = null;

	private Vector2 keepRange = Vector2.zero;
	private bool keepFade = false;
	private float lastTime = 0;

	public bool IsProgress() {
		return this.inProgress;
	}

	/// <summary>
	/// Names other than the three focus commands fall through and return true, the same result the
	/// handlers give.
	/// </summary>
	public bool HandleCommand(string name, StoryData.Command cmd) {
		switch (name) {
		case "set_focus":
			return this.SetFocus (cmd);
		case "tween_focus":
			return this.TweenFocus (cmd);
		case "rand_focus":
			return this.RandomFocus (cmd);
		}
		return true;
	}

	private bool SetFocus(StoryData.Command cmd) {
		this.Stop ();
		// Without a value argument the focus resets to 20, which also turns the blur off below.
		float focus = 20.0f;
		if(cmd.args.ContainsKey("value")) {
			// Parsed with the invariant culture, so a value such as "0.5" reads the same on any
			// device locale.
			focus = float.Parse (cmd.args ["value"], System.Globalization.CultureInfo.InvariantCulture);
		}
		this.cameraFocus.focalSize = focus;
		// Blur stays on only for sizes under 20. For example, value 5 enables it, while 20 or 25
		// disables it.
		this.cameraFocus.enabled = focus < 20.0f;
		return true;
	}

	private static Dictionary<string, int> cmw;
	private bool TweenFocus(StoryData.Command cmd) {
		// Clearing randomFocus makes OnFinishedFade treat this tween as one-shot instead of
		// starting another random leg.
		this.randomFocus = null;
		// By default the tween runs from the current focal size toward 20 over cmd.time seconds,
		// which fades the blur out.
		this.tweenCameraFocus.from = this.cameraFocus.focalSize;
		this.tweenCameraFocus.to = 20.0f;
		this.tweenCameraFocus.duration = cmd.time;
		// オプション
		if(cmd.args.ContainsKey("from")) {
			this.tweenCameraFocus.from = float.Parse (cmd.args ["from"], System.Globalization.CultureInfo.InvariantCulture);
			// The tween's current value is set as well, so it starts from the given focus.
			this.tweenCameraFocus.value = this.tweenCameraFocus.from;
		}
		if(cmd.args.ContainsKey("to")) {
			this.tweenCameraFocus.to = float.Parse (cmd.args ["to"], System.Globalization.CultureInfo.InvariantCulture);
		}
		// EventDelegate.Set replaces any earlier onFinished handlers with OnFinishedFade.
		EventDelegate.Set (this.tweenCameraFocus.onFinished, OnFinishedFade);
		// The effect is enabled before playing so the blur shows for the whole tween. If the tween
		// ends at 20, OnFinishedFade turns it off.
		this.cameraFocus.enabled = true;
		this.tweenCameraFocus.ResetToBeginning ();
		this.tweenCameraFocus.PlayForward ();
		return true;
	}

	private bool RandomFocus(StoryData.Command cmd) {
		// A new status replaces any running cycle's parameters. If the tween is already playing,
		// the new range and times take effect from the next leg started in OnFinishedFade.
		this.randomFocus = new RandomFocusStatus();
		if(cmd.args.ContainsKey("from")) {
			this.randomFocus.from = float.Parse (cmd.args ["from"], System.Globalization.CultureInfo.InvariantCulture);
		}
		if(cmd.args.ContainsKey("to")) {
			this.randomFocus.to = float.Parse (cmd.args ["to"], System.Globalization.CultureInfo.InvariantCulture);
		}
		if(cmd.args.ContainsKey("min")) {
			this.randomFocus.minTime = float.Parse (cmd.args ["min"], System.Globalization.CultureInfo.InvariantCulture);
		}
		if(cmd.args.ContainsKey("max")) {
			this.randomFocus.maxTime = float.Parse (cmd.args ["max"], System.Globalization.CultureInfo.InvariantCulture);
		}
		// 開始していなければスタート
		if(!this.tweenCameraFocus.enabled) {
			this.tweenCameraFocus.from = this.randomFocus.from;
			this.tweenCameraFocus.to = this.randomFocus.to;
			this.tweenCameraFocus.duration = cmd.time;
			this.randomFocus.reverse = true;
			EventDelegate.Set (this.tweenCameraFocus.onFinished, OnFinishedFade);
			this.cameraFocus.enabled = true;
			this.tweenCameraFocus.ResetToBeginning ();
			this.tweenCameraFocus.PlayForward ();
		}
		return true;
	}

	/// <summary>
	/// Forward plays from 0 to 1; backward plays from the current value to 0. A "to" argument
	/// overrides either target. With "range", keepRange.x takes the target and keepRange.y the
	/// parsed range.
	/// </summary>
	private bool FadeAnimation(bool forward, StoryData.Command cmd) {
		if (forward) {
			this.tweenCameraFocus.value = 0.0f;
			this.tweenCameraFocus.from = 0.0f;
			this.tweenCameraFocus.to = 1.0f;
		} else {
			this.tweenCameraFocus.from = this.tweenCameraFocus.value;
			this.tweenCameraFocus.to = 0.0f;
		}
		if (cmd.args.ContainsKey ("to")) {
			this.tweenCameraFocus.to = float.Parse (cmd.args ["to"], System.Globalization.CultureInfo.InvariantCulture);
		}
		this.keepFade = false;
		this.keepRange = Vector2.zero;
		if(cmd.args.ContainsKey ("range")) {
			this.keepRange.x = this.tweenCameraFocus.to;
			this.keepRange.y = float.Parse (cmd.args ["range"], System.Globalization.CultureInfo.InvariantCulture);
		}
		this.tweenCameraFocus.duration = cmd.time;
		this.tweenCameraFocus.onFinished.Clear ();
		EventDelegate.Set (this.tweenCameraFocus.onFinished, OnFinishedFade);
		this.tweenCameraFocus.ResetToBeginning ();
		this.tweenCameraFocus.PlayForward ();
		return true;
	}

	/// <summary>
	/// In random mode, each finished leg starts another one over the same from/to range. Legs
	/// alternate direction, and each duration is drawn from minTime to maxTime; min 0.5 and max 1.0
	/// give legs between 0.5 and 1 second. Outside random mode, a tween that ended on 20 leaves no
	/// blur, so the effect is disabled; any other end value keeps it on.
	/// </summary>
	private void OnFinishedFade() {
		if (this.randomFocus != null) {
			this.tweenCameraFocus.from = this.randomFocus.from;
			this.tweenCameraFocus.to = this.randomFocus.to;
			this.tweenCameraFocus.duration = UnityEngine.Random.Range (this.randomFocus.minTime, this.randomFocus.maxTime);
			if (this.randomFocus.reverse) {
				this.tweenCameraFocus.PlayReverse ();
			} else {
				this.tweenCameraFocus.PlayForward ();
			}
			this.randomFocus.reverse = !this.randomFocus.reverse;
		} else {
			if (this.tweenCameraFocus.to == 20.0f) {
				this.cameraFocus.enabled = false;
			}
		}
	}

	/// <summary>
	/// Disabling the tween component halts it. Clearing randomFocus stops OnFinishedFade from
	/// starting another leg.
	/// </summary>
	public void Stop() {
		this.tweenCameraFocus.enabled = false;
		this.randomFocus = null;
	}

	private void Update() {
	}
}
