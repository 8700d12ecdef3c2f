namespace Tournament
{
	/// <summary>
	/// The values of the tournament replies' flags.
	/// </summary>
	public static class APIManager
	{
		/// <summary>
		/// view_type: 0 not entered (or entry refused), 1 during the tournament, 2 the result.
		/// </summary>
		public enum VIEWTYPE
		{
			ENTRY,
			TOURNAMENT,
			RESULT,
		}

		/// <summary>
		/// battle_flg; TournamentHome.MSGTYPE follows this order.
		/// </summary>
		public enum BATTLE_FLAG
		{
			NONE,
			OK,
			ENTRY,
			NOBATTLE,
			COLLECT,
		}

		/// <summary>
		/// lose_flg: OK while the player has not lost.
		/// </summary>
		public enum USER_STATUS
		{
			OK,
			LOSE,
		}

		/// <summary>
		/// decide_flg: OK once the player's final rank is decided.
		/// </summary>
		public enum DEFINE_FLAG
		{
			NONE,
			OK,
		}
	}
}
