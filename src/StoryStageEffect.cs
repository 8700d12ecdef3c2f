/*
 * Plays full-screen story effects from script commands: a flash, a screen shake, a color fill, an
 * alpha fade, a sliding wipe and a one-shot Spine animation. inProgress is set while a timed
 * effect runs and cleared by that effect's completion callback, so IsProgress lets the script
 * runner wait. Fill, fade and wipe all share the mask sprite's color. Fade-in and wipe-in keep the
 * color left by an earlier effect unless the command gives one. Init must supply the scenario
 * before SpineEffect runs, because the spine data is looked up there.
 */
using System;
using System.Linq;
using UnityEngine;

public class StoryStageEffect : MonoBehaviour {

	[SerializeField]
	private UISprite maskSprite = null;
	[SerializeField]
	private TweenAlpha maskTweenAlpha = null;
	[SerializeField]
	private TweenPosition maskTweenPos = null;
	[SerializeField]
	private UISprite flashMaskSprite = null;
	[SerializeField]
	private TweenAlpha flashMaskTweenAlpha = null;
	[SerializeField]
	private Animation shakeAnim = null;
	[SerializeField]
	private SpineUtility effectSpine = null;

	/// <summary>
	/// Duration in seconds used whenever a command's time is 0.
	/// </summary>
	float defaultTime = 1.0f;
	/// <summary>
	/// inTime, peakTime and outTime hold the current flash's phase lengths; each Flash call
	/// recomputes them.
	/// </summary>
	float inTime = 0.3f;
	float peakTime = 0.1f;
	float outTime = 0.6f;
	bool inProgress = false;
	StoryData.Scenario scenario = null;

	public bool IsProgress() {
		return this.inProgress;
	}

	public void Init(StoryData.Scenario sc) {
		this.scenario = sc;
	}

	public void Flash(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		flashMaskSprite.color = cmd.GetColorOption (Color.white);
		flashMaskTweenAlpha.gameObject.SetActive (true);
		EventDelegate.Set (flashMaskTweenAlpha.onFinished, OnFinishedFlash);

		// The flash splits its time 30/10/60. For example, time 2 gives 0.6 s of fade in, 0.2 s of
		// hold and 1.2 s of fade out.
		float time = cmd.time != 0 ? cmd.time : defaultTime;
		this.inTime = time * 0.3f;
		this.peakTime = time * 0.1f;
		this.outTime = time * 0.6f;
		this.inProgress = true;
		flashMaskTweenAlpha.duration = this.inTime;
		flashMaskTweenAlpha.PlayForward ();
		flashMaskTweenAlpha.ResetToBeginning ();
	}

	public void OnFinishedFlash() {
		// Invoke finds the method by its name string, so renaming OnDelayFinishedFlash breaks the
		// hold step without a compile error. The mask holds at full alpha for peakTime.
		Invoke ("OnDelayFinishedFlash", this.peakTime);
	}
	public void OnDelayFinishedFlash() {
		// The finish handler is swapped so the reverse play ends the flash instead of scheduling
		// another hold.
		EventDelegate.Set(flashMaskTweenAlpha.onFinished, OnEndMaskEffect);
		flashMaskTweenAlpha.duration = this.outTime;
		flashMaskTweenAlpha.PlayReverse ();
	}
	public void OnEndMaskEffect() {
		flashMaskTweenAlpha.gameObject.SetActive (false);
		this.inProgress = false;
	}

	/// <summary>
	/// Loops the shake clip and stops it after the command time (1 s by default). OnEndShake is
	/// called through Invoke by name.
	/// </summary>
	public void Shake(StoryData.Command cmd) {
		this.inProgress = true;
		shakeAnim.Rewind ();
		shakeAnim.clip.wrapMode = WrapMode.Loop;
		shakeAnim.Play ();
		float time = cmd.time != 0 ? cmd.time : defaultTime;
		Invoke ("OnEndShake", time);
	}
	public void OnEndShake() {
		shakeAnim.Stop ();
		// Stopping the animation leaves the transform where the last frame put it, so it is moved
		// back to the origin.
		this.gameObject.transform.localPosition = Vector3.zero;
		this.inProgress = false;
	}

	// 指定色で埋める
	public void Fill(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		maskSprite.color = cmd.GetColorOption(Color.black);
		// Shows the mask at once with no tween and leaves inProgress alone, so there is nothing to
		// wait for.
		this.maskSprite.gameObject.SetActive (true);
	}

	// 指定色でフェードアウト
	public void FadeOut(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		this.inProgress = true;
		// Black is used when the command gives no color.
		maskSprite.color = cmd.GetColorOption(Color.black);
		// The alpha tween's object is moved back to the origin before it is shown.
		this.maskTweenAlpha.gameObject.transform.localPosition = Vector3.zero;
		this.maskTweenAlpha.gameObject.SetActive (true);
		// OnEndOut only clears inProgress and leaves the mask covering the screen until a fade-in
		// or wipe-in.
		EventDelegate.Set (this.maskTweenAlpha.onFinished, OnEndOut);
		this.maskTweenAlpha.duration = cmd.time != 0 ? cmd.time : defaultTime;
		this.maskTweenAlpha.PlayForward ();
		this.maskTweenAlpha.ResetToBeginning ();
	}

