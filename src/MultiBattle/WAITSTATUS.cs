namespace MultiBattle
{
	/// <summary>
	/// State of a room ("roomsts"). 0 is a room still gathering members; STARTWAIT is the start
	/// countdown, START the battle under way.
	/// </summary>
	public enum WAITSTATUS
	{
		STARTWAIT = 1,
		START = 2,
	}
}
