/*
 * Plays Spine effects and keeps a static registry of effect assets grouped by kind. AddAssets
 * clears every group and registers what a battle needs, queueing each asset on the loader. That
 * covers every character's dead motion, each action's target, aria and area effects, and one fixed
 * aura, awake, cursor and target asset. LoadAssetAll later loads everything registered. Instance
 * methods look up an id in one group and give up if it is missing or not enabled. Otherwise they
 * activate the object, build the Spine object and start an animation, deactivating the object if
 * that throws. The registry is static, so all instances share it and its contents stay until the
 * next Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class EffectAnimation : SpineUtility
{
    #region アセットデータ

    public static Dictionary<string, SpineAsset> effect = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> aria = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> area = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> aura = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> awake = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> cursor = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> target = new Dictionary<string, SpineAsset>();
    public static Dictionary<string, SpineAsset> dead = new Dictionary<string, SpineAsset>();

    /// <summary>
    /// Holds all eight groups so Clear and LoadAssetAll reach each one. A new group must be added
    /// here as well.
    /// </summary>
    private static List<Dictionary<string, SpineAsset>> spineAssets = new List<Dictionary<string, SpineAsset>>()
    {
        effect, aria, area, aura, awake, cursor, target, dead,
    };

    #endregion

    #region Method

    #region アセットにスパインデータを登録

    public static SpineAsset AddEffectAsset(string id)
    {
        return AddAsset(effect, "effect/", id, "effect");
    }

    public static SpineAsset AddAriaAsset(string id)
    {
        return AddAsset(aria, "aria/", id, "effect");
    }

    public static SpineAsset AddAreaAsset(string id)
    {
        return AddAsset(area, "area/", id, "effect");
    }

    public static SpineAsset AddAuraAsset(string id)
    {
        return AddAsset(aura, "aura/", id, "effect");
    }

    public static SpineAsset AddAwakeAsset(string id)
    {
        return AddAsset(awake, "awake/", id, "effect");
    }
	public static SpineAsset AddDeadAsset(string id)
	{
		return AddAsset(dead, "dead/", id, "effect");
	}

	public static SpineAsset AddCursorAsset()
	{
		return AddAsset(cursor, "common/cursor_", "1", "cursor");
	}

	public static SpineAsset AddTargetAsset()
	{
		return AddAsset(target, "common/target_", "1", "target");
	}

	public static void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
		// Clears first, so only this battle's assets stay registered.
		Clear();
		
		foreach (var prm in direct.players.Values)
		{
			// The dead motion value, as text, is the dictionary key. Characters with the same
			// motion share one entry, because AddAsset returns the existing asset.
			loader.Add(AddDeadAsset(prm.deadmotion.ToString()).assetName);
		}
		foreach (var prm in direct.enemies.Values)
		{
			loader.Add(AddDeadAsset(prm.deadmotion.ToString()).assetName);
		}

		foreach (var action in direct.actions)
		{
			foreach (var prm in action.prms)
			{
				foreach (var target in prm.target)
				{
					// Target effects with a null or empty spine name are skipped.
					if (!string.IsNullOrEmpty(target.effect.spine))
					{
						loader.Add(AddEffectAsset(target.effect.spine).assetName);
					}
				}
			}

			// An aria asset needs a non-null effect whose id is not 0. An area asset needs both
			// area_effect and area_anim non-zero, and it is keyed by area_anim.
			if (action.effect != null && action.effect.id != 0)
			{
				loader.Add(AddAriaAsset(action.effect.id.ToString()).assetName);
			}

			if (action.area_effect != 0 && action.area_anim != 0)
			{
				loader.Add(AddAreaAsset(action.area_anim.ToString()).assetName);
			}
		}

		//常に呼び出されるエフェクト、オーラとかカーソルとか
		loader.Add(AddAuraAsset("1").assetName);
		loader.Add(AddAwakeAsset("4").assetName);
		loader.Add(AddCursorAsset().assetName);
		loader.Add(AddTargetAsset().assetName);
	}

	#endregion

	#region アセットの破棄

	public static void Clear()
	{
		foreach (var asset in spineAssets)
		{
			asset.Clear();
		}
	}

	#endregion

	#region 読み込み

	public static void LoadAssetAll(AssetBundleLoader loader)
	{
		foreach (var asset in spineAssets)
		{
			Load(asset, loader);
		}
	}

	#endregion

	public static SpineAsset AddAsset(Dictionary<string, SpineAsset> assets, string name, string id, string objname)
	{
		SpineAsset asset;
		// For an id already present, the first registration's asset is returned unchanged, along
		// with its name and objname.
		if (!assets.TryGetValue(id, out asset))
		{
			asset = new SpineAsset(name, id, objname);
			assets.Add(id, asset);
		}
		return asset;
	}

	private static void Load(Dictionary<string, SpineAsset> assets, AssetBundleLoader loader)
    {
		foreach (var asset in assets)
		{
			// This call resolves to the single-asset Load inherited from SpineUtility, not to this
			// overload.
			Load(asset.Value, loader);
		}
	}

	#endregion

	#region エフェクト再生

	public void Stop()
    {
        Reset();
        gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Builds the asset and replaces the current animation with anim, or with normal when anim is
	/// null. OnComplete is attached so a one-shot effect hides itself when it ends.
	/// </summary>
	TrackEntry SetMotion(Dictionary<string, SpineAsset> assets, bool flip, string id, int skin, bool loop, string anim = null)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset))
			return null;

		if (!asset.enable)
			return null;

		TrackEntry record = null;
		try
		{
			gameObject.SetActive(true);
			Create(asset);
			FlipX = flip;
			record = SetAnimation(anim != null ? anim : "normal", loop);
			record.Complete += OnComplete;
		}
		catch (Exception)
		{
			gameObject.SetActive(false);
			return null;
		}


		return record;
		
	}
	/// <summary>
	/// Unlike SetMotion, builds the Spine object only if none exists yet, and applies flip only in
	/// that case. It then appends anim with AddAnimation instead of replacing the current clip, and
	/// attaches no completion handler.
	/// </summary>
	public TrackEntry AddMotion(Dictionary<string, SpineAsset> assets, bool flip, string id, int skin, bool loop, string anim = null)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset))
			return null;

		if (!asset.enable)
			return null;

		TrackEntry record = null;
		try
		{
			gameObject.SetActive(true);
			if(!created) {
				Create(asset);
				FlipX = flip;
			}
			
			record = AddAnimation(anim != null ? anim : "normal", loop, 0);
		}
		catch (Exception)
		{
			gameObject.SetActive(false);
			return null;
		}


		return record;
		
	}

	public TrackEntry SetEffect(bool flip, string id, int skin, string anim = null, bool loop = false)
	{
		return SetMotion(effect, flip, id, skin, loop, anim);
	}

	public TrackEntry SetAria(bool flip, string id, int skin, string anim, bool loop = false)
	{
		return SetMotion(aria, flip, id.ToString(), skin, loop, anim);
	}
	public TrackEntry AddAria(bool flip, string id, int skin, string anim, bool loop = false)
	{
		return AddMotion(aria, flip, id.ToString(), skin, loop, anim);
	}



	public TrackEntry SetArea(bool flip, int id, int skin, string anim, bool loop = false)
	{
		// The int id becomes a string key, matching how AddAssets registers area_anim.
		return SetMotion(area, flip, id.ToString(), skin, loop, anim);
	}

	private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Looks at track 0. If nothing is queued after the current entry, the object stays active
		// only when that entry loops, so a finished one-shot hides the effect. With no current
		// entry the object is hidden.
		var record = state.GetCurrent(0);
		if (record != null)
		{
			if (record.next == null)
			{
				gameObject.SetActive(record.loop);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	#endregion

	/// <summary>
	/// Builds the Spine object without starting an animation. Returns false when the id is missing,
	/// the asset is disabled or creation throws.
	/// </summary>
	bool CreateEffect(Dictionary<string, SpineAsset> assets, string id)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset))
			return false;

		if (!asset.enable)
			return false;

		try
		{
			gameObject.SetActive(true);
			Create(asset);
		}
		catch (Exception)
		{
			gameObject.SetActive(false);
			return false;
		}

		return true;
	}

	#region 一人しか再生しないエフェクト用

	public bool CreateEffect(string id)
	{
		return CreateEffect(effect, id);
	}

	public bool CreateAria(string id)
	{
		return CreateEffect(aria, id);
	}

	public bool CreateArea(string id)
	{
		return CreateEffect(area, id);
	}

	public bool CreateAura(string id)
	{
		return CreateEffect(aura, id);
	}

	public bool CreateAwake(string id)
	{
		return CreateEffect(awake, id);
	}

    public TrackEntry PlayAura(string id = "1", string level = "1")
    {
        try
        {
            SpineAsset asset;
            if (!aura.TryGetValue(id, out asset))
                return null;

            if (!asset.enable)
                return null;

            gameObject.SetActive(true);
            Create(asset);
            FlipX = false;
            // Plays at a random speed between 0.9 and 1.1. The level argument is used as the
            // looping animation's name.
            timeScale = UnityEngine.Random.Range(0.9f, 1.1f);
            return SetAnimation(level, true);
        }
        catch (Exception)
        { }

        return null;
    }

	public TrackEntry PlayAwake(string id = "1", string level = "1")
	{
		try
		{
			SpineAsset asset;
			if (!awake.TryGetValue(id, out asset))
				return null;

			if (!asset.enable)
				return null;

			gameObject.SetActive(true);
			Create(asset);
			FlipX = false;
			timeScale = UnityEngine.Random.Range(0.9f, 1.1f);
			// Always plays the looping animation n, whatever level is passed.
			return SetAnimation("n", true);
		}
		catch (Exception)
		{ }

		return null;
	}
	
	public bool PlayCursor(string animName = "loop", string id = "1")
	{
		try
		{
			// The Spine object is built only on the first successful call. Later calls only
			// restart the named looping animation, so id has no effect once it exists.
			if (!created)
			{
				SpineAsset asset;
				if (!cursor.TryGetValue(id, out asset))
					return false;

				if (!asset.enable)
					return false;

				gameObject.SetActive(true);
				Create(asset);
				FlipX = false;
			}

			SetAnimation(animName, true);

			return true;
		}
		catch (Exception)
		{ }

		return false;
	}

	public bool PlayTarget( string id = "1")
	{
		try
		{
			if (!created)
			{
				SpineAsset asset;
				if (!target.TryGetValue(id, out asset))
					return false;

				if (!asset.enable)
					return false;

				gameObject.SetActive(true);
				Create(asset);
				FlipX = false;
			}

			SetAnimation("loop", true);

			return true;
		}
		catch (Exception)
		{ }

		return false;
	}

	public bool PlayDead(string id)
	{
		SpineAsset asset;
		if (!dead.TryGetValue(id, out asset))
			return false;

		if (!asset.enable)
			return false;

		TrackEntry record = null;
		try
		{
			gameObject.SetActive(true);
			Create(asset);
			FlipX = false;
			// Plays deadeffect once. OnComplete then hides the object when the clip ends.
			record = SetAnimation("deadeffect", false);
			record.Complete += OnComplete;
		}
		catch (Exception)
		{
			gameObject.SetActive(false);
		}


		return false;
	}

	#endregion
}
