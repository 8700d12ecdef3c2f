/*
 * Turns a server response for a character's equipment screen into typed models: the character,
 * each owned accessory, which one is equipped, and the slot cap. AccessoryList drives the parsing.
 * It builds a Character from "equipinfo" and an Accessory for each entry in "equipments", disables
 * every accessory whose eid differs from the equipped eid, and queues each master id for icon and
 * plate loading through a shared Loaders bundle. Sorting swaps acceList for a newly ordered list,
 * while acceMap keeps lookup by eid.
 */
using System.Collections.Generic;
using System.Linq;

public class AcceEquipData : UnityEngine.MonoBehaviour {

	public class Character : CharacterIconBase.Data {
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public int level;
		public int levelmax;
		public int nextexp;

		public MasterData.Character master;

		/// <summary>
		/// Every key is optional, and a missing key leaves its field at the default. Values go
		/// through ToString before parsing, so numbers and numeric strings both work, but a
		/// non-numeric string throws FormatException.
		/// </summary>
		public Character(IDictionary<string, object> data) {
			object tmp;
			if(data.TryGetValue("cid", out tmp)) cid = tmp.ToString();
			if(data.TryGetValue("mid", out tmp)) mid = long.Parse(tmp.ToString());
			if(data.TryGetValue("attr", out tmp)) attr = int.Parse(tmp.ToString());
			// The rarity key is "rarity" here, while Accessory reads "rare".
			if(data.TryGetValue("rarity", out tmp)) rare = int.Parse(tmp.ToString());
			if(data.TryGetValue("awake", out tmp)) awake = int.Parse(tmp.ToString());
			if(data.TryGetValue("flock", out tmp)) flock = int.Parse(tmp.ToString());
			if(data.TryGetValue("hp", out tmp)) hp = int.Parse(tmp.ToString());
			if(data.TryGetValue("atk", out tmp)) atk = int.Parse(tmp.ToString());
			if(data.TryGetValue("def", out tmp)) def = int.Parse(tmp.ToString());
			if(data.TryGetValue("agi", out tmp)) agi = int.Parse(tmp.ToString());
			if(data.TryGetValue("lv", out tmp)) level = int.Parse(tmp.ToString());
			if(data.TryGetValue("lvmax", out tmp)) levelmax = int.Parse(tmp.ToString());
			if(data.TryGetValue("nextexp", out tmp)) nextexp = int.Parse(tmp.ToString());

			// The master lookup runs even when "mid" is absent, and in that case it uses mid 0.
			master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
		}
	}

	public class Accessory : AccessoryIcon.Data {
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		public long id;
		public int level;
		public int maxlevel;

		public int sortpt;

		public MasterData.Equipment master;
		public MasterData.Skill skillMaster;

		/// <summary>
		/// Follows the same optional-key parsing as Character; "awake_cnt" fills awake and
		/// "skillid" selects the skill master.
		/// </summary>
		public Accessory(IDictionary<string, object> data) {
			object tmp;
			if(data.TryGetValue("eid", out tmp)) eid = tmp.ToString();
			if(data.TryGetValue("mid", out tmp)) mid = long.Parse(tmp.ToString());
			if(data.TryGetValue("hp", out tmp)) hp = int.Parse(tmp.ToString());
			if(data.TryGetValue("offense", out tmp)) offense = int.Parse(tmp.ToString());
			if(data.TryGetValue("defense", out tmp)) defense = int.Parse(tmp.ToString());
			if(data.TryGetValue("agility", out tmp)) agility = int.Parse(tmp.ToString());
			if(data.TryGetValue("flock", out tmp)) flock = int.Parse(tmp.ToString());
			if(data.TryGetValue("created", out tmp)) created = int.Parse(tmp.ToString());
			if(data.TryGetValue("awake_cnt", out tmp)) awake = int.Parse(tmp.ToString());
			if(data.TryGetValue("level", out tmp)) level = int.Parse(tmp.ToString());
			if(data.TryGetValue("maxlevel", out tmp)) maxlevel = int.Parse(tmp.ToString());
			if(data.TryGetValue("rare", out tmp)) rare = int.Parse(tmp.ToString());
			if(data.TryGetValue("sortpt", out tmp)) sortpt = int.Parse(tmp.ToString());
			master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
			// The name is set only when the equipment master is found. Otherwise it keeps the
			// string.Empty initializer, which runs before this body, and that empty value is what
			// NAME sorting and getSecondName see.
			if(master != null) name = master.name;
			// skillMaster stays null when the response has no "skillid".
			if(data.TryGetValue("skillid", out tmp)){
				int id = int.Parse(tmp.ToString());
				skillMaster = MonoSingleton<DataManager>.instance.GetSkill(id);
			}
		}

