/*
 * Tap marker driven by a Spine skeleton. It resets the skeleton, plays touch1 or touch2 once
 * depending on btn, and hides when that track completes.
 */
using UnityEngine;
using Spine;

public class ClickMarkTouch : ClickMark {
	public override void Show(bool btn = false) {
		base.transform.localScale = Vector3.one;
		gameObject.SetActive( true );

		SpineUtility spine = base.GetComponent<SpineUtility>();
		spine.skeletonAnimation.Reset();

		string animationName = btn ? "touch2" : "touch1";
		var track = spine.SetAnimation( animationName, false );
		track.Complete += OnComplete;
	}

	public override void OnHide() {
		gameObject.SetActive( false );
	}

	void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		var track = state.GetCurrent( trackIndex );
		// Unsubscribing before hiding keeps handlers from piling up on the track across repeated
		// shows.
		track.Complete -= OnComplete;
		this.OnHide();
	}
}
