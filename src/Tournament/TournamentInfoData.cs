namespace Tournament
{
	/// <summary>
	/// A tournament battle's points: the result and its points, the points for members left, hp and
	/// turns, their total, and the player's rank and total points after it.
	/// </summary>
	public class TournamentInfoData
	{
		public string area_name = string.Empty;
		public ENTRYTYPE type = ENTRYTYPE.ENTRY;
		public RESULTTYPE res;
		public int result_pt;
		public int live_pt;
		public int hp_pt;
		public int turn_pt;
		public int get_pt;
		public int total_pt;
		public int rank;

		/// <summary>
		/// The name of the round the battle belonged to.
		/// </summary>
		public string GetRound()
		{
			switch (type)
			{
			case ENTRYTYPE.SECONDROUND:
				return Localization.Get("TNMT_ROUND_2");
			case ENTRYTYPE.CONSOLATION:
				return Localization.Get("TNMT_REPECHAGE");
			case ENTRYTYPE.FINALROUND:
				return Localization.Get("TNMT_FINAL");
			case ENTRYTYPE.DECIDE:
				return Localization.Get("TNMT_DECIDE");
			default:
				return Localization.Get("TNMT_ROUND_1");
			}
		}
	}
}
