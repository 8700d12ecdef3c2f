using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// A character of a tournament party, with its level and stats.
	/// </summary>
	public class BattleCharaData : CharacterIconBase.Data
	{
		public int level;
		public int hp;
		public int offense;
		public int defense;
		public int agility;

		public BattleCharaData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("cid", out wk)) cid = wk.ToString();
			if (data.TryGetValue("mid", out wk)) mid = long.Parse(wk.ToString());
			if (data.TryGetValue("attr", out wk)) attr = int.Parse(wk.ToString());
			if (data.TryGetValue("rare", out wk)) rare = int.Parse(wk.ToString());
			if (data.TryGetValue("awake", out wk)) awake = int.Parse(wk.ToString());
			if (data.TryGetValue("level", out wk)) level = int.Parse(wk.ToString());
			if (data.TryGetValue("hp", out wk)) hp = int.Parse(wk.ToString());
			if (data.TryGetValue("offense", out wk)) offense = int.Parse(wk.ToString());
			if (data.TryGetValue("defense", out wk)) defense = int.Parse(wk.ToString());
			if (data.TryGetValue("agility", out wk)) agility = int.Parse(wk.ToString());
		}
	}
}
