namespace QuestData
{
	/// <summary>
	/// Result of a special quest.
	/// </summary>
	public class SpecialData
	{
		/// <summary>
		/// How far the battalion got: the area reached, characters left alive, turns taken and the
		/// event rank.
		/// </summary>
		public class Rank
		{
			public string areaName = string.Empty;
			public int aliveNum;
			public int turnNum;
			public int rank;
		}
	}
}
