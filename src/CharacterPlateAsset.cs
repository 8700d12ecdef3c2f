/*
 * Finds the plate asset bundle for a character master id and loads that bundle's plate atlas. An
 * optional AtlasCache stores loaded atlases by asset id, so several characters that share a plate
 * load it only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterPlateAsset {
	public static void AddLoadMasterId(AssetBundleLoader loader, int mid) {
		// Queues the plate bundle on the loader. LoadAtlas reads the bundle from that loader
		// afterwards.
		loader.Add(AssetName(AssetId(mid)));
	}
	public static UIAtlas LoadAtlas(AssetBundleLoader loader, int mid, AtlasCache cache = null) {
		UIAtlas atlas = null;
		int assetId = AssetId(mid);
		if (cache != null && cache.Exists(assetId)) {
			return cache.Get(assetId);
		}

		string obj_name = string.Format("CharPlate{0}.prefab", assetId);
		var obj = loader.LoadObject(AssetName(assetId), obj_name) as GameObject;
		// A missing prefab returns null and is not cached, so the next call tries to load it
		// again.
		if (obj == null) {
			return atlas;
		}
		atlas = obj.GetComponent<UIAtlas>();
		if (cache != null) {
			cache.Add(assetId, atlas);
		}
		return atlas;
	}

	public static string GetSpriteName(int mid) {
		return mid.ToString();
	}
	/// <summary>
	/// Unknown ids and skill-type masters both map to plate 1. Example: a master whose plate is 3
	/// uses "char_plate/char_plate_3" and "CharPlate3.prefab".
	/// </summary>
	public static int AssetId(int mid) {
		MasterData.Character m = MonoSingleton<DataManager>.instance.GetCharacter(mid);
		if (m == null) {
			return 1;
		}
		if (m.type == MasterData.Character.TYPE.SKILL) {
			return 1;
		}
		return m.plate;
	}
	public static string AssetName(int assetId) {
		return "char_plate/char_plate_" + assetId;
	}

	public class AtlasCache {

		Dictionary<int, UIAtlas>  cache = new Dictionary<int, UIAtlas>();

		public AtlasCache() { }

		public void Add(int assetId, UIAtlas atlas) {
			cache.Add(assetId, atlas);
		}
		public UIAtlas Get(int assetId) {
			return cache[assetId];
		}
		public bool Exists(int assetId) {
			return cache.ContainsKey(assetId);
		}
	}
}
