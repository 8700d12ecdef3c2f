/*
 * Drives a Spine character on the detail screen: Init builds it only when the loader holds its
 * asset, and taps play a random action before returning to idle. For transformable characters, the
 * trans button runs TRANS_IN, TRANS_LOOP and TRANS_OUT as a chain of Complete callbacks while the
 * tween fades in and out. creator.trans changes only when the chain ends. is_busy blocks action
 * taps while the chain runs, and is_trans holds the target form.
 */
using UnityEngine;
using System;
using Spine;

public class CharacterDetailSpine : MonoBehaviour
{
	public SpineChara creator;
	public Commons.LongTap transBtn;
	public TweenAlpha tween;
	[HideInInspector] public bool isRunning;

	private bool enable_trans;
	private bool is_trans;
	private bool is_busy;

	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		enable_trans = data.is_trans;
		transBtn.gameObject.SetActive(enable_trans);
		// Without the char/<mid> asset nothing is created, but the trans button visibility is
		// still set.
		if (!loader.assetNames.Contains("char/" + data.mid)) { return; }

		gameObject.GetComponent<BoxCollider>().enabled = true;
		creator.SetAsset("char", data.mid, "motion");
		creator.LoadAsset(loader);
		creator.Create(string.Empty);
		creator.SetAnimation(CHRANIM.IDLE, true);
		is_trans = false;
		creator.trans = is_trans;
	}

	void OnEnable()
	{
		creator.SetAnimation(CHRANIM.IDLE, true);
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
		tween.gameObject.SetActive(false);
		if (active) {
			creator.trans = is_trans;
			creator.SetAnimation(CHRANIM.IDLE, true);
		}
	}

	public void OnClick()
	{
		if (is_busy) { return; }
		// There is an even chance of ARIA or ATTACK, and IDLE is queued to loop after either.
		if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) {
			creator.SetAnimation(CHRANIM.ARIA, false);
		} else {
			creator.SetAnimation(CHRANIM.ATTACK, false);
		}
		creator.AddAnimation(CHRANIM.IDLE, true);
	}

	public void OnTransClick()
	{
		// is_busy is cleared on every trans tap, so tapping mid-chain starts the sequence again.
		is_busy = false;
		if (!enable_trans) { return; }

		// When Contains reports no TRANS_IN motion, the form flips at once with no animation.
		if (creator.Contains(CHRANIM.TRANS_IN, false, is_trans)) {
			is_trans = !is_trans;
			is_busy = true;
			var entry = creator.SetAnimation(CHRANIM.TRANS_IN, false);
			// A null entry leaves nothing to wait for, so the next step runs immediately.
			if (entry != null) {
				entry.Complete += OnCompleteTransIn;
			} else {
				OnCompleteTransIn(null, 0, 0);
			}
		} else {
			is_trans = !is_trans;
			OnCompleteTransEnd(null, 0, 0);
		}
	}

	void OnCompleteTransIn(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		var entry = creator.SetAnimation(CHRANIM.TRANS_LOOP, false);
		if (entry != null) {
			entry.Complete += OnCompleteTransLoop;
			tween.gameObject.SetActive(true);
			tween.from = 0.0f;
			tween.to = 1.0f;
			tween.duration = 0.4f;
			tween.ResetToBeginning();
			tween.PlayForward();
		} else {
			OnCompleteTransLoop(null, 0, 0);
		}
	}

	void OnCompleteTransLoop(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		var entry = creator.SetAnimation(CHRANIM.TRANS_OUT, false);
		if (entry != null) {
			entry.Complete += OnCompleteTransEnd;
			tween.from = 1.0f;
			tween.to = 0.0f;
			tween.duration = 0.4f;
			tween.ResetToBeginning();
			tween.PlayForward();
		} else {
			OnCompleteTransEnd(null, 0, 0);
		}
	}

	/// <summary>
	/// The new form takes effect only here, after the fade; then idle resumes and action taps work
	/// again.
	/// </summary>
	void OnCompleteTransEnd(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		tween.gameObject.SetActive(false);
		is_busy = false;
		creator.trans = is_trans;
		creator.SetAnimation(CHRANIM.IDLE, true);
	}
}