		public string name = string.Empty;
		public int sort_key_hp, sort_key_offense, sort_key_defense, sort_key_agility;
		/// <summary>
		/// Ranks correction types as PLUS 1, PERCENT 2, FIX 3, NONE 4, and any other value 0.
		/// </summary>
		private int GetSortKey(MasterData.Equipment.CORRECTION_TYPE type) {
			int result = 0;
			switch (type) {
			case MasterData.Equipment.CORRECTION_TYPE.NONE:
				result = 4;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.PLUS:
				result = 1;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.FIX:
				result = 3;
				break;
			case MasterData.Equipment.CORRECTION_TYPE.PERCENT:
				result = 2;
				break;
			}
			return result;
		}

		/// <summary>
		/// Builds the label that goes with the chosen sort key. For OFFENSE with offense 120, it
		/// returns the localized CMN_ATK text, a space, and "120". NAME returns the name unchanged.
		/// Any other type, including RARE and LEVEL, falls to the level form, so level 5 of 10
		/// gives the CMN_LV text followed by " 5/10".
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType) {
			string sortName = null;
			switch (sortType) {
			case SortMenu.TYPE.OFFENSE:
				sortName = Localization.Get ("CMN_ATK") + " " + offense.ToString ();
				break;
			case SortMenu.TYPE.DEFENSE:
				sortName = Localization.Get ("CMN_DEF") + " " + defense.ToString ();
				break;
			case SortMenu.TYPE.HP:
				sortName = Localization.Get ("CMN_HP") + " " + hp.ToString ();
				break;
			case SortMenu.TYPE.AGILITY:
				sortName = Localization.Get ("CMN_AGI") + " " + agility.ToString ();
				break;
			case SortMenu.TYPE.NAME:
				sortName = name;
				break;
			default:
				sortName = Localization.Get ("CMN_LV") + " " + level.ToString () + "/" + maxlevel.ToString ();
				break;
			}
			return sortName;
		}
	}

	/// <summary>
	/// Both icon assets are built on the same AssetBundleLoader, and AccessoryList also hands that
	/// loader to AccessaryPlateAsset, so all queued loads go through one loader.
	/// </summary>
	public class Loaders {
		public AssetBundleLoader loader;
		public CharacterIconAsset charAsset;
		public AccessoryIconAsset acceAsset;
		public Loaders(AssetBundleLoader loader) {
			this.loader = loader;
			charAsset = new CharacterIconAsset(loader);
			acceAsset = new AccessoryIconAsset(loader);
		}
	}

	public class AccessoryList {
		/// <summary>
		/// Stays 0 when the response has no "maxequipments".
		/// </summary>
		public int maxAccessory;
		/// <summary>
		/// Stays null when there is no equipinfo or no eid in it.
		/// </summary>
		public string equipedId;
		public Character character;
		public List<Accessory> acceList = new List<Accessory>();
		public Dictionary<string, Accessory> acceMap = new Dictionary<string, Accessory>();
		public Accessory defaultAcce;

		public AccessoryList(IDictionary<string, object> data, Loaders loaders) {

			object tmp;
			if(data.TryGetValue("equipinfo", out tmp)) {
				// "equipinfo" must be a dictionary, because a failed as-cast gives null and the
				// next TryGetValue would throw.
				IDictionary<string, object> equipinfo = tmp as IDictionary<string, object>;
				if(equipinfo.TryGetValue("eid", out tmp)) equipedId = tmp.ToString();
				if(equipinfo.TryGetValue("char", out tmp)) {
					character = new Character(tmp as IDictionary<string, object>);
					// A mid of 0 means no character id was parsed, so nothing is queued for
					// loading.
					if(character.mid != 0)
						loaders.charAsset.AddLoadMasterId(character.mid);
				}
			}

			if(data.TryGetValue("equipments", out tmp)) {
				// "equipments" must be an object array whose elements are dictionaries.
				object[] list = tmp as object[];
				foreach(var v in list) {
					Accessory acce = new Accessory(v as IDictionary<string, object>);
					// Every accessory except the equipped one is disabled. If no eid matches,
					// defaultAcce stays null.
					if(acce.eid != equipedId)
						acce.disable = true;
					if(acce.eid == equipedId) defaultAcce = acce;

					loaders.acceAsset.AddLoadMasterId(acce.mid);
					// The plate loader takes an int, so the long mid is cast down.
					AccessaryPlateAsset.AddLoadMasterId(loaders.loader, (int)acce.mid);

					acceList.Add(acce);
					// A duplicate eid makes Add throw ArgumentException, and a null eid makes it
					// throw ArgumentNullException, which aborts the rest of the parse.
					acceMap.Add(acce.eid, acce);
				}
			}

			if(data.TryGetValue("maxequipments", out tmp)) {
				maxAccessory = int.Parse(tmp.ToString());
			}
		}
		/// <summary>
		/// Returns null for an eid that is not in the map.
		/// </summary>
		public Accessory Get(string eid) {
			if(acceMap.ContainsKey(eid)) return acceMap[eid];
			return null;
		}
		/// <summary>
		/// Re-queues the mid of each listed accessory on whichever icon asset is passed in, which
		/// need not be the one held by Loaders.
		/// </summary>
		public void reload(AccessoryIconAsset iconAsset) {
			foreach(var a in acceList) {
				iconAsset.AddLoadMasterId(a.mid);
			}
		}

		/// <summary>
		/// Only the list reference changes, so acceMap still maps to the same Accessory objects.
		/// </summary>
		public void Sort(SortMenu.Result result) {
			acceList = Sort (result, acceList);
		}

		/// <summary>
		/// Orders by the primary key for sortType in the requested direction, then breaks ties by
		/// mid, level and id, each descending whatever the direction. For example, an ascending
		/// RARE sort of A (rare 3, mid 10), B (rare 3, mid 20) and C (rare 1) gives C, B, A. A
		/// sortType with no case returns the input list unchanged.
		/// </summary>
		public static List<Accessory> Sort(SortMenu.Result result, List<Accessory> acceList) {
			switch (result.sortType) {
			case SortMenu.TYPE.RARE:
				{
					IOrderedEnumerable<Accessory> enumerable;
					// Any orderType other than ASC sorts descending.
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.rare
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.rare descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.LEVEL:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.level
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.level descending
							select c;
					}
					// The LEVEL tie-break skips level, since it is already the primary key.
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.HP:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.hp
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.hp descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.OFFENSE:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.offense
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.offense descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.DEFENSE:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.defense
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.defense descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.AGILITY:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.agility
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.agility descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.AWAKE:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.awake
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.awake descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.CREATED:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						enumerable = from c in acceList
							orderby c.created
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.created descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			case SortMenu.TYPE.NAME:
				{
					IOrderedEnumerable<Accessory> enumerable;
					if (result.orderType == SortMenu.ORDER.ASC) {
						// Names compare with the default string comparer, which is
						// culture-sensitive.
						enumerable = from c in acceList
							orderby c.name
							select c;
					} else {
						enumerable = from c in acceList
							orderby c.name descending
							select c;
					}
					acceList = enumerable
						.ThenByDescending (c => c.mid)
						.ThenByDescending (c => c.level)
						.ThenByDescending (c => c.id)
						.ToList ();
				}
				break;
			}

			return acceList;
		}
	}
}
