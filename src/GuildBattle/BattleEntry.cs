using System.Collections.Generic;
using System.Linq;

namespace GuildBattle
{
	/// <summary>
	/// The guildbattle/entry/ reply: rcode 0 when the battle can be entered, this player's guild
	/// id, the party's characters, the guilds of the battle and the first status.
	/// </summary>
	public class BattleEntry
	{
		public int rcode;
		public long gid;
		public List<CharacterIconBase.Data> chara = new List<CharacterIconBase.Data>();
		public List<GuildInfo> guild = new List<GuildInfo>();
		public GuildStatus status;

		public BattleEntry(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("rcode", out obj))
			{
				rcode = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("gid", out obj))
			{
				gid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("chara", out obj))
			{
				chara = (obj as object[]).Select(o => new CharacterIconBase.Data(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("guild", out obj))
			{
				guild = (obj as object[]).Select(o => new GuildInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("status", out obj))
			{
				status = new GuildStatus(obj as IDictionary<string, object>);
			}
		}
	}
}
