/*
 * Tap marker that resets its scale, plays the touch1 or touch2 clip depending on btn, and hides
 * itself when the clip ends.
 */
using UnityEngine;

public class ClickMarkAnim : ClickMark {
	public Animation anim;

	public override void Show(bool btn = false) {
		base.transform.localScale = Vector3.one;
		gameObject.SetActive( true );

		ActiveAnimation act;
		if( btn ) {
			act = ActiveAnimation.Play( this.anim, "touch2", AnimationOrTween.Direction.Forward );
		} else {
			act = ActiveAnimation.Play( this.anim, "touch1", AnimationOrTween.Direction.Forward );
		}
		// NGUI's Set replaces any earlier finish handler, so repeated shows do not stack OnHide
		// calls.
		EventDelegate.Set( act.onFinished, OnHide );
	}

	public override void OnHide() {
		gameObject.SetActive( false );
	}
}
