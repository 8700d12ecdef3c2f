/*
 * Turns profile response dictionaries into plain objects. Char reads one character and looks up
 * its name in master data. Party reads a party and builds a Char for each entry under chars. Guild
 * reads guild control and stat values, while User and Parties only hold values. Missing keys leave
 * the defaults, and present values are turned into text with ToString and then parsed, so a
 * non-numeric value throws.
 */
using System.Collections.Generic;

namespace CharacterProfileData
{
	public class Char : CharacterIconBase.Data
	{
		public string cname = string.Empty;

		public Char(IDictionary<string, object> data)
		{
			if (data.TryGetValue("mid", out object value))
			{
				mid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("cid", out value))
			{
				cid = value.ToString();
			}
			if (data.TryGetValue("attr", out value))
			{
				attr = int.Parse(value.ToString());
			}
			if (data.TryGetValue("awake", out value))
			{
				awake = int.Parse(value.ToString());
			}
			// When both keys are present, awake_cnt is the value kept, since it is read second.
			if (data.TryGetValue("awake_cnt", out value))
			{
				awake = int.Parse(value.ToString());
			}
			if (data.TryGetValue("rare", out value))
			{
				rare = int.Parse(value.ToString());
			}
			// The lookup uses the mid parsed above; cname stays empty when master data has no
			// entry.
			MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
			if (character != null)
			{
				cname = character.name;
			}
		}
	}

	public class Party
	{
		public int pid;

		public string name;

		public long bpt;

		public List<Char> chars = new List<Char>();

		public bool is_empty
		{
			get
			{
				return chars.Count > 0;
			}
		}

		public Party(IDictionary<string, object> data)
		{
			if (data.TryGetValue("pid", out object value))
			{
				pid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("bpt", out value))
			{
				bpt = long.Parse(value.ToString());
			}
			// Each element of chars must be a dictionary; elements become Char objects in response
			// order.
			if (data.TryGetValue("chars", out value))
			{
				object[] obj = value as object[];
				foreach (object item in obj)
				{
					chars.Add(new Char(item as IDictionary<string, object>));
				}
			}
		}
	}

	public class Parties
	{
		private List<Party> parties = new List<Party>();

		public void Add(IDictionary<string, object> data)
		{
			parties.Add(new Party(data));
		}

		/// <summary>
		/// Out-of-range or negative idx returns null instead of throwing.
		/// </summary>
		public Party Get(int idx)
		{
			try
			{
				return parties[idx];
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}

	public class User
	{
		public string userID;

		public string userName;

		public int userRank;

		public TitleData userTitle;

		public User(string id, string name, int rank, TitleData t)
		{
			userID = id;
			userName = name;
			userRank = rank;
			userTitle = t;
		}
	}

	public class Guild
	{
		public int ctrlType;

		public int profHP;

		public int profAtk;

		public int profDef;

		public int profSpd;

		public int bookMark;

		public Guild(IDictionary<string, object> data)
		{
			ctrlType = 0;
			profHP = 0;
			profAtk = 0;
			profDef = 0;
			profSpd = 0;
			bookMark = 0;
			// ctrl becomes ctrlType, which CharacterProfile maps to the guild button label.
			if (data.TryGetValue("ctrl", out object value))
			{
				ctrlType = int.Parse(value.ToString());
			}
			if (data.TryGetValue("hp", out value))
			{
				profHP = int.Parse(value.ToString());
			}
			if (data.TryGetValue("atk", out value))
			{
				profAtk = int.Parse(value.ToString());
			}
			if (data.TryGetValue("def", out value))
			{
				profDef = int.Parse(value.ToString());
			}
			if (data.TryGetValue("spd", out value))
			{
				profSpd = int.Parse(value.ToString());
			}
			if (data.TryGetValue("bookmark", out value))
			{
				bookMark = int.Parse(value.ToString());
			}
		}
	}
}
