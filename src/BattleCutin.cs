/*
 * Plays a Spine cut-in animation that shows one character's sprite during a battle action, then
 * reports back through a one-shot callback. AddAssets runs first: it adds an entry for each cut-in
 * character to the sprite map and queues the cut-in bundle. LoadAssetAll then builds the skeleton
 * asset from that loader. StartCutin stores the callback, puts the sprite into the skeleton and
 * plays the animation for the character's side. The callback fires at the "skill_start" event or
 * when the animation completes, whichever comes first.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;
public class BattleCutin : MonoBehaviour
{
	public delegate void CutinDelegate();

	public TweenAlpha _alpha;
	public SpineUtility _spine;
	CutinDelegate onFinished;
	SpineUtility.SpineAsset asset;

	public void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader, Dictionary<long, Sprite> sprites)
	{
		bool add = false;
		foreach (var act in direct.actions)
		{
			if (act.cutin != 0)
			{
				var chara = direct.GetActionParty(act);
				if (chara.mid != 0)
				{
					// The entry is added with a null value; StartCutin skips the animation for any
					// id that is still null when it runs.
					sprites[chara.mid] = null;
					add = true;
				}
			}
		}
		if (add)
		{
			loader.Add("cutin_motion/1");
		}
	}

	public void LoadAssetAll(AssetBundleLoader loader)
	{
		asset = new SpineUtility.SpineAssetDirect("cutin_motion/1", "skeleton");
		asset = SpineUtility.Load(asset, loader);
	}

	void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(e.ToString() == "skill_start")
		{
			Callback();
		}
	}

	void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		OnMoveOut();
	}


	public void StartCutin(Dictionary<long, Sprite> sprites, CutinDelegate sd, BattleCharacter bc, int cutinId)
	{
		onFinished = sd;
		Sprite sp = null;
		sprites.TryGetValue(bc.Data.mid, out sp);
		// A missing or null sprite ends the cut-in at once: the callback runs and the object is
		// never shown.
		if (sp == null)
		{
			Callback();
			return;
		}
		gameObject.SetActive(true);
		transform.localPosition = new Vector3(0, bc.transform.localPosition.y, 0);
		TrackEntry entry = null;
		_spine.sortingOrder = -1;
		_spine.Create(asset, string.Empty, null, -1);
		var slot = new SpriteAttachmentLoader(sp, Shader.Find("Spine/SkeletonGhost"));
		var rAttach = slot.NewRegionAttachment(null, sp.name, string.Empty);
		_spine.skeletonAnimation.skeleton.FindSlot("illust").Attachment = rAttach;
		_spine.skeletonAnimation.skeleton.FindSlot("illust_add").Attachment = rAttach;
		// For example, cutinId 3 plays "cutin_L_3" for a player and "cutin_R_3" for an enemy.
		string animeName = bc.is_player ? "cutin_L_" : "cutin_R_";
		entry = _spine.SetAnimation(animeName + cutinId.ToString(), false);
		if (entry != null)
		{
			entry.Event += OnSpineEvent;
			entry.Complete += OnSpineComplete;
		}
		else
		{
			OnMoveOut();
		}
	}

	void OnMoveIn()
	{
	}

	void OnInvoke()
	{
	}

	void OnMoveOut()
	{
		gameObject.SetActive(false);
		Callback();
		EndCutin();
	}

	public void EndCutin()
	{
		gameObject.SetActive(false);
		onFinished = null;
	}

	void Callback()
	{
		if (onFinished != null)
		{
			// The field is cleared before the call, so a later event or completion cannot run the
			// same callback a second time.
			var callback = onFinished;
			onFinished = null;
			callback();
		}
	}

}
