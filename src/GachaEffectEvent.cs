/*
 * Relays calls on any instance to every subscriber of one static event shared by all instances.
 * GachaEffect listens to it to advance its waiting stages and to forward sound IDs.
 */
using UnityEngine;
public class GachaEffectEvent : MonoBehaviour {

	public delegate void SendEventDelegate( GachaEffect.EventType e, int index = 0 );
	public static event SendEventDelegate __sendEventDelegate;

	public void SendEvent( GachaEffect.EventType e ) {
		if ( __sendEventDelegate != null ) {
			__sendEventDelegate( e );
		}
	}

	public void PlayBGM( int soundID ) {
		if ( __sendEventDelegate != null ) {
			__sendEventDelegate( GachaEffect.EventType.PlayBGM, soundID );
		}
	}

	public void PlaySE( int soundID ) {
		if ( __sendEventDelegate != null ) {
			__sendEventDelegate( GachaEffect.EventType.PlaySE, soundID );
		}
	}

}
