/*
 * Tap marker for buttons that resets its scale, plays its single clip, and deactivates itself when
 * the clip finishes.
 */
using UnityEngine;

public class ClickMarkButton : ClickMark {
	public Animation anim;

	static string animName = "TapEffect2";
	public override void Show(bool btn = false) {
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive( true );

		// Stopping first rewinds the clip, so a quick second tap restarts it.
		anim.Stop( animName );

		ActiveAnimation act;
		act = ActiveAnimation.Play( this.anim, animName, AnimationOrTween.Direction.Forward );
		EventDelegate.Set( act.onFinished, OnHide );
	}

	public override void OnHide() {
		gameObject.SetActive( false );
	}
}
