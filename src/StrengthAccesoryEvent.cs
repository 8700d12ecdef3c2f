/*
 * Passes sound requests from any instance to every subscriber of one static event.
 * StrengthAccesory listens and forwards each ID to its callbacks.
 */
using UnityEngine;

public class StrengthAccesoryEvent : MonoBehaviour {

	public delegate void SendEventDelegate( StrengthAccesory.EventType e, int soundID = 0 );
	public static event SendEventDelegate __sendEventDelegate;

	public void PlayBGM( int soundID ) {
		if ( __sendEventDelegate != null ) {
			__sendEventDelegate( StrengthAccesory.EventType.PlayBGM, soundID );
		}
	}

	public void PlaySE( int soundID ) {
		if ( __sendEventDelegate != null ) {
			__sendEventDelegate( StrengthAccesory.EventType.PlaySE, soundID );
		}
	}

}
