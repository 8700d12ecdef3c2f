namespace Tournament
{
	/// <summary>
	/// The stage a player is at, as the server numbers it: not entered, the first round, the second
	/// round or the repechage (days 4 and 5), the final round and the ranking decider.
	/// </summary>
	public enum ENTRYTYPE
	{
		NOENTRY,
		ENTRY,
		SECONDROUND,
		CONSOLATION,
		FINALROUND,
		DECIDE,
	}
}
