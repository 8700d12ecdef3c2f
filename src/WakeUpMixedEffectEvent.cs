/*
 * Forwards play-sound calls as a shared static event, tagged as BGM or SE with the sound ID, for
 * any subscriber to handle.
 */
using UnityEngine;

/// <summary>
/// アニメーションのイベント発行
/// </summary>
public class WakeUpMixedEffectEvent : MonoBehaviour {

	public delegate void SendEventDelegate(WakeUpMixedEffect.EventType e, int soundID = 0);
	/// <summary>
	/// Static, so all instances share one subscriber list; with none subscribed, play calls do
	/// nothing.
	/// </summary>
	public static event SendEventDelegate __sendEventDelegate;
	
	///// SE&BGM /////
	
	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="soundID">再生するBGM(SoundConstant.SoundIDで指定)</param>
	public void PlayBGM(int soundID)
	{
		if(__sendEventDelegate != null){ __sendEventDelegate(WakeUpMixedEffect.EventType.PlayBGM, soundID); }
	}
	
	/// <summary>
	///  SE再生
	/// </summary>
	/// <param name="soundID">再生するSE(SoundConstant.SoundIDで指定)</param>
	public void PlaySE(int soundID)
	{
		if(__sendEventDelegate != null){ __sendEventDelegate(WakeUpMixedEffect.EventType.PlaySE, soundID); }
	}
}
