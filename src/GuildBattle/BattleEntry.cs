using System.Collections.Generic;
using System.Linq;

namespace GuildBattle
{
	/// <summary>
	/// The guildbattle/entry/ reply: rcode 0 when the battle can be entered, this player's guild
	/// id, the party's characters, the guilds of the battle and the first status; the guild's MP
	/// per kind with the effects it can start, the usable items and the guild's members.
	/// </summary>
	public class BattleEntry
	{
		public int rcode;
		public long gid;
		public List<CharacterIconBase.Data> chara = new List<CharacterIconBase.Data>();
		public List<GuildInfo> guild = new List<GuildInfo>();
		public GuildStatus status;
		public IDictionary<int, long> mps = new Dictionary<int, long>();
		public List<EffectInfo> effect = new List<EffectInfo>();
		public List<ItemInfo> item = new List<ItemInfo>();
		public List<MemberInfo> member = new List<MemberInfo>();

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
			if (data.TryGetValue("mps", out obj))
			{
				mps = ReadMps(obj);
			}
			if (data.TryGetValue("effect", out obj))
			{
				effect = (obj as object[]).Select(o => new EffectInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("item", out obj))
			{
				item = (obj as object[]).Select(o => new ItemInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("member", out obj))
			{
				member = (obj as object[]).Select(o => new MemberInfo(o as IDictionary<string, object>)).ToList();
			}
		}

		/// <summary>
		/// MP per kind: a map from the kind's number to the amount.
		/// </summary>
		internal static IDictionary<int, long> ReadMps(object obj)
		{
			return (obj as IDictionary<string, object>).ToDictionary(kv => int.Parse(kv.Key), kv => long.Parse(kv.Value.ToString()));
		}
	}
}
