/*
 * Builds colosseum data objects from server response dictionaries: party and opponent selection,
 * random matching, ranking groups and ranking detail, and the class, user and character results
 * shown after a battle. Each constructor reads optional keys with TryGetValue, and a missing key
 * leaves the field at its default. Numbers are parsed from the value's ToString, so a present but
 * non-numeric value throws FormatException. List keys are cast with "as object[]" and each element
 * with "as IDictionary" before being handed to the nested type's constructor. A non-array value
 * gives null, and foreach over null throws NullReferenceException. CharacterIconAsset is passed
 * down to Party, User and RankUser so they can queue master ids for icon loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ColosseumData
{
	public class SelectData
	{
		public int ticket;

		/// <summary>
		/// Holds the position in parties of the party whose pid matched "lastusepid". It stays 0
		/// when nothing matches.
		/// </summary>
		public int lastPartyIndex = 0;

		public string message;

		public List<User> users = new List<User>();

		public List<Party> parties = new List<Party>();

		public bool energy_flg = false;
		public int	energy;

		public SelectData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("ticket_num", out obj)) {
				ticket = int.Parse (obj.ToString ());
			}

			// Defaults to 0 when the key is absent, so a party whose pid is 0 would then be picked
			// as the last used one.
			int lastusepid = 0;
			if (data.TryGetValue("lastusepid", out obj)) {
				lastusepid = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("parties", out obj)) {
				
				foreach (object o in obj as object[]) {
					Party p = new Party(iconAsset, o as IDictionary<string, object>);
					// parties.Count is read before the Add, so it is the new party's index. For
					// pids [5, 9, 12] with lastusepid 9, the match happens when Count is 1, giving
					// lastPartyIndex 1. If pids repeat, the last match wins.
					if( p.pid == lastusepid ) lastPartyIndex = parties.Count;
					parties.Add(p);
				}				
			}

			if (data.TryGetValue("users", out obj)) {
				
				foreach (object o in obj as object[]) {
					users.Add(new User(iconAsset, o as IDictionary<string, object>));
				}				
			}

			if (data.TryGetValue("message", out obj)) {
				message = obj.ToString();
			}

			if( data.TryGetValue("energy_flg", out obj) )
			{
				// Only the exact string "1" gives true. "true" or "01" give false, unlike
				// multi_flg in RandomData, which parses the value as an int.
				energy_flg = (obj.ToString() == "1");
			}

			if( data.TryGetValue("energy", out obj) )
			{
				energy = int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// Any index outside 0..Count-1 falls back to the first party. With an empty list,
		/// parties[0] throws ArgumentOutOfRangeException.
		/// </summary>
		public Party GetParty( int idx )
		{
			if( 0 <= idx && idx < parties.Count ) {
				return parties[idx];					
			}
			return parties[0];
		}
	}

	public class RandomData
	{
		public User			user;
		public int			ticket;
		/// <summary>
		/// Starts at 1 rather than 0, so a response without "lastticket" still reports one ticket
		/// as last used.
		/// </summary>
		public int			lastTicket		= 1;
		public int			lastPartyIndex	= 0;
		public bool			multi_flg 		= false;
		public string 		message;
		public bool			energy_flg		= false;
		public int			energy;

		public List<Party>	parties			= new List<Party>();
		
		/// <summary>
		/// Leaves every field at its initializer, with user null and an empty parties list.
		/// </summary>
		public RandomData()
		{
		}

		/// <summary>
		/// Parses the same party, message and energy keys as SelectData. It also reads "lastticket"
		/// and "multi_flg", but has no user list.
		/// </summary>
		public RandomData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("ticket_num", out obj)) {
				ticket = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("lastticket", out obj)) {
				lastTicket = int.Parse (obj.ToString ());
			}

			int lastusepid = 0;
			if (data.TryGetValue("lastusepid", out obj)) {
				lastusepid = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("parties", out obj)) {
				
				foreach (object o in obj as object[]) {
					Party p = new Party(iconAsset, o as IDictionary<string, object>);
					if( p.pid == lastusepid ) lastPartyIndex = parties.Count;
					parties.Add(p);
				}				
			}

			if (data.TryGetValue("multi_flg", out obj)) {
				// Any value other than 1 gives false. For example, "2" is false, while a
				// non-numeric value throws instead.
				multi_flg = (int.Parse (obj.ToString ()) == 1);
			}

			if (data.TryGetValue("message", out obj)) {
				message = obj.ToString();
			}

			if( data.TryGetValue("energy_flg", out obj) )
			{
				energy_flg = (obj.ToString() == "1");
			}

			if( data.TryGetValue("energy", out obj) )
			{
				energy = int.Parse(obj.ToString());
			}
		}
	}

	public class RankingGroup
	{
		public int group_id;
		public string name;
		public int count;

		/// <summary>
		/// Builds a group without a server id, so group_id stays 0.
		/// </summary>
		public RankingGroup( string name, int count )
		{
			this.name = name;
			this.count = count;
		}

		public RankingGroup( IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("group_id", out obj)) {
				group_id = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("count", out obj)) {
				count = int.Parse (obj.ToString ());
			}

		}
	}

	public class RankingGroupData
	{
		public string topGroupName;
		public List<RankingGroup> topSubGroups = new List<RankingGroup>();
		public List<RankingGroup> groups = new List<RankingGroup>();

		public RankingGroupData(IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("top_group_name", out obj)) {
				topGroupName = obj.ToString();
			}

			if (data.TryGetValue("top_sub_groups", out obj)) {
				
				foreach (object o in obj as object[]) {
					topSubGroups.Add(new RankingGroup(o as IDictionary<string, object>));
				}				
			}

			if (data.TryGetValue("groups", out obj)) {
				
				foreach (object o in obj as object[]) {
					groups.Add(new RankingGroup(o as IDictionary<string, object>));
				}				
			}
		}

		/// <summary>
		/// Unlike SelectData.GetParty, an out-of-range index gives null rather than the first
		/// entry, so callers must check for null.
		/// </summary>
		public RankingGroup GetGroup( int index )
		{
			if( 0 <= index && index < groups.Count ) {
				return groups[index];
			}
			return null;
		}
	}

	public class RankUser : CharacterIconBase.Data
	{
		public string  uid;
		public int  rank;
		public int title1;
		public int title2;
		public string name;
		public int  value;

		/// <summary>
		/// Builds a placeholder ranking row for rank i. value = 1000000001 - i, so rank 1 scores
		/// 1000000000 and rank 2 scores 999999999, keeping scores falling as rank rises. uid stays
		/// null, and the mid is not queued on any icon asset.
		/// </summary>
		public RankUser( int  i )
		{
			rank = i;
			title1 = 0;
			title2 = 0;
			name = Localization.Get("CMN_DUMMY_USERNAME");
			value = 1000000001 - i;
			mid = MonoSingleton<DataManager>.instance.DebugRandomCharacterMId();
			// RandomRange with int bounds excludes the maximum: attr is 0 to 6, rare is 10 to 70
			// in steps of 10, and awake is 0 to 4.
			attr = UnityEngine.Random.RandomRange (0, 7);
			rare = UnityEngine.Random.RandomRange (1, 8) * 10;
			awake = UnityEngine.Random.RandomRange (0, 5);
		}

		/// <summary>
		/// mid, attr, rare and awake are inherited from CharacterIconBase.Data, which is what lets
		/// a RankUser be drawn as a character icon.
		/// </summary>
		public RankUser(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("uid", out obj)) {
				uid = obj.ToString ();
			}

			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("title1", out obj)) {
				title1 = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("title2", out obj)) {
				title2 = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString ();
			}

			if (data.TryGetValue("value", out obj)) {
				value  = int.Parse (obj.ToString ());
			}

			// Each entry with a mid queues that id on iconAsset, so iconAsset must be non-null
			// whenever the data holds "mid".
			if (data.TryGetValue("mid", out obj)) {
				mid = long.Parse (obj.ToString ());
				iconAsset.AddLoadMasterId(mid);
			}

			if (data.TryGetValue("attr", out obj)) {
				attr = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("rare", out obj)) {
				rare = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("awake", out obj)) {
				awake = int.Parse (obj.ToString ());
			}
		}
	}
		
	public class RankingDetailData
	{
		public string	rankingName;
		public RANKTYPE	rankType;
		public List<RankUser> ranking = new List<RankUser>();
		public RankUser  selfRank;

		public RankingDetailData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("rank_type", out obj)) {
				// The cast does not check the number, so any int becomes a RANKTYPE value,
				// including ones with no named member.
				rankType = (RANKTYPE)int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("ranking", out obj)) {
				foreach (object o in obj as object[]) {
					ranking.Add(new RankUser(iconAsset, o as IDictionary<string, object>));
				}				
			}

			// "myrank" may be present with a null value, and then selfRank stays null, just as
			// when the key is absent.
			if (data.TryGetValue("myrank", out obj)) {
				if(obj != null)
					selfRank = new RankUser(iconAsset, obj as IDictionary<string, object>);
				else
					selfRank = null;
			}
		}
	}

	/// <summary>
	/// Has no parsing constructor; the code that creates it sets each field directly.
	/// </summary>
	public class CharExpInfo
	{
		public int     	mid;
		public int      attr;
		public int      rare;
		public int      cawake;
		public int		cbreak;
		public string  	name;
		public int		prevLv;
		public int		aftrLv;
		public int		lvMax;
		public int		prevExp;
		public int		aftrExp;
		public int		plusValue;
		public bool		fmax;
		
		public CharExpInfo()
		{
		}
	}

	public class ClassResultInfo
	{
		public int			       point_get;     
		public int			       point_current; 
		public int			       point_max;     
		public ClassInfo 	info_before;    
		public ClassInfo 	   info_after;     
		public BonusData.Item    classup_bonus;

		public ClassResultInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("get_pt", out obj)) {
				point_get = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("current_pt", out obj)) {
				point_current = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("next_pt", out obj)) {
				// The server's "next_pt" is stored as point_max, the point total that goes with
				// point_current.
				point_max = int.Parse (obj.ToString ());
			}

			// before_info, after_info and classup_bonus are only built when present and non-null,
			// so each may stay null.
			if (data.TryGetValue("before_info", out obj) && obj != null ) {
				info_before = new ClassInfo(obj as IDictionary<string, object>);		
			}
			
			if (data.TryGetValue("after_info", out obj) && obj != null ) {
				info_after = new ClassInfo(obj as IDictionary<string, object>);		
			}

			if (data.TryGetValue("classup_bonus", out obj) && obj != null ) {
				// BonusData.Loaders is passed through so the bonus item can set up whatever it
				// needs to load.
				classup_bonus = new BonusData.Item(loaders, obj as IDictionary<string, object>);		
			}
				
		}
	}

	public class ClassInfo
	{
		public int     group_id;
		public string  group_name;
		public int     class_id;
		public string  class_name;
		public string  tower_name;

		public ClassInfo(IDictionary<string, object>  data)
		{
			object obj;
			
			if (data.TryGetValue("group_id", out obj)) {
				group_id = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("group_name", out obj)) {
				group_name = obj.ToString ();
			}

			if (data.TryGetValue("class_id", out obj)) {
				class_id = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("class_name", out obj)) {
				class_name = obj.ToString ();
			}

			if (data.TryGetValue("tower_name", out obj)) {
				tower_name = obj.ToString ();
			}
		}

	}

	public class UserResultInfo
	{
		public int money    ;
        public int prev_level;
        public long prev_exp  ;
        public long prev_exp_max;
        public int next_level;
        public long next_exp  ;
        public long next_exp_max;
		public int before_qptmax;
		public int after_qptmax;
		public int before_friendmax;
		public int after_friendmax;
		public int before_charamax;
		public int after_charamax;

		/// <summary>
		/// The server key "gran" fills money. The experience values are parsed as long, while
		/// levels and caps are parsed as int.
		/// </summary>
		public UserResultInfo(IDictionary<string, object>  data)
		{
			object obj;
			
			if (data.TryGetValue("gran", out obj)) {
				money = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("before_lv", out obj)) {
				prev_level = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("before_exp", out obj)) {
				prev_exp = long.Parse (obj.ToString ());
			}

			if (data.TryGetValue("before_exp_max", out obj)) {
				prev_exp_max = long.Parse (obj.ToString ());
			}

			if (data.TryGetValue("after_lv", out obj)) {
				next_level = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("after_exp", out obj)) {
				next_exp = long.Parse (obj.ToString ());
			}
			
			if (data.TryGetValue("after_exp_max", out obj)) {
				next_exp_max = long.Parse (obj.ToString ());
			}
			
			if (data.TryGetValue("before_qptmax", out obj)) {
				before_qptmax = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("after_qptmax", out obj)) {
				after_qptmax = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("before_friendmax", out obj)) {
				before_friendmax = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("after_friendmax", out obj)) {
				after_friendmax = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("before_charamax", out obj)) {
				before_charamax = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue("after_charamax", out obj)) {
				after_charamax = int.Parse (obj.ToString ());
			}
		}
	}

	public class CharResultInfo
	{
		public int max_level	;
		public int prev_level	;
		public int prev_exp		;
		public int prev_exp_max	;
		public int next_level	;
		public int next_exp 	;
		public int next_exp_max	;
		public int get_exp 		;

		public CharResultInfo(IDictionary<string, object>  data)
		{
			// A null dictionary is allowed and leaves every field at 0.
			if( data != null ) {
				object obj;

				if (data.TryGetValue("max_level", out obj)) {
					max_level = int.Parse (obj.ToString ());
				}

				if (data.TryGetValue("before_lv", out obj)) {
					prev_level = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue("before_exp", out obj)) {
					// Experience here is parsed as int, so a value outside the int range throws
					// OverflowException, unlike the long fields in UserResultInfo.
					prev_exp = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue("before_exp_max", out obj)) {
					prev_exp_max = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue("after_lv", out obj)) {
					next_level = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue("after_exp", out obj)) {
					next_exp = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue("after_exp_max", out obj)) {
					next_exp_max = int.Parse (obj.ToString ());
				}
			}
		}
	}

	public class TowerNamePlate
	{
		public TowerNamePlate ()
		{
		}

		/// <summary>
		/// Builds a sprite name from the group name, for example "Gold" gives "text_tower_gold". A
		/// null groupName throws NullReferenceException.
		/// </summary>
		public static string SpriteName( string groupName )
		{
			return "text_tower_" + groupName.ToLower();
		}
	}
}
