/*
 * Turns server dictionaries into party character records: ListChar for character list entries and
 * Char for a party member slot. Both parse every field as optional, so a missing key leaves that
 * field at its default. Values are read through ToString and Parse, so numbers may arrive as
 * numeric or string values. Master data is looked up by mid to fill the name or the master
 * reference. When a loader is given, Char also queues the character and accessory bundles on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PartyData
{	
	public class ListChar : CharacterIcon.Data
	{
		public int level;
		public int maxlevel;
		public int offense;
		public int defense;
		public int hp;
		public int agility;
		public int skslot;
		public int sortpt;
		public int created;
		public long id;
		public string name = string.Empty;
		
		/// <summary>
		/// A present value that is not a valid integer makes Parse throw and aborts construction.
		/// </summary>
		public ListChar(IDictionary<string, object> data)
		{
			object o;

			if (data.TryGetValue("cid", out o))
				this.cid = o.ToString();
			if (data.TryGetValue("mid", out o))
				this.mid = long.Parse(o.ToString());
			if (data.TryGetValue("rare", out o))
				this.rare = int.Parse(o.ToString());
			if (data.TryGetValue("attr", out o))
				this.attr = int.Parse(o.ToString());
			if (data.TryGetValue("level", out o))
				this.level = int.Parse(o.ToString());
			if (data.TryGetValue("maxlevel", out o))
				this.maxlevel = int.Parse(o.ToString());	
			if (data.TryGetValue("awake_cnt", out o))
				this.awake = int.Parse(o.ToString());
			if (data.TryGetValue("flock", out o))
				this.flock = int.Parse(o.ToString());
			if (data.TryGetValue("party", out o))
				this.party = int.Parse(o.ToString());
			// Zero means false and any other integer means true; favcard and mikocard below follow
			// the same rule.
			if (data.TryGetValue("disable", out o))
				this.disable = int.Parse(o.ToString()) == 0 ? false : true;
			if (data.TryGetValue("offense", out o))
				this.offense = int.Parse(o.ToString());
			if (data.TryGetValue("defense", out o))
				this.defense = int.Parse(o.ToString());
			if (data.TryGetValue("hp", out o))
				this.hp = int.Parse(o.ToString());
			if (data.TryGetValue("agility", out o))
				this.agility = int.Parse(o.ToString());
			if (data.TryGetValue("skslot", out o))
				this.skslot = int.Parse(o.ToString());
			if (data.TryGetValue("sortpt", out o))
				this.sortpt = int.Parse(o.ToString());
			if (data.TryGetValue("created", out o))
				this.created = int.Parse(o.ToString());			
			if (data.TryGetValue("id", out o))
				this.id = long.Parse(o.ToString());
			if (data.TryGetValue("favcard", out o))
				this.fav = int.Parse(o.ToString()) != 0;
			if (data.TryGetValue("mikocard", out o))
				this.miko = int.Parse(o.ToString()) != 0;
			
			// name stays empty when no master entry exists for mid.
			MasterData.Character master = MonoSingleton<DataManager>.instance.GetCharacter(this.mid);
			if(master != null)
			{
				this.name = master.name;
			}
			// Runs only after every field is parsed and name is set.
			this.UpdateState();
		}

		/// <summary>
		/// Returns the subtitle for the active sort. In the default case, level 12 of 50 gives the
		/// level label followed by " 12/50". NAME returns the master name, or an empty string if
		/// none was found.
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			string str = null;
			switch(sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				str = Localization.Get("CMN_ATK")+" "+offense.ToString ();
				break;
			case SortMenu.TYPE.DEFENSE:
				str = Localization.Get("CMN_DEF")+" "+defense.ToString ();
				break;
			case SortMenu.TYPE.HP:
				str = Localization.Get("CMN_HP")+" "+hp.ToString ();
				break;
			case SortMenu.TYPE.AGILITY:
				str = Localization.Get("CMN_AGI")+" "+agility.ToString ();
				break;
			case SortMenu.TYPE.NAME:
				str = name;
				break;
			default:
				str = Localization.Get("CMN_LV")+" "+level.ToString ()+"/"+maxlevel.ToString ();
				break;
			}
			return str;
		}
	}
	
	public class Char
	{
		/// <summary>
		/// The owner that ChangePosition marks as changed.
		/// </summary>
		private Party party;
		
		public string cid;
		public long   mid;
		public int level;
		public int levelmax;
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int pos;
		public int rare;
		public int attr;
		public int skslot;
		public int cawake;
		public int cbreak;
		public bool ischanged;
		public int index;
		
		public int acce;
		public string eid;
		public int acceAwake;
		
		public List<MasterData.Skill> pskills = new List<MasterData.Skill>();
		public List<MasterData.Skill> skills = new List<MasterData.Skill>();
		
		public MasterData.Character master;
		
		public Char(Party party, AssetBundleLoader loader, IDictionary<string, object> data, int index)
		{
			this.party = party;
			this.index = index;
			
			object o;

			if (data.TryGetValue("cid", out o))
				this.cid  = o.ToString();			
			if (data.TryGetValue("mid", out o))
				this.mid  = long.Parse(o.ToString());
			if (data.TryGetValue("level", out o))
				this.level = int.Parse(o.ToString());
			if (data.TryGetValue("levelmax", out o))
				this.levelmax = int.Parse(o.ToString());
			if (data.TryGetValue("hp", out o))
				this.hp = int.Parse(o.ToString());
			if (data.TryGetValue("offense", out o))
				this.offense = int.Parse(o.ToString());
			if (data.TryGetValue("defense", out o))
				this.defense = int.Parse(o.ToString());
			if (data.TryGetValue("agility", out o))
				this.agility = int.Parse(o.ToString());
			if (data.TryGetValue("pos", out o))
				this.pos = int.Parse(o.ToString());
			if (data.TryGetValue("rare", out o))
				this.rare = int.Parse(o.ToString());
			if (data.TryGetValue("attr", out o))
				this.attr = int.Parse(o.ToString());
			if (data.TryGetValue("skslot", out o))
				this.skslot = int.Parse(o.ToString());			
			if (data.TryGetValue("awake_cnt", out o))
				this.cawake = int.Parse(o.ToString());
			if (data.TryGetValue("break", out o))
				this.cbreak = int.Parse(o.ToString());
			
			// Each id in the array is resolved through master data and appended in array order, so
			// skill indexes match the server's order.
			if (data.TryGetValue("pskills", out o))
			{
				foreach (object skillid in (o as object[]))
				{
					MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(skillid.ToString()));
					this.pskills.Add(skill);
				}
			}
			
			if (data.TryGetValue("skills", out o))
			{
				foreach (object skillid in (o as object[]))
				{
					MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(skillid.ToString()));
					this.skills.Add(skill);
				}
			}

			if (data.TryGetValue("equip_id", out o))
				this.acce = int.Parse(o.ToString());		
			// An accessory plate bundle is queued only when an equip id above zero is present and
			// a loader was given.
			if ((0 < this.acce) && (loader != null)) 
			{
				AccessaryPlateAsset.AddLoadMasterId(loader, this.acce);
			}
			if (data.TryGetValue("eid", out o))
				this.eid = o.ToString();	
			if (data.TryGetValue("e_awake", out o))
				this.acceAwake = int.Parse(o.ToString());
			this.AddLoader(this.mid, loader);
		}
		
		/// <summary>
		/// A mid of 0 skips both the master lookup and the load, leaving master null. Otherwise,
		/// for example, mid 1001 queues the bundle "char/1001".
		/// </summary>
		public void AddLoader (long mid, AssetBundleLoader loader)
		{
			if (mid != 0)
			{
				this.master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if (loader != null) 
				{
					loader.Add(new List<string> {"char/" + mid});
				}
			}
		}

		/// <summary>
		/// Out-of-range indexes return null instead of throwing: with two skills, GetSkill(2) or
		/// GetSkill(-1) gives null.
		/// </summary>
		public MasterData.Skill GetSkill(int idx)
		{
			try {
				return this.skills[idx];
			} catch (System.Exception) {
				return null;
			}
		}
		
		/// <summary>
		/// Setting a position through this method, rather than through the pos field, also marks
		/// the owning party as changed.
		/// </summary>
		public void ChangePosition(int position)
		{
			this.pos = position;
			this.party.is_changed = true;
		}
	}
}
