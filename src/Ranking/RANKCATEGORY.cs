namespace Ranking
{
	/// <summary>
	/// Ranking categories as the server numbers them ("category"); the favourite-character
	/// ranking is 5, guild events 4 and personal events 6.
	/// </summary>
	public enum RANKCATEGORY
	{
		NONE,
		COLOSSEUM,
		ROOKIE,
		RAID,
		GUILD,
		FAVORITE,
		EVENT,
	}
}
