/*
 * Turns a decoded member record into a MemberData, including a favorite CharaData, the characters
 * nested under a "party" map and a list of sound ids. CharaData extends the base icon data and
 * adds a monster flag. Each key is optional, and a missing key keeps the field default. A flag is
 * true only when its value's text is exactly "1". After msid is read, the constructor looks up a
 * master entry through DataManager, so that singleton must be ready before any member with a
 * nonzero msid is parsed.
 */
using System.Collections.Generic;

namespace MultiBattle
{
	public class CharaData : CharacterIconBase.Data
	{
		public bool isMonster = false;

		public CharaData()
		{
		}

		public CharaData(IDictionary<string, object> data) : base(data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("ismonster", out d))
			{
				// A boxed bool true prints as "True", so it reads as false here; only the text "1"
				// sets the flag.
				isMonster = ( d.ToString() == "1" );
			}
		}
	}

	public class MemberData
	{
		public int level = 0;	
		/// <summary>
		/// "0" and the empty string both mean no member; see isEnable.
		/// </summary>
		public string uid = "0";
		public string uname = string.Empty;
		public int title1 = 0;
		public int title2 = 0;
		public long leader = 0;
		public long msid = 0;
		public int voice = 0;
		public int bpt = 0;
		public bool ready = false;
		public string gname = string.Empty;
		public long lastplay = 0;
		public int friend = 0;
		public bool invited = false;
		/// <summary>
		/// Starts as an empty CharaData, so Reload can read favorite.mid without a null check when
		/// the key is absent.
		/// </summary>
		public CharaData favorite = new CharaData();
		public List<CharaData> chars = new List<CharaData>();
		public int pid;
		public MasterData.MultiSkill master;
		public List<int> skill_se = new List<int>();
		public string anime = "multi_cutin_1";

		public MemberData()
		{
		}

		public MemberData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("uid", out d))
			{
				uid = d.ToString();
			}
			if (data.TryGetValue("level", out d))
			{
				level = int.Parse(d.ToString());
			}
			if (data.TryGetValue("uname", out d))
			{
				uname = d.ToString();
			}
			if (data.TryGetValue("title1", out d))
			{
				title1 = int.Parse(d.ToString());
			}
			if (data.TryGetValue("title2", out d))
			{
				title2 = int.Parse(d.ToString());
			}
			if (data.TryGetValue("leader", out d))
			{
				leader = long.Parse(d.ToString());
			}
			if (data.TryGetValue("msid", out d))
			{
				msid = long.Parse(d.ToString());
			}
			if (data.TryGetValue("voice", out d))
			{
				voice = int.Parse(d.ToString());
			}
			if (data.TryGetValue("bpt", out d))
			{
				bpt = int.Parse(d.ToString());
			}
			if (data.TryGetValue("ready", out d))
			{
				ready = ( d.ToString() == "1" );
			}
			if (data.TryGetValue("gname", out d))
			{
				gname = d.ToString();
			}
			if (data.TryGetValue("lastplay", out d))
			{
				lastplay = long.Parse(d.ToString());
			}
			if (data.TryGetValue("isfriend", out d))
			{
				friend = int.Parse(d.ToString());
			}
			if (data.TryGetValue("isinvite", out d))
			{
				invited = ( d.ToString() == "1" );
			}
			if (data.TryGetValue("favorite", out d))
			{
				favorite = new CharaData(d as IDictionary<string, object>);
			}
			if (data.TryGetValue("anime", out d))
			{
				anime = d.ToString();
			}

			// pid and chars come only from the nested "party" map; a party value that is not a map
			// is skipped, which leaves pid at 0 and chars empty.
			if (data.TryGetValue("party", out d))
			{
				var party = d as IDictionary<string, object>;
				if (party != null)
				{
					if (party.TryGetValue("pid", out d))
					{
						pid = int.Parse(d.ToString());
					}

					if (party.TryGetValue("chars", out d))
					{
						foreach (var c in d as object[])
						{
							chars.Add(new CharaData(c as IDictionary<string, object>));
						}
					}
				}
			}

			if (data.TryGetValue("seids", out d))
			{
				foreach (var c in d as object[])
				{
					skill_se.Add(int.Parse(c.ToString()));
				}
			}

			// An msid of 0 means there is no master entry, and master stays null.
			if (msid != 0)
			{
				master = DataManager.instance.GetMultiMaster(msid);
			}
		}

		/// <summary>
		/// A member built from null data keeps uid "0" and so is not enabled.
		/// </summary>
		public bool isEnable
		{
			get
			{
				return !string.IsNullOrEmpty(uid) && uid != "0";
			}
		}
	}
}
