/*
 * Maps an equipment mid to the asset bundle and prefab that hold its plate atlas, then loads that
 * atlas. Results can be memoised per asset id in an AtlasCache that callers pass in and can share
 * between plates.
 */
using UnityEngine;

public class AccessaryPlateAsset
{
    public class AtlasCache
    {
        System.Collections.Generic.Dictionary<int, UIAtlas> cache = new System.Collections.Generic.Dictionary<int, UIAtlas>();
        public void Add(int assetId, UIAtlas atlas)
        {
            cache.Add(assetId, atlas);
        }
        public UIAtlas Get(int assetId)
        {
            // Throws for an unknown id, so callers check Exists first, as LoadAtlas does.
            return cache[assetId];
        }
        public bool Exists(int assetId)
        {
            return cache.ContainsKey(assetId);
        }
    }

    public static void AddLoadMasterId(AssetBundleLoader loader, int mid)
    {
        loader.Add(AssetName(AssetId(mid)));
    }

    public static UIAtlas LoadAtlas(AssetBundleLoader loader, int mid, AtlasCache cache = null)
    {
        UIAtlas atlas = null;
        var assetId = AssetId(mid);
        if (cache != null && cache.Exists(assetId))
        {
            return cache.Get(assetId);
        }
        var name = AssetName(assetId);
        // With master icon 12, this reads AccessaryPlate12.prefab from
        // accessory/plate/acce_plate_12.
        var prefabName = string.Format("AccessaryPlate{0}.prefab", assetId);
        var obj = loader.LoadObject(name, prefabName) as GameObject;
        if (obj == null)
        {
            return atlas;
        }
        atlas = obj.GetComponent<UIAtlas>();
        // A prefab without a UIAtlas component still caches null, so later calls for that asset id
        // return null without reloading.
        if (cache != null)
        {
            cache.Add(assetId, atlas);
        }
        return atlas;
    }

    public static string GetSpriteName(int mid)
    {
        return mid.ToString();
    }

    public static int AssetId(int mid)
    {
        var master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
        if (master == null)
        {
            // Unknown mids fall back to asset id 1.
            return 1;
        }
        return master.icon;
    }

    public static string AssetName(int assetId)
    {
        return "accessory/plate/acce_plate_" + assetId.ToString();
    }

}
