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
	}
}
