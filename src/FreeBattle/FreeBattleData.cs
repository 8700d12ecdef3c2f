/*
 * Turns server response dictionaries into data objects for the free battle screens, one class per
 * response shape, each filled in its constructor. Every constructor returns early on a null
 * dictionary, leaving field initializers in place. Each key is read only if present, so absent
 * keys keep their defaults. Numbers are parsed from the value's ToString text, so a non-numeric
 * value throws. Nested objects and arrays are handed on to other classes here; for example,
 * FreeBattleData builds BattlePartyData, which builds one CharaData per character.
 */
using System.Collections.Generic;
using Boostrap;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// Reads an integer type cast to TRANSITIONID plus url and jump strings; the cast does not
	/// check the value, so a number with no matching enum member is still stored.
	/// </summary>
	public class BannerData
	{
		public TRANSITIONID 	type 	= 0;
		public string 			url 	= string.Empty;
		public string 			jump 	= string.Empty;

		public BannerData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("type", out s)) {
				type = (TRANSITIONID)int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("url", out s)) {
				url = s.ToString();
			}
			if (data.TryGetValue ("jump", out s)) {
				jump = s.ToString();
			}
		}
	}

    /// <summary>
    /// Icon data for a favorite character: uid, mid, attr and awake come from the response, while
    /// rare is copied from the master character looked up by mid and is left unset when that lookup
    /// returns null.
    /// </summary>
    public class FavoriteData : CharacterIconBase.Data
	{
		public MasterData.Character master;
		public string uid		= string.Empty;
		
		public FavoriteData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("uid", out s)) {
				uid = s.ToString ();
			}
			if (data.TryGetValue ("mid", out s)) {
				mid = long.Parse(s.ToString());
			}
			if (data.TryGetValue ("attr", out s)) {
				attr = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("awake", out s)) {
				awake = int.Parse (s.ToString ());
			}

            // Runs after the mid key is read, so a response without mid looks up whatever mid held
            // before.
            master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if( master != null ){
				rare = master.rare;
			}
		}
	}

	/// <summary>
	/// Like FavoriteData but with its own long cid and no uid; GuildMemberData builds it for
	/// favcard. This cid hides the base class's cid, which CharaData assigns a string, so code
	/// holding the object as CharacterIconBase.Data sees the base field, not this one.
	/// </summary>
	public class FavoriteCardData : CharacterIconBase.Data
	{
		public long cid;
		public MasterData.Character master;

		public FavoriteCardData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
            
			if (data.TryGetValue ("cid", out s)) {
				cid = long.Parse(s.ToString ());
			}
			if (data.TryGetValue ("mid", out s)) {
				mid = long.Parse(s.ToString());
			}
			if (data.TryGetValue ("attr", out s)) {
				attr = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("awake", out s)) {
				awake = int.Parse (s.ToString ());
			}

			master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if( master != null ){
				rare = master.rare;
			}
		}
	}

	/// <summary>
	/// Party character entry: unlike FavoriteData it takes rare straight from the response instead
	/// of master data, reads awakening from awake_cnt, and adds level and stat fields.
	/// </summary>
	public class CharaData : CharacterIconBase.Data
	{
		public int level        = 0;
		public int levelmax     = 0;
		public int hp           = 0;
		public int offense      = 0;
		public int defense      = 0;
		public int agility      = 0;
		
		public CharaData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("cid", out s)) {
				cid = s.ToString ();
			}
			if (data.TryGetValue ("mid", out s)) {
				mid = long.Parse(s.ToString());
			}
			if (data.TryGetValue ("attr", out s)) {
				attr = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("awake_cnt", out s)) {
				awake = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("rare", out s)) {
				rare = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("level", out s)) {
				level = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("levelmax", out s)) {
				levelmax = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("hp", out s)) {
				hp = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("offense", out s)) {
				offense = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("defense", out s)) {
				defense = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("agility", out s)) {
				agility = int.Parse (s.ToString ());
			}
		}
	}

	/// <summary>
	/// One guild member row. A missing favcard key leaves favcard null, while a present value that
	/// is not a dictionary yields a FavoriteCardData with only defaults, because the as cast gives
	/// null.
	/// </summary>
	public class GuildMemberData
	{
		public long uid			= 0;
		public string name		= string.Empty;
		public int title1		= 0;
		public int title2		= 0;
		public int level		= 0;
		public int mstatus		= 0;
		public int position		= 0;
		public int gran			= 0;
		public long joindt		= 0;
		public long lastlogin	= 0;
		public int bookmark		= 0;
        public int bpt          = 0;
		public FavoriteCardData favcard;
		public int friend		= 0;

		public GuildMemberData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("uid", out s)) {
				uid = long.Parse(s.ToString());
			}
			if (data.TryGetValue ("name", out s)) {
				name = s.ToString();
			}
			if (data.TryGetValue ("title1", out s)) {
				title1 = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("title2", out s)) {
				title2 = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("level", out s)) {
				level = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("mstatus", out s)) {
				mstatus = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("position", out s)) {
				position = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("gran", out s)) {
				gran = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("joindt", out s)) {
				joindt = long.Parse (s.ToString ());
			}
			if (data.TryGetValue ("lastlogin", out s)) {
				lastlogin = long.Parse (s.ToString ());
			}
			if (data.TryGetValue ("bookmark", out s)) {
				bookmark = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("bpt", out s)) {
				bpt = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("favcard", out s)) {
				favcard = new FavoriteCardData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("friend", out s)) {
				friend = int.Parse (s.ToString ());
			}
		}
	}

	/// <summary>
	/// Player summary for room hosts, challengers, selected users and guild battle sides; self and
	/// ready are not read here, and BattleRoomData sets them afterwards.
	/// </summary>
	public class UserData
	{
		public string uid			= string.Empty;
		public string uname			= string.Empty;
		public string guildname		= string.Empty;
		public int title1			= 0;
		public int title2			= 0;
		public int level			= 0;
        public FavoriteData favorite= null;
		public bool self			= false;
        public bool ready			= false;

		public UserData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("uid", out s)) {
				uid = s.ToString ();
			}
			if (data.TryGetValue ("uname", out s)) {
				uname = s.ToString ();
			}
			if (data.TryGetValue ("guildname", out s)) {
				guildname = s.ToString ();
			}
			if (data.TryGetValue ("title1", out s)) {
				title1 = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("title2", out s)) {
				title2 = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("level", out s)) {
				level = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("favorite", out s)) {
                favorite = new FavoriteData(s as IDictionary<string, object>);
			}
		} 
	}

	public class BattlePartyData
	{
		public long pid		= 0;
		public string name	= string.Empty;
		public int bpt		= 0;
		public List<CharaData> charas = new List<CharaData>();

		public BattlePartyData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("pid", out s)) {
				pid = long.Parse(s.ToString());
			}
			if (data.TryGetValue ("name", out s)) {
				name = s.ToString();
			}
			if (data.TryGetValue ("bpt", out s)) {
				bpt = int.Parse(s.ToString());
			}
			if (data.TryGetValue ("chars", out s)) {
				// Each element of the chars array becomes one CharaData, in array order.
				foreach (object i in s as object[]) {
					charas.Add (new CharaData (i as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Guild battle status plus one GuildMemberData per element of the member array.
	/// </summary>
	public class GuildBattleData
	{
		public int status	= 0;
		public List<GuildMemberData> members = new List<GuildMemberData>();

		public GuildBattleData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("status", out s)) {
				status = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("member", out s)) {
				foreach (object i in s as object[]) {
					members.Add (new GuildMemberData (i as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Room state whose host and challenger info are both optional; host_flg decides which of the
	/// two is the local player.
	/// </summary>
	public class BattleRoomData
	{
		public int status			= 0;
		public long no				= 0;
		public UserData host_info	= null;
		public UserData chgr_info	= null;
		public BattleData.BattleDirection direct = null;

		public BattleRoomData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("status", out s)) {
				status = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("no", out s)) {
				no = long.Parse (s.ToString ());
			}
			if (data.TryGetValue ("host_info", out s) && s != null) {
				host_info = new UserData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("challenger_info", out s) && s != null) {
				chgr_info = new UserData (s as IDictionary<string, object>);
			}
			// host_flg defaults to false, so without the key the challenger side is marked as
			// self.
			bool host_flg = false;
			if (data.TryGetValue ("host_flg", out s)) {
				host_flg = s.ToString () == "1";
			}
			if (host_info != null) {
				host_info.self = host_flg;
				if (data.TryGetValue ("host_ready_flg", out s)) {
					host_info.ready = s.ToString () == "1";
				}
			}
			if (chgr_info != null) {
				chgr_info.self = !host_flg;
				if (data.TryGetValue ("challenger_ready_flg", out s)) {
					chgr_info.ready = s.ToString () == "1";
				}
			}
			if (data.TryGetValue ("battle", out s) && s != null) {
				direct = new BattleData.BattleDirection(s as IDictionary<string, object>);
			}
			//自身が投げた場合、勝ち負けを逆にする
			if (direct != null && !host_flg) {
				if (direct.result != 0) {
					direct.result = 0;
					direct.resultType = 0;
				} else {
					direct.result = 1;
					direct.resultType = 2;
				}
			}
		}
	}

	public class SelectUserData
	{
		public int status	= 0;
		public UserData user = null;
		public IDictionary<string,object> dic;
		public List<BattlePartyData> party_list = new List<BattlePartyData>();
		
		public SelectUserData(IDictionary<string, object> data)
		{
			dic = data;
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("status", out s)) {
				status = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("user_info", out s) && s != null) {
				user = new UserData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("party_list", out s)) {
				// Because dic is the same object as data, this also adds "parties" to the caller's
				// dictionary; GuildUserData and FreeBattleData store their party arrays under the
				// same key.
				dic ["parties"] = s;
				foreach (object i in s as object[]) {
					party_list.Add (new BattlePartyData (i as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Same shape as FavoriteData but reads awakening from awake_cnt; GuildData uses it for the
	/// guild master's card.
	/// </summary>
	public class CharacterData : CharacterIconBase.Data
	{
		public MasterData.Character master;
		public string uid		= string.Empty;

		public CharacterData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("uid", out s)) {
				uid = s.ToString ();
			}
			if (data.TryGetValue ("mid", out s)) {
				mid = long.Parse (s.ToString ());
			}
			if (data.TryGetValue ("attr", out s)) {
				attr = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("awake_cnt", out s)) {
				awake = int.Parse (s.ToString ());
			}
			master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if( master != null ){
				rare = master.rare;
			}
		}
	}

	public class GuildData
	{
		public string gname		= string.Empty;
		public int glv			= 0;
		public int avglv		= 0;
		/// <summary>
		/// Starts as the localized no-setting text and is replaced only when policybtl is a valid
		/// index into policyTensText, so an out-of-range value such as -1 keeps the default.
		/// </summary>
		public string policy	= Localization.Get("FREE_BTL_NO_SETTING");
		public string mname		= string.Empty;
		public CharacterData mcard = null;
		public IDictionary<string,object> dic;

		public GuildData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("gname", out s)) {
				gname = s.ToString ();
			}
			if (data.TryGetValue ("glv", out s)) {
				glv = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("avglv", out s)) {
				avglv = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("policybtl", out s)) {
				int policyType = int.Parse (s.ToString ());
				if (policyType >= 0 && policyType < global::GuildData.GuildPolicyData.policyTensText.Count) {
					policy = global::GuildData.GuildPolicyData.policyTensText [policyType].ToString ();
				}
			}
			// The master's name and card sit in a nested gmaster dictionary; a non-dictionary
			// value leaves mname empty and mcard null.
			if (data.TryGetValue ("gmaster", out s)) {
				IDictionary<string,object> dex = s as IDictionary<string, object>;
				if (dex != null) {
					if (dex.TryGetValue ("mname", out s)) {
						mname = s.ToString ();
					}
					if (dex.TryGetValue ("mcard", out s)) {
						mcard = new CharacterData (s as IDictionary<string, object>);
					}
				}
			}
		}
	}

	/// <summary>
	/// Guild matchup: my_user_info fills hostUser, vs_user_info fills chgrUser, and only the
	/// opposing side's parties are read, from vs_party_list.
	/// </summary>
	public class GuildUserData
	{
		public int status	= 0;
		public UserData hostUser = null;
		public UserData chgrUser = null;
		public List<BattlePartyData> party_list = new List<BattlePartyData>();
		public IDictionary<string,object> dic;

		public GuildUserData(IDictionary<string, object> data)
		{
			dic = data;
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("status", out s)) {
				status = int.Parse (s.ToString ());
			}
			if (data.TryGetValue ("my_user_info", out s) && s != null) {
				hostUser = new UserData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("vs_user_info", out s) && s != null) {
				chgrUser = new UserData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("vs_party_list", out s)) {
				dic ["parties"] = s;
				foreach (object i in s as object[]) {
					party_list.Add (new BattlePartyData (i as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Top-level free battle data: banner, flags, own parties, own guild and the closed tournament
	/// ID, image, title and info strings, all optional.
	/// </summary>
	public class FreeBattleData
	{
		public BannerData banner		= null;
		public bool account_flg			= false;
		public bool secret_flg			= false;
		public GuildData guild			= null;
		public bool battalion_flg		= false;
		public List<BattlePartyData> party_list = new List<BattlePartyData>();
		public IDictionary<string,object> dic;
		
		public string closedID 			= string.Empty;
		public string closedTitle 		= string.Empty;
		public string closedInfo 		= string.Empty;
		public string closedImage 		= string.Empty;

		public FreeBattleData(IDictionary<string, object> data)
		{
			dic = data;
			if (data == null) {
				return;
			}
			object s;
			if (data.TryGetValue ("banner", out s) && s != null) {
				banner = new BannerData (s as IDictionary<string, object>);
			}
			// A flag is true only when its value's text is exactly "1"; any other value, such as
			// "true" or 2, reads as false.
			if (data.TryGetValue ("sp_account_flg", out s)) {
				account_flg = s.ToString () == "1";
			}
			if (data.TryGetValue ("secret_flg", out s)) {
				secret_flg = s.ToString () == "1";
			}
			if (data.TryGetValue ("my_party_list", out s)) {
				dic ["parties"] = s;
				foreach (object i in s as object[]) {
					party_list.Add (new BattlePartyData (i as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue ("my_guild", out s) && s != null) {
				guild = new GuildData (s as IDictionary<string, object>);
			}
			if (data.TryGetValue ("closed_id", out s)) {
				closedID = s.ToString ();
			}
			if (data.TryGetValue ("closed_img", out s)) {
				closedImage = s.ToString ();
			}
			if (data.TryGetValue ("closed_title", out s)) {
				closedTitle = s.ToString ();
			}
			if (data.TryGetValue ("closed_info", out s)) {
				closedInfo = s.ToString ();
			}
			if (data.TryGetValue ("battalion_flg", out s)) {
				battalion_flg = s.ToString () == "1";
			}
		}
	}
}
