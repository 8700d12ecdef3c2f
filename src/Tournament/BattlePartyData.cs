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

		/// <summary>
		/// Null for a slot past the party's characters.
		/// </summary>
		public BattleCharaData GetChara(int index)
		{
			return (0 <= index && index < charas.Count) ? charas[index] : null;
		}
	}
}
