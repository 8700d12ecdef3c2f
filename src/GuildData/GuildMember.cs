using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// One member (or applicant) of a guild with the favourite character shown as its icon and the
	/// profile values hp, atk, def and spd. "role" is 1 for the guild master and 2 for a sub master.
	/// </summary>
	public class GuildMember : CharacterIconBase.Data
	{
		public string uid = string.Empty;

		public string name = string.Empty;

		public int role;

		public int hp;

		public int atk;

		public int def;

		public int spd;

		public GuildMember(IDictionary<string, object> data) : base(data)
		{
			object obj;
			if (data.TryGetValue("uid", out obj))
			{
				uid = obj.ToString();
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("role", out obj))
			{
				role = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("hp", out obj))
			{
				hp = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("atk", out obj))
			{
				atk = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("def", out obj))
			{
				def = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("spd", out obj))
			{
				spd = int.Parse(obj.ToString());
			}
		}

		public bool IsMaster()
		{
			return role == 1;
		}

		public bool IsSubMaster()
		{
			return role == 2;
		}
	}
}
