using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Monster icon atlases, a hundred monsters to a bundle: queue the bundles a screen needs
/// (AddLoadMasterId), then take a monster's atlas once they are loaded (LoadAtlas).
/// </summary>
public class MonsterIconAsset
{
	public AssetBundleLoader loader;

	Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public MonsterIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}

	public void AddLoadMasterId(long mid)
	{
		loader.Add(AssetName(AssetId(mid)));
	}

	/// <summary>
	/// The atlas holding the monster's icon, or null when its bundle is not loaded.
	/// </summary>
	public UIAtlas LoadAtlas(long mid)
	{
		int id = AssetId(mid);
		UIAtlas atlas;
		if (atlasCache.TryGetValue(id, out atlas))
		{
			return atlas;
		}
		var prefab = loader.LoadObject(AssetName(id), string.Format("MonsterIcon{0}.prefab", id)) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		atlas = prefab.GetComponent<UIAtlas>();
		atlasCache.Add(id, atlas);
		return atlas;
	}

	public string GetSpriteName(long mid)
	{
		return mid.ToString();
	}

	/// <summary>
	/// mid 0 to 99 is bundle 1, 100 to 199 bundle 2, and so on.
	/// </summary>
	public int AssetId(long mid)
	{
		return (int)(mid / 100) + 1;
	}

	public string AssetName(int assetId)
	{
		return "monster_icon/monster_icon_" + assetId;
	}
}
