namespace Tournament
{
	/// <summary>
	/// A battle's result as the server numbers it; the first four follow ResultStar.TYPE. SELF marks
	/// the player's own row, UNSELECTED an opponent not fought yet, OLD_DEFENDER a finalist still to
	/// be fought.
	/// </summary>
	public enum RESULTTYPE
	{
		NONE,
		LOSE,
		WIN,
		EXCELENT,
		SELF,
		UNSELECTED,
		OLD_DEFENDER,
	}
}
