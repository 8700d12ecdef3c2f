using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A navi character (the "quest/navi/navi_char_" Spine) that pops up and plays its actions: a
/// motion with the voice that goes with it, then back to its idle loop.
/// </summary>
public class ColosseumNavi : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	[SerializeField]
	private SpineUtility chara;

	private int naviId;

	private List<ColosseumData.NaviAction> actions = new List<ColosseumData.NaviAction>();

	private Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();

	/// <summary>
	/// The loop LoadAssets started; each action returns to it.
	/// </summary>
	private string idleAnimation = "001";

	private int nextAction;

	/// <summary>
	/// The navi's renderer, whose sorting layer and order the screen sets.
	/// </summary>
	public MeshRenderer spine
	{
		get { return chara.renderer; }
	}

	private static string AssetName(int naviId)
	{
		return "quest/navi/navi_char_" + naviId;
	}

	/// <summary>
	/// Queues the navi's Spine and its actions' voices.
	/// </summary>
	public void AddAssets(AssetBundleLoader loader, int naviId, List<ColosseumData.NaviAction> actions)
	{
		SetParam(naviId, actions);
		loader.Add(AssetName(naviId));
		AddVoiceAssets(loader, this.actions);
	}

	public void SetParam(int naviId, List<ColosseumData.NaviAction> actions)
	{
		this.naviId = naviId;
		SetActions(actions);
	}

	/// <summary>
	/// Null leaves the navi without actions.
	/// </summary>
	public void SetActions(List<ColosseumData.NaviAction> actions)
	{
		this.actions = actions ?? new List<ColosseumData.NaviAction>();
		nextAction = 0;
	}

	public void AddVoiceAssets(AssetBundleLoader loader, List<ColosseumData.NaviAction> actions)
	{
		if (actions == null)
		{
			return;
		}
		foreach (var action in actions)
		{
			if (!string.IsNullOrEmpty(action.voice))
			{
				loader.Add("voice/" + action.voice);
			}
		}
	}

	/// <summary>
	/// Builds the Spine from the loaded bundle, looping the given animation, and takes the actions'
	/// voice clips.
	/// </summary>
	public void LoadAssets(AssetBundleLoader loader, string animation)
	{
		idleAnimation = animation;
		chara.Create(new SpineUtility.SpineAssetDirect(AssetName(naviId), "motion"), loader, 0.2f, animation);
		AddVoiceClips(loader, actions);
	}

	public void AddVoiceClips(AssetBundleLoader loader, List<ColosseumData.NaviAction> actions)
	{
		if (actions == null)
		{
			return;
		}
		foreach (var action in actions)
		{
			if (!string.IsNullOrEmpty(action.voice))
			{
				AddVoiceClip(action.voice, loader.LoadObject("voice/" + action.voice, action.voice) as AudioClip);
			}
		}
	}

	public void AddVoiceClip(string voice, AudioClip clip)
	{
		if (string.IsNullOrEmpty(voice))
		{
			return;
		}
		voiceClips[voice] = clip;
	}

	/// <summary>
	/// Plays the pop-up motion, then the idle loop; callback runs when the pop-up ends (at once
	/// when the skeleton has no pop-up motion).
	/// </summary>
	public void PlayPopup(OnFinishedCallback callback = null)
	{
		PlayMotion("PopUp", callback);
	}

	/// <summary>
	/// Plays the actions one after another, one per call, starting again after the last.
	/// </summary>
	public void PlayAction()
	{
		if (actions.Count == 0)
		{
			return;
		}
		var action = actions[nextAction % actions.Count];
		nextAction = (nextAction + 1) % actions.Count;
		PlaySingleAction(action);
	}

	public void PlayRandomAction()
	{
		if (actions.Count == 0)
		{
			return;
		}
		PlaySingleAction(actions[Random.Range(0, actions.Count)]);
	}

	/// <summary>
	/// Plays the action's voice and motion; callback runs when the motion ends.
	/// </summary>
	public void PlaySingleAction(ColosseumData.NaviAction action, OnFinishedCallback callback = null)
	{
		AudioClip clip;
		if (!string.IsNullOrEmpty(action.voice) && voiceClips.TryGetValue(action.voice, out clip) && clip != null)
		{
			MonoSingleton<SoundManager>.instance.PlayVoice(clip, null);
		}
		PlayMotion(action.anim, callback);
	}

	/// <summary>
	/// Stops the voice and returns to the idle loop.
	/// </summary>
	public void StopAction()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();
		chara.SetAnimation(idleAnimation, true);
	}

	private void PlayMotion(string motion, OnFinishedCallback callback)
	{
		Spine.TrackEntry entry = string.IsNullOrEmpty(motion) ? null : chara.SetAnimation(motion, false);
		if (entry == null)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		bool done = false;
		entry.Complete += (state, trackIndex, loopCount) =>
		{
			if (done)
			{
				return;
			}
			done = true;
			if (callback != null)
			{
				callback();
			}
		};
		chara.AddAnimation(idleAnimation, true);
	}
}
