/*
 * Plays a Spine class-up animation with an optional jingle and a rank image, then reports
 * completion through onFinished. AddAssets must run first to queue the animation bundle and, when
 * the action lists sounds, the first sound; OnLoadAssets then takes the skeleton, jingle and rank
 * texture from the same loader, and Play starts the animation. Completion comes from the
 * animation's Complete event, from a tap, or at once when no track is created, and enableNextTap
 * lets only the first of these call onFinished after each Play.
 */
using UnityEngine;

public class ColosseumShinouClassup : MonoBehaviour
{
	public delegate void OnEventCallback();
	public OnEventCallback onFinished;

	[SerializeField] private SpineUtility spine;
	[SerializeField] private UITexture texture;

	private SpineUtility.SpineAsset spineAsset;
	private bool enableNextTap = false;
	private AudioClip jingle = null;
	private string seid = null;

	public void AddAssets(AssetBundleLoader loader, ColosseumResult.Action action)
	{
		if (action.seids.Count > 0)
		{
			// Only the first sound id is used; any later entries are ignored.
			seid = action.seids[0];
		}
		else
		{
			seid = null;
		}
		loader.Add(action.assetName);
		if (!string.IsNullOrEmpty(seid))
		{
			loader.Add("se/" + seid);
		}
	}

	public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.Action action)
	{
		var spineAssetDirect = new SpineUtility.SpineAssetDirect(action.assetName, action.objName);
		spineAsset = SpineUtility.Load(spineAssetDirect, loader);
		if (!string.IsNullOrEmpty(seid))
		{
			jingle = loader.LoadObject(string.Format("se/{0}", seid), seid) as AudioClip;
		}
		else
		{
			jingle = null;
		}

		texture.mainTexture = loader.LoadObject("colosseum/shinou/rank", action.evgname + ".png") as Texture2D;
		if (texture.mainTexture != null)
		{
			texture.MakePixelPerfect();
		}
	}

	public void Play(ColosseumResult.Action action)
	{
		enableNextTap = true;
		gameObject.SetActive(true);
		spine.Create(spineAsset, string.Empty);
		var track = spine.SetAnimation(action.anim);
		if (track != null)
		{
			track.Event += OnSpineEvent;
			track.Complete += OnComplete;
			if (jingle != null)
			{
				SoundManager.instance.PlayJingle(jingle);
			}
		}
		else
		{
			// With no animation track there is nothing to wait for, so completion is reported
			// straight away.
			OnComplete(null, 0, 0);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnClick()
	{
		if (enableNextTap)
		{
			OnComplete(null, 0, 0);
		}
	}

	private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.ToString() == "UI_in")
		{
			texture.gameObject.SetActive(true);
		}
	}
	
	private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// A tap and the animation's end can both arrive; this guard lets only the first one call
		// onFinished.
		if (!enableNextTap)
		{
			return;
		}
		enableNextTap = false;
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
