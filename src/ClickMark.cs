/*
 * Activates a tap marker and replays every attached UITweener from the beginning; hiding
 * deactivates it.
 */
using UnityEngine;

public class ClickMark : MonoBehaviour {
	public virtual void Show(bool btn = false) {
		gameObject.SetActive( true );

		foreach( UITweener comp in base.GetComponents<UITweener>() ) {
			comp.ResetToBeginning();
			comp.PlayForward();
		}
	}

	public virtual void OnHide() {
		gameObject.SetActive( false );
	}
}