	// フェードイン
	public void FadeIn(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		this.inProgress = true;
		// Without a color option the mask keeps its current color, so it fades from whatever the
		// earlier effect used.
		maskSprite.color = cmd.GetColorOption(maskSprite.color);
		EventDelegate.Set (this.maskTweenAlpha.onFinished, OnEndIn);
		this.maskTweenAlpha.duration = cmd.time != 0 ? cmd.time : defaultTime;
		// Playing the alpha tween backward reveals the scene. OnEndIn then hides the alpha tween's
		// object.
		this.maskTweenAlpha.PlayReverse ();
	}

	public void WipeOut(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		this.inProgress = true;
		maskSprite.color = cmd.GetColorOption(Color.black);
		// rev=1 flips the starting side. dir=v slides vertically by 1136; otherwise the slide is
		// horizontal by 642. For example, dir v with rev 1 starts at (0, -1136) and slides to the
		// center.
		float sign = cmd.GetArgs ("rev", String.Empty) == "1" ? -1 : 1;
		if(cmd.GetArgs ("dir", String.Empty) == "v") {
			this.maskTweenPos.from = new Vector3 (0, 1136 * sign, 0.0f);
		} else {
			this.maskTweenPos.from = new Vector3 (642 * sign, 0, 0.0f);
		}
		this.maskTweenPos.to = Vector3.zero;
		this.maskTweenPos.gameObject.transform.localPosition = this.maskTweenPos.from;
		this.maskTweenPos.gameObject.SetActive (true);
		EventDelegate.Set (this.maskTweenPos.onFinished, OnEndOut);
		this.maskTweenPos.duration = cmd.time != 0 ? cmd.time : defaultTime;
		this.maskTweenPos.PlayForward ();
		this.maskTweenPos.ResetToBeginning ();
	}

	// フェードイン
	public void WipeIn(StoryData.Command cmd) {
		// マスクスプライトにパラメータ設定
		this.inProgress = true;
		maskSprite.color = cmd.GetColorOption(maskSprite.color);
		float sign = cmd.GetArgs ("rev", String.Empty) == "1" ? -1 : 1;
		if(cmd.GetArgs ("dir", String.Empty) == "v") {
			// This is the mirror of WipeOut: the mask slides from the center out to the side that
			// the same rev and dir rules pick.
			this.maskTweenPos.to = new Vector3 (0, 1136 * sign, 0.0f);
		} else {
			this.maskTweenPos.to = new Vector3 (642 * sign, 0, 0.0f);
		}
		this.maskTweenPos.from = Vector3.zero;
		this.maskTweenPos.gameObject.transform.localPosition = this.maskTweenPos.from;
		this.maskTweenPos.gameObject.SetActive (true);
		EventDelegate.Set (this.maskTweenPos.onFinished, OnEndIn);
		this.maskTweenPos.duration = cmd.time != 0 ? cmd.time : defaultTime;
		this.maskTweenPos.PlayForward ();
		this.maskTweenPos.ResetToBeginning ();
	}


	private void OnEndOut() {
		inProgress = false;
	}

	private void OnEndIn() {
		this.maskTweenAlpha.gameObject.SetActive (false);
		inProgress = false;
	}

	public void SpineEffect(StoryData.Command cmd) {
		// An unknown target returns without setting inProgress, so the script does not wait.
		StoryData.Spine spine = this.scenario.GetSpine (cmd.target);
		if (spine == null) {
			return;
		}
		this.effectSpine.Create (spine.spineAsset);
		this.effectSpine.FlipX = cmd.args.ContainsKey ("flip") && cmd.args ["flip"] == "1";
		this.effectSpine.renderer.sortingLayerName = "Stage";
		this.effectSpine.sortingOrder = 110;
		this.effectSpine.gameObject.transform.localPosition = new Vector3 (cmd.pos.x, cmd.pos.y, 0.0f);
		this.effectSpine.gameObject.SetActive (true);
		// A scale of 0 means unset and becomes 1.
		float scale = cmd.scale != 0 ? cmd.scale : 1.0f;
		this.effectSpine.gameObject.transform.localScale = new Vector3 (scale, scale, 1.0f);
		this.effectSpine.gameObject.transform.localPosition = new Vector3 (cmd.pos.x, cmd.pos.y, 0.0f);

		Spine.TrackEntry entry = null;
		string anim = null;
		// The first animation replaces the track, and later ones queue after it with no delay.
		// entry ends up as the last queued animation, so the completion handler runs after the
		// whole sequence.
		foreach (string a in cmd.anims) {
			if (anim == null) {
				anim = a;
				entry = this.effectSpine.SetAnimation (a, false);
			} else {
				entry = this.effectSpine.AddAnimation (a, false, 0);
			}
		}
		// With no animations listed, no handler is attached and inProgress stays as it was.
		if (entry != null) {
			entry.Complete += OnFinishedSpineEffect;
			this.inProgress = true;
		}
	}

	/// <summary>
	/// Hides the effect object and releases the wait once the last animation completes.
	/// </summary>
	public void OnFinishedSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount) {
		this.effectSpine.gameObject.SetActive (false);
		this.inProgress = false;
	}
}
