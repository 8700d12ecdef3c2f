/*
 * Builds character and skill-book list entries from parsed dictionaries or master data, then
 * reorders them for sorted display. CharList walks the "chars" and "skillbooks" arrays, creating
 * one entry per element and registering each nonzero master id with the icon asset. Char fills its
 * stats from string-convertible values, resolves skill ids through DataManager, and takes its
 * display name from master data when the id resolves. Both sort methods replace the lists with new
 * ordered copies, so code still holding the old list objects keeps seeing the old order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CharacterListData
{
	public class Char : CharacterIcon.Data
	{
		public string name = string.Empty;
		public int level;
		public int maxlevel;
		public int offense;
		public int defense;
		public int hp;
		public int agility;
		public int skslot;
		public int created;
		public long id;
		public float pos;
		public float size;
		public List<MasterData.Skill> pskills = new List<MasterData.Skill>();
		public List<MasterData.Skill> skills = new List<MasterData.Skill>();

		/// <summary>
		/// Set only by the master-data constructor; it makes getSecondName show "MaxLv" instead of
		/// current/max level.
		/// </summary>
		private bool isBookData;

		/// <summary>
		/// Uses a master id from DataManager's debug helper. Random.Range with ints excludes the
		/// upper bound, so awake is 0–4, flock 0–1 and price 0–9999. The stats stay zero.
		/// </summary>
		public Char(string cid)
		{
			this.cid = cid;
			this.mid = MonoSingleton<DataManager>.instance.DebugRandomCharacterMId();
			MasterData.Character c = MonoSingleton<DataManager>.instance.GetCharacter(this.mid);
			this.attr = c.attr;
			this.rare = c.rare;
			this.name = c.name;
			this.awake = UnityEngine.Random.Range(0, 5);
			this.flock = UnityEngine.Random.Range(0, 2);
			this.price = UnityEngine.Random.Range(0, 10000);
		}
	
		public Char(IDictionary<string, object> data) : base(data)
		{
			// Every key is optional, and a missing one leaves its field at the default. Values are
			// parsed from ToString, so 12 and "12" both give 12, but non-numeric text throws
			// FormatException.
			object obj;
			if(data.TryGetValue("level", out obj))
			{
				this.level = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("maxlevel", out obj))
			{
				this.maxlevel = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("offense", out obj))
			{
				this.offense = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("defense", out obj))
			{
				this.defense = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("hp", out obj))
			{
				this.hp = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("agility", out obj))
			{
				this.agility = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("skslot", out obj))
			{
				this.skslot = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("created", out obj))
			{
				this.created = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("id", out obj))
			{
				// Parsed as long, so ids beyond the int range still fit.
				this.id = long.Parse(obj.ToString());
			}
			if(data.TryGetValue("price", out obj))
			{
				this.price = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("pskills", out obj))
			{
				// The value must be an object[] of skill ids. Each element is parsed as an int and
				// resolved to a master Skill, which keeps the order given.
				foreach(object o in obj as object[])
				{
					MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(o.ToString()));
					this.pskills.Add(skill);
				}
			}
			if(data.TryGetValue("skills", out obj))
			{
				foreach(object o in obj as object[])
				{
					MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(o.ToString()));
					this.skills.Add(skill);
				}
			}

			// Uses the master id already on this instance. If the lookup returns null, the name
			// stays the empty string.
			MasterData.Character c = MonoSingleton<DataManager>.instance.GetCharacter(this.mid);
			if(c != null)
			{
				this.name = c.name;
			}

			// Runs only after every field above has been filled.
			UpdateState();
		}

		/// <summary>
		/// Shows the master entry at its max level: level takes maxlv while maxlevel stays 0, and
		/// both skill lists stay empty.
		/// </summary>
		public Char(MasterData.Character mc)
		{
			this.mid = mc.id;
			this.attr = mc.attr;
			this.rare = mc.rare;
			this.name = mc.name;
			this.awake = 0;
			this.flock = 0;
			this.price = 0;
			this.level = mc.maxlv;
			this.hp = mc.hp;
			this.offense = mc.atk;
			this.defense = mc.def;
			this.agility = mc.agi;
			this.isBookData = true;
		}

		/// <summary>
		/// Builds the secondary label for a sort type. For example, OFFENSE with offense 350 gives
		/// the localized CMN_ATK text plus " 350". Any other type falls to the default: "Lv 12/40"
		/// for owned data, or "MaxLv 40" for book data.
		/// </summary>
		public virtual string getSecondName(SortMenu.TYPE sortType)
		{
			string str = null;
			switch(sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				str = Localization.Get("CMN_ATK") + " " + this.offense.ToString();
				break;
			case SortMenu.TYPE.DEFENSE:
				str = Localization.Get("CMN_DEF") + " " + this.defense.ToString();
				break;
			case SortMenu.TYPE.HP:
				str = Localization.Get("CMN_HP") + " " + this.hp.ToString();
				break;
			case SortMenu.TYPE.AGILITY:
				str = Localization.Get("CMN_AGI") + " " + this.agility.ToString();
				break;
			case SortMenu.TYPE.NAME:
				str = this.name;
				break;
			default:
				str = (this.isBookData) ? "MaxLv " + this.level.ToString() : "Lv " + this.level.ToString() + "/" + this.maxlevel.ToString();
				break;
			}
			return str;
		}
	}

	public class CharList
	{
		public int maxChar;
		public int maxBook;
		public List<Char> charList = new List<Char>();
		public List<CompositionData.SkillBook> bookList = new List<CompositionData.SkillBook>();

		public CharList()
		{
		}

		/// <summary>
		/// iconAsset must be non-null whenever either array has elements.
		/// </summary>
		public CharList(IDictionary<string, object> data, CharacterIconAsset iconAsset)
		{
			object obj;
			if(data.TryGetValue("chars", out obj))
			{
				foreach(object o in obj as object[])
				{
					CharacterListData.Char c = new CharacterListData.Char(o as IDictionary<string, object>);
					// Entries with master id 0 are still listed but queue no icon load.
					if(c.mid != 0)
					{
						iconAsset.AddLoadMasterId(c.mid);
					}
					this.charList.Add(c);
				}
			}
			// If "maxcards" or "maxskills" is missing, the capacity stays 0.
			if(data.TryGetValue("maxcards", out obj))
			{
				this.maxChar = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("skillbooks", out obj))
			{
				foreach(object o in obj as object[])
				{
					CompositionData.SkillBook book = new CompositionData.SkillBook(o as IDictionary<string, object>);
					if(book.mid != 0)
					{
						iconAsset.AddLoadMasterId(book.mid);
					}
					this.bookList.Add(book);
				}
			}
			if(data.TryGetValue("maxskills", out obj))
			{
				this.maxBook = int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// Each case orders by the chosen key, ascending for UP and descending otherwise. Ties
		/// break by mid, level and id, all descending; LEVEL skips the repeated level step. OrderBy
		/// is stable, so exact ties keep their previous order. For example, two rare-5 entries with
		/// mid 10 and 20 put 20 first in either direction. Types with no case leave the list
		/// unchanged.
		/// </summary>
		public void SortCharacter(SortMenu.Result result)
		{
			switch(result.sortType)
			{
			case SortMenu.TYPE.RARE:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.rare) : this.charList.OrderByDescending(c => c.rare)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.level) : this.charList.OrderByDescending(c => c.level)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.HP:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.hp) : this.charList.OrderByDescending(c => c.hp)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.offense) : this.charList.OrderByDescending(c => c.offense)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.defense) : this.charList.OrderByDescending(c => c.defense)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.agility) : this.charList.OrderByDescending(c => c.agility)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.awake) : this.charList.OrderByDescending(c => c.awake)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.CREATED:
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.created) : this.charList.OrderByDescending(c => c.created)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c=> c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			case SortMenu.TYPE.NAME:
				// Uses the default string comparer, which compares by the current culture rather
				// than ordinally.
				this.charList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.charList.OrderBy(c => c.name) : this.charList.OrderByDescending(c => c.name)).
					ThenByDescending(c => c.mid).
					ThenByDescending(c => c.level).
					ThenByDescending(c => c.id).
					ToList();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// SKILL orders by skillid, and every other book type orders by rare, so this method always
		/// reorders. Ties break by mid, descending.
		/// </summary>
		public void SortBook(SortMenu.Result result)
		{
			switch(result.bookType)
			{
				case SortMenu.BOO_KTYPE.SKILL:
					this.bookList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.bookList.OrderBy(b => b.skillid) : this.bookList.OrderByDescending(b => b.skillid)).
						ThenByDescending(b => b.mid).
						ToList();
					break;
				default:
					this.bookList = ((result.orderType == SortMenu.ORDERTYPE.UP) ? this.bookList.OrderBy(b => b.rare) : this.bookList.OrderByDescending(b => b.rare)).
						ThenByDescending(b => b.mid).
						ToList();
					break;
			}
		}
	}
}
