namespace Ranking
{
	/// <summary>
	/// Which ranking the RankingCommon scene opens on.
	/// </summary>
	public enum AddSceneParam
	{
		COLOSSEUM_REALTIME,
		COLOSSEUM_MONTHLY,
		COLOSSEUM_WEEKLY,
		COLOSSEUM_DAILY,
		COLOSSEUM_MANIAC,
		ROOKIE_REALTIME,
		ROOKIE_HISTORY,
		EVENT_PERSONAL,
		EVENT_GUILD,
		GUILD_INSIDE,
		FAVORITE,
	}
}
