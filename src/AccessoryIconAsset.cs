/*
 * Resolves an equipment mid to its icon atlas bundle and loads the atlas through the loader it
 * holds. Loaded atlases stay in a per-instance cache keyed by asset id until ClearCache.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccessoryIconAsset
{
	public AssetBundleLoader loader;

	Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public AccessoryIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}
	
	public void AddLoadMasterId(long mid)
	{
		loader.Add(AssetName(AssetId(mid)));
	}
	
	public UIAtlas LoadAtlas(long mid)
	{
		UIAtlas atlas = null;
		int     atlasIdx  = AssetId(mid);
		if (atlasCache.ContainsKey(atlasIdx)) {
			return atlasCache[atlasIdx];
		}
		string name = AssetName(atlasIdx);
		// With master icon 7, this reads AccessoryIcon7.prefab from accessory/icon/acce_icon_7,
		// and unknown mids use asset id 1.
		string prefabName = string.Format("AccessoryIcon{0}.prefab", atlasIdx);
		var obj = loader.LoadObject(name, prefabName) as GameObject;
		if (obj == null) {
			return atlas;
		}
		atlas = obj.GetComponent<UIAtlas>();
		// Entries are added only after a cache miss, so Dictionary.Add never sees a duplicate key
		// here.
		atlasCache.Add(atlasIdx, atlas);
		
		return atlas;
	}
	
	public string GetSpriteName(long mid)
	{
		return mid.ToString();
	}
	
	public int AssetId(long mid)
	{
		var master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
		if (master == null) {
			return 1;
		}
		return master.icon;
	}
	
	public string AssetName(int assetId)
	{
		return "accessory/icon/acce_icon_" + assetId;
	}
	
	public void ClearCache()
	{
		atlasCache.Clear();
	}
}
