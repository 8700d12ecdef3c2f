using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// A party the player can take into a tournament battle.
	/// </summary>
	public class BattlePartyData
	{
		public long pid;
		public string name = string.Empty;
		public int bpt;
		public List<BattleCharaData> charas = new List<BattleCharaData>();

		public BattlePartyData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("pid", out wk)) pid = long.Parse(wk.ToString());
			if (data.TryGetValue("name", out wk)) name = wk.ToString();
			if (data.TryGetValue("bpt", out wk)) bpt = int.Parse(wk.ToString());
			if (data.TryGetValue("chars", out wk))
			{
				foreach (object o in wk as object[])
				{
					charas.Add(new BattleCharaData(o as IDictionary<string, object>));
				}
			}
		}

		/// <summary>
		/// Null for a slot past the party's characters.
		/// </summary>
		public BattleCharaData GetChara(int index)
		{
			return (0 <= index && index < charas.Count) ? charas[index] : null;
		}
	}
}
