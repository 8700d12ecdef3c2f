/*
 * Maps character master ids to icon atlas bundles named "char_icon/char_icon_N" and loads the
 * UIAtlas from the prefab "CharIconN.prefab" inside each one. CharacterIconAsset binds one loader
 * and keeps a per-instance atlas cache keyed by bundle number. CharacterIconAssetStatic gives the
 * same lookup with an optional cache supplied by the caller. Callers queue bundles with the Add
 * methods, let the loader finish, then call LoadAtlas.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterIconAsset
{
	public AssetBundleLoader loader;

	Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public CharacterIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}

	public void AddLoadAll() {
		int characterTotal = DataManager.instance.CharacterTotalCount();
		// Rounds up in blocks of 100. For 250 characters: (249/100)+1 = 3, so bundles 1 to 3. For
		// zero characters, integer division truncates -1/100 to 0, giving one bundle.
		int icontTotal = ((characterTotal - 1) / 100) + 1;
		for (int i = 1; i <= icontTotal; i++)
		{
			loader.Add(AssetName(i));
		}
	} 

	public void AddLoadMasterId(long mid) {
		loader.Add(AssetName(AssetId(mid)));
	}

	public UIAtlas LoadAtlas(long mid) {
		UIAtlas atlas = null;
		int id = AssetId(mid);
		
		if (atlasCache.ContainsKey(id))
		{
			return atlasCache[id];
		}
		
		string name = string.Format("CharIcon{0}.prefab", id);
		var prefab = loader.LoadObject(AssetName(id), name) as GameObject;
		// A missing prefab returns null and is not cached, so a later call tries again.
		if (prefab == null)
		{
			return null;
		}
		
		// A prefab without UIAtlas caches null, and later calls return that null without
		// reloading.
		atlas = prefab.GetComponent<UIAtlas>();
		atlasCache.Add(id, atlas);
		
		return atlas;
	}

	public string GetSpriteName(long mid)
	{
		return CharacterIconAssetStatic.GetSpriteName(mid);
	}

	public int AssetId(long mid)
	{
		return CharacterIconAssetStatic.AssetId(mid);
	}
	
	public string AssetName(int assetId)
	{
		return CharacterIconAssetStatic.AssetName(assetId);
	}

	public void ClearCache()
	{
		atlasCache.Clear();
	}
}

public class CharacterIconAssetStatic
{
	public class AtlasCache
	{
		private Dictionary<int, UIAtlas> cache = new Dictionary<int, UIAtlas>();
		
		public void Add(int assetId, UIAtlas atlas)
		{
			// Dictionary.Add throws on a duplicate id, and the indexer throws when the id is
			// absent. LoadAtlas avoids both by checking Exists first.
			cache.Add(assetId, atlas);
		}
		public UIAtlas Get(int assetId)
		{
			return cache[assetId];
		}
		public bool Exists(int assetId)
		{
			return cache.ContainsKey(assetId);
		}
	}


	public static void AddLoadMasterId(AssetBundleLoader loader, int mid) {
		loader.Add(AssetName(AssetId(mid)));
	}

	public static UIAtlas LoadAtlas(AssetBundleLoader loader, int mid, AtlasCache cache = null)
	{
		UIAtlas atlas = null;
		int id = AssetId(mid);

		if (cache != null && cache.Exists(id))
		{
			return cache.Get(id);
		}
		
		string name = string.Format("CharIcon{0}.prefab", id);
		var prefab = loader.LoadObject(AssetName(id), name) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		
		atlas = prefab.GetComponent<UIAtlas>();
		if (cache != null)
		{
			cache.Add(id, atlas);
		}
		
		return atlas;
	}

	public static string GetSpriteName(long mid)
	{
		// Sprites are named by the decimal master id, so 1234 gives "1234".
		return mid.ToString();
	}

	/// <summary>
	/// Unknown ids and skill-type characters both map to bundle 1; every other character uses its
	/// icon field.
	/// </summary>
	public static int AssetId(long mid)
	{
		var chara = DataManager.instance.GetCharacter(mid);
		if(chara == null)
		{
			return 1;
		}

		if( chara.type == MasterData.Character.TYPE.SKILL)
		{
			return 1;
		}
		else
		{
			return chara.icon;
		}
	}
	
	public static string AssetName(int assetId)
	{
		return "char_icon/char_icon_" + assetId;
	}
}
