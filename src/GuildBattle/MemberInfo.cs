using System.Collections.Generic;
using System.Linq;

namespace GuildBattle
{
	/// <summary>
	/// A guild member in the battle: party characters, name, wins, points, and whether the member
	/// has entered ("entry" 1).
	/// </summary>
	public class MemberInfo
	{
		public string name = string.Empty;
		public int wins;
		public long point;
		public bool entry;
		public List<CharacterIconBase.Data> chara = new List<CharacterIconBase.Data>();

		public MemberInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("wins", out obj))
			{
				wins = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("point", out obj))
			{
				point = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("entry", out obj))
			{
				entry = int.Parse(obj.ToString()) == 1;
			}
			if (data.TryGetValue("chara", out obj))
			{
				chara = (obj as object[]).Select(o => new CharacterIconBase.Data(o as IDictionary<string, object>)).ToList();
			}
		}
	}
}
