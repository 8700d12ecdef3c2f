using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// One guild of the battle as the entry and status replies give it: id, name, points, rank
	/// flag, the number of its emblem animation, its chain count and the effect (miracle) it has
	/// running, 0 for none.
	/// </summary>
	public class GuildInfo
	{
		public long gid;
		public string name = string.Empty;
		public int point;
		public int rank;
		public int anim;
		public int chain;
		public int efid;

		public GuildInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("gid", out obj))
			{
				gid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("point", out obj))
			{
				point = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rank", out obj))
			{
				rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("anim", out obj))
			{
				anim = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("chain", out obj))
			{
				chain = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("efid", out obj))
			{
				efid = int.Parse(obj.ToString());
			}
		}
	}
}
