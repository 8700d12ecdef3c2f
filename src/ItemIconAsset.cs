/*
 * Maps an item's category and id to an icon asset bundle and a sprite name, and loads the bundle's
 * atlas through the shared loader. Atlases are cached by asset id, so icons that share a bundle
 * load it only once. AddLoadMasterId queues a bundle name on the loader, and LoadAtlas later loads
 * the prefab from that bundle.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemIconAsset
{
	public AssetBundleLoader loader;

	/// <summary>
	/// Keyed by asset id. Only successful loads are stored, so a failed load is tried again on the
	/// next request.
	/// </summary>
	private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

	public ItemIconAsset(AssetBundleLoader loader)
	{
		this.loader = loader;
	}

	public void AddLoadMasterId(BonusData.ITEMCATEGORY category, int type, int id)
	{
		loader.Add(AssetName(AssetId(category, type, id)));
	}

	public UIAtlas LoadAtlas(BonusData.ITEMCATEGORY category, int type, int id)
	{
		UIAtlas result = null;
		int num = AssetId(category, type, id);
		if (atlasCache.ContainsKey(num))
		{
			return atlasCache[num];
		}
		string path = $"ItemIcon{num}.prefab";
		GameObject gameObject = loader.LoadObject(AssetName(num), path) as GameObject;
		if (null != gameObject)
		{
			result = gameObject.GetComponent<UIAtlas>();
			atlasCache.Add(num, result);
		}
		return result;
	}

	public string GetSpriteName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		return GetItemAssetName(category, type, id);
	}

	public int AssetId(BonusData.ITEMCATEGORY category, int type, int id)
	{
		// GRAN, COIN, TITLE, CHATSTAMP and MULTISKILL all share bundle 1. ITEM uses the icon
		// number from the item's master data. A missing item logs an error and gives 0, and an
		// unknown category logs an error and gives 1.
		switch (category)
		{
		case BonusData.ITEMCATEGORY.GRAN:
		case BonusData.ITEMCATEGORY.COIN:
		case BonusData.ITEMCATEGORY.TITLE:
		case BonusData.ITEMCATEGORY.CHATSTAMP:
		case BonusData.ITEMCATEGORY.MULTISKILL:
			return 1;
		case BonusData.ITEMCATEGORY.ITEM:
		{
			MasterData.Item itemData = MonoSingleton<DataManager>.instance.getItemData(id);
			if (itemData != null)
			{
				return itemData.icon;
			}
			Debug.LogError(string.Format("Invalid or NoAssetData ItemId:{0}", id));
			return 0;
		}
		default:
			Debug.LogError(string.Format("Invalid Category:{0}", (int)category));
			return 1;
		}
	}

	public string AssetName(int assetId)
	{
		// For example, an asset id of 12 gives "item_icon/item_icon_12".
		return "item_icon/item_icon_" + assetId;
	}

	public static string GetItemAssetName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		// Categories not listed below give an empty string, which GetItemIllustAssetName turns
		// into null.
		string result = string.Empty;
		switch (category)
		{
		case BonusData.ITEMCATEGORY.GRAN:
			result = "gran";
			break;
		case BonusData.ITEMCATEGORY.COIN:
			result = "coin";
			break;
		case BonusData.ITEMCATEGORY.TITLE:
			result = "title";
			break;
		case BonusData.ITEMCATEGORY.CHATSTAMP:
			result = "chatstamp";
			break;
		case BonusData.ITEMCATEGORY.MULTISKILL:
			result = "multiskill";
			break;
		case BonusData.ITEMCATEGORY.ITEM:
			result = id.ToString();
			break;
		}
		return result;
	}

	public static string GetItemIllustAssetName(BonusData.ITEMCATEGORY category, int type, int id)
	{
		string itemAssetName = GetItemAssetName(category, type, id);
		if (string.IsNullOrEmpty(itemAssetName))
		{
			return null;
		}
		return "item_illust/" + itemAssetName;
	}

	/// <summary>
	/// Drops the cached atlas references, so the next LoadAtlas goes back to the loader.
	/// </summary>
	public void ClearCache()
	{
		atlasCache.Clear();
	}
}
