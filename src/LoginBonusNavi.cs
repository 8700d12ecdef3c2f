/*
 * Loads and drives a navigator character. AddAssets queues its spine and voice bundles and stores
 * their names, and Init, which must run after loading, builds the character and fetches the voice.
 * The remaining methods switch between idle, popup and speaking animations and play or stop the
 * voice.
 */
using UnityEngine;

public class LoginBonusNavi : MonoBehaviour
{
	private static int defaultVoiceID = 750;

	public SpineUtility creator;

	private string assetName;

	private string voiceName;

	private AudioClip voiceClip;

	private int voiceID;

	public void AddAssets(AssetBundleLoader loader, int naviId, int voice)
	{
		// A voice id of 0 falls back to the default.
		voiceID = ((voice != 0) ? voice : defaultVoiceID);
		assetName = "quest/navi/navi_char_" + naviId;
		loader.Add(assetName);
		voiceName = $"{naviId}_{voiceID}";
		loader.Add("voice/" + voiceName);
	}

	public void Init(AssetBundleLoader loader, int naviId)
	{
		SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(assetName, "motion");
		creator.Create(SpineUtility.Load(asset, loader), string.Empty);
		creator.defaultMix = 0.2f;
		creator.SetAnimation("001");
		// The as cast yields null for anything that is not an AudioClip, and PlayVoice and
		// StopVoice then do nothing.
		voiceClip = (loader.LoadObject("voice/" + voiceName, voiceName) as AudioClip);
	}

	public void PopupAnimation()
	{
		creator.SetAnimation("PopUp", loop: false);
		creator.AddAnimation("001", loop: true, 0f);
	}

	public void PlayVoice()
	{
		if (voiceClip != null)
		{
			MonoSingleton<SoundManager>.instance.PlayVoice(voiceClip);
		}
	}

	public void StopVoice()
	{
		if (voiceClip != null)
		{
			MonoSingleton<SoundManager>.instance.StopVoice();
		}
	}

	public void SpeakStart()
	{
		creator.SetAnimation("001_2");
	}

	public void SpeakFinish()
	{
		creator.SetAnimation("001");
	}
}
