/*
 * Home page data models built from server dictionaries: characters with stats, skills and random
 * idle animations, parties of characters, favourite character icons, and a boot flag. Building a
 * character also registers the asset bundles it needs with the loader it is given, as a side
 * effect of construction. Missing keys leave defaults, and present values that are not numbers
 * make Parse throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MypageData
{
	/// <summary>
	/// One weighted random animation entry: clip names played in order, a weight, an optional loop
	/// time in seconds, and a mirror flag.
	/// </summary>
	public class CharAnimation
	{
		public List<string> anims = new List<string>();

		public int rate;

		public float loopTime;

		public bool flip;

		public CharAnimation(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("rate", out value))
			{
				rate = int.Parse(value.ToString());
			}
			if (data.TryGetValue("anims", out value))
			{
				// anims must arrive as an object array, and each entry is stored by its string
				// form.
				foreach (object item in value as object[])
				{
					anims.Add(item.ToString());
				}
			}
			if (data.TryGetValue("time", out value))
			{
				loopTime = float.Parse(value.ToString());
			}
			if (data.TryGetValue("flip", out value))
			{
				flip = (int.Parse(value.ToString()) == 1);
			}
		}
	}

	/// <summary>
	/// A character with mid 0 is an empty slot: only cid is read, nothing is registered with the
	/// loader, and Party drops it.
	/// </summary>
	public class Char
	{
		public string cid;

		public long mid;

		public int attr;

		public int level;

		public int levelmax;

		public int exp;

		public int expmax;

		public int rare;

		public int awake;

		public int hp;

		public int atk;

		public int def;

		public int agi;

		public List<MasterData.Skill> pskills = new List<MasterData.Skill>();

		public List<MasterData.Skill> skills = new List<MasterData.Skill>();

		public MasterData.Character master;

		public List<CharAnimation> randomAnims = new List<CharAnimation>();

		public int randomTotalRate;

		public Char(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("cid", out value))
			{
				cid = value.ToString();
			}
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
			if (mid != 0)
			{
				if (data.TryGetValue("attr", out value))
				{
					attr = int.Parse(value.ToString());
				}
				if (data.TryGetValue("awake_cnt", out value))
				{
					awake = int.Parse(value.ToString());
				}
				if (data.TryGetValue("level", out value))
				{
					level = int.Parse(value.ToString());
				}
				if (data.TryGetValue("maxlevel", out value))
				{
					levelmax = int.Parse(value.ToString());
				}
				if (data.TryGetValue("rare", out value))
				{
					rare = int.Parse(value.ToString());
				}
				if (data.TryGetValue("exp", out value))
				{
					exp = int.Parse(value.ToString());
				}
				if (data.TryGetValue("hp", out value))
				{
					hp = int.Parse(value.ToString());
				}
				if (data.TryGetValue("offense", out value))
				{
					atk = int.Parse(value.ToString());
				}
				if (data.TryGetValue("defense", out value))
				{
					def = int.Parse(value.ToString());
				}
				if (data.TryGetValue("agility", out value))
				{
					agi = int.Parse(value.ToString());
				}
				if (data.TryGetValue("expmax", out value))
				{
					expmax = int.Parse(value.ToString());
				}
				if (data.TryGetValue("pskills", out value))
				{
					foreach (object skillId in value as object[])
					{
						pskills.Add(MonoSingleton<DataManager>.instance.GetSkill(int.Parse(skillId.ToString())));
					}
				}
				if (data.TryGetValue("skills", out value))
				{
					foreach (object skillId in value as object[])
					{
						skills.Add(MonoSingleton<DataManager>.instance.GetSkill(int.Parse(skillId.ToString())));
					}
				}
				// Master data supplies the rarity when the server sent none or sent 0.
				master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if (rare == 0)
				{
					rare = master.rare;
				}
				CharacterIconAssetStatic.AddLoadMasterId(loader, (int)mid);
				// Registers the motion, illustration, background and attribute bundles.
				// BackAssetName reads rare, so rare must be final before this point.
				loader.Add(new List<string>
				{
					"char/" + mid,
					IllustAssetName(),
					BackAssetName(),
					AttrAssetName()
				});
				if (data.TryGetValue("anims", out value))
				{
					foreach (object animData in value as object[])
					{
						CharAnimation charAnimation = new CharAnimation(animData as IDictionary<string, object>);
						// randomTotalRate is the sum of all weights, which is the upper bound for
						// the roll in the character's random pick.
						randomTotalRate += charAnimation.rate;
						randomAnims.Add(charAnimation);
					}
				}
			}
		}

		public string IllustAssetName()
		{
			return "char_illust/" + mid;
		}

		public Texture2D LoadIllustTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(IllustAssetName(), "N.png") as Texture2D;
		}

		public string AttrAssetName()
		{
			return "material/material_" + CommonAtlasSprite.ConvertAttr(attr);
		}

		public Texture2D LoadAttrTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(AttrAssetName(), "L.png") as Texture2D;
		}

		public string BackAssetName()
		{
			// Integer division groups rarities by tens; for example, rare 35 and rare 39 both use
			// char_illust_bg_3.
			return "char_illust_bg/char_illust_bg_" + rare / 10;
		}

		public Texture2D LoadBackTexture(AssetBundleLoader loader)
		{
			return loader.LoadObject(BackAssetName(), "bg.png") as Texture2D;
		}
	}

	public class Party
	{
		public int pid;

		public string name;

		public int bpt;

		public bool is_empty;

		public List<Char> chars = new List<Char>();

		/// <summary>
		/// Placeholder for a slot with no saved party: empty name, zero battle points and is_empty
		/// set.
		/// </summary>
		public Party(int id)
		{
			pid = id;
			name = string.Empty;
			bpt = 0;
			is_empty = true;
		}

		/// <summary>
		/// Parsed parties keep is_empty false, even when every character was dropped as empty.
		/// </summary>
		public Party(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("pid", out value))
			{
				pid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("bpt", out value))
			{
				bpt = int.Parse(value.ToString());
			}
			if (data.TryGetValue("chars", out value))
			{
				foreach (object charData in value as object[])
				{
					Char partyChar = new Char(loader, charData as IDictionary<string, object>);
					if (partyChar.mid != 0)
					{
						chars.Add(partyChar);
					}
				}
			}
		}
	}

	public class Parties
	{
		private List<Party> parties = new List<Party>();

		/// <summary>
		/// One instance is shared by every Parties object and returned for each out-of-range index,
		/// so a change to it is seen by all callers.
		/// </summary>
		private static Party empty = new Party(0);

		public void Add(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			parties.Add(new Party(loader, data));
		}

		/// <summary>
		/// Pads the list with empty parties numbered after the existing ones. For example, 2
		/// parties filled to 5 adds pid 3, 4 and 5. A smaller count adds nothing.
		/// </summary>
		public void Fill(int count)
		{
			int missing = count - parties.Count;
			for (int i = 0; i < missing; i++)
			{
				parties.Add(new Party(parties.Count + 1));
			}
		}

		/// <summary>
		/// Any index outside the list, negatives included, returns the shared empty party instead
		/// of throwing.
		/// </summary>
		public Party Get(int idx)
		{
			try
			{
				return parties[idx];
			}
			catch (Exception)
			{
				return empty;
			}
		}

		public Char GetChar(string cid)
		{
			Char found = null;
			foreach (Party party in parties)
			{
				foreach (Char partyChar in party.chars)
				{
					if (partyChar.cid == cid)
					{
						found = partyChar;
						// break leaves only the inner loop, so later parties are still searched
						// and a later match replaces an earlier one.
						break;
					}
				}
			}
			return found;
		}
	}

	public class FavCharData : CharacterIconBase.Data
	{
		public FavCharData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("cid", out value))
			{
				cid = value.ToString();
			}
			if (data.TryGetValue("mid", out value))
			{
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("rare", out value))
			{
				rare = int.Parse(value.ToString());
			}
			if (data.TryGetValue("attr", out value))
			{
				attr = int.Parse(value.ToString());
			}
			if (data.TryGetValue("awake", out value))
			{
				awake = int.Parse(value.ToString());
			}
			// Icon loading is requested only for a non-zero character id.
			if (mid != 0L)
			{
				iconAsset.AddLoadMasterId(mid);
			}
		}

		/// <summary>
		/// Leaves every field at its default, for callers that fill the fields themselves.
		/// </summary>
		public FavCharData()
		{
		}
	}

	public class bootFromTitleParam
	{
		public bool isFirstAccess;
	}
}
