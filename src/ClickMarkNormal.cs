/*
 * Tap marker that plays a fixed clip and hides when it ends. Each frame it also steps its listed
 * particle systems by hand, using unscaled time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClickMarkNormal : ClickMark {
	public Animation anim;
	public List<ParticleSystem> particles = new List<ParticleSystem>();

	static string animName = "TapEffect";
	public override void Show(bool btn = false) {
		base.transform.localScale = Vector3.one;
		gameObject.SetActive( true );

		ActiveAnimation act;
		act = ActiveAnimation.Play( this.anim, animName, AnimationOrTween.Direction.Forward );
		EventDelegate.Set( act.onFinished, OnHide );

		// パーティクルを一回更新
		foreach( ParticleSystem particle in particles ) {
			// The restart flag resets each system, so a reused marker begins its particles fresh.
			particle.Simulate( Time.unscaledDeltaTime, true, true );
		}
	}

	void Update() {
		// パーティクルを更新
		foreach( ParticleSystem particle in particles ) {
			// Unscaled time keeps the particles moving even when Time.timeScale is zero.
			particle.Simulate( Time.unscaledDeltaTime, true, false );
		}
	}

	public override void OnHide() {
		gameObject.SetActive( false );
	}
}
