/*
 * Describes a bonus item read from a loosely typed dictionary and queues its icon for loading. The
 * constructor converts each present key through its string form and leaves absent keys at their
 * defaults. When given a Loaders, it registers the icon: cards go to the character icon asset,
 * equipment to the accessory asset and other categories to the item asset. Loaders bundles the
 * three icon assets, all built on one bundle loader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BonusData
{
	public class Item
	{
		public ITEMCATEGORY category;
		public int type;
		public long mid;
		public int num;
		public string name;
		public string comment;
		public int rarity;
		public int skillid;
		public int skill_rare;

		/// <summary>
		/// Stays NORMAL when the data has no open key.
		/// </summary>
		public ITEMOPEN open = ITEMOPEN.NORMAL;

		public bool announce_flg;//告知フラグ


		public Item () {
		}

		public Item(Loaders loaders, IDictionary<string, System.Object> data)
		{
			if (data != null)
			{
				System.Object obj;
				if (data.TryGetValue("category", out obj))
				{
					// Each value is parsed from its ToString text, so numeric and string payloads
					// both work; non-numeric text throws FormatException.
					this.category = (ITEMCATEGORY)(int.Parse(obj.ToString()));
				}
				if (data.TryGetValue("type", out obj))
				{
					this.type = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("mid", out obj))
				{
					this.mid = long.Parse(obj.ToString());
				}
				if (data.TryGetValue("num", out obj))
				{
					this.num = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("name", out obj))
				{
					this.name = obj.ToString();
				}
				if (data.TryGetValue("comment", out obj))
				{
					this.comment = obj.ToString();
				}
				if (data.TryGetValue("rarity", out obj))
				{
					this.rarity = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("open", out obj))
				{
					this.open = (ITEMOPEN)(int.Parse(obj.ToString()));
				}
				if (data.TryGetValue("skillid", out obj))
				{
					this.skillid = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("skill_rare", out obj))
				{
					this.skill_rare = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("announce_flg", out obj))
				{
					// Only the value 1 sets the flag; any other number leaves it false.
					this.announce_flg = int.Parse(obj.ToString()) == 1;
				}
			}
			if (loaders != null)
			{
				AddAssets(loaders);
			}
		}

		public void AddAssets(Loaders loaders)
		{
			if (this.category == ITEMCATEGORY.CARD){
				loaders.iconAsset.AddLoadMasterId(this.mid);
			}
			else if (this.category == ITEMCATEGORY.EQUIPMENT)
			{
				loaders.accsAsset.AddLoadMasterId(this.mid);
			}
			else if (loaders != null && loaders.itemAsset != null)
			{
				// Items that are neither cards nor equipment are keyed by category, type and mid
				// narrowed to int.
				loaders.itemAsset.AddLoadMasterId(this.category, this.type, (int)this.mid);
			}
		}
	}

	public class Loaders
	{
		public AssetBundleLoader loader;
		public CharacterIconAsset iconAsset;
		public AccessoryIconAsset accsAsset;
		public ItemIconAsset itemAsset;

		/// <summary>
		/// Leaves every asset null; ClearCache and AddAssets need the assets created by the
		/// constructor that takes a loader.
		/// </summary>
		public Loaders()
		{
			this.loader = null;
			this.iconAsset = null;
			this.accsAsset = null;
			this.itemAsset = null;
		}

		public Loaders(AssetBundleLoader baseLoader)
		{
			this.loader = baseLoader;
			this.iconAsset = new CharacterIconAsset(baseLoader);
			this.accsAsset = new AccessoryIconAsset(baseLoader);
			this.itemAsset = new ItemIconAsset(baseLoader);
		}

		public void ClearCache()
		{
			this.iconAsset.ClearCache();
			this.accsAsset.ClearCache();
			this.itemAsset.ClearCache();
		}
	}
}
