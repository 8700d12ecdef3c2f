namespace Ranking
{
	/// <summary>
	/// The period a ranking covers, sent as "term".
	/// </summary>
	public enum TERMTYPE
	{
		TOTAL,
		MONTH,
		WEEKLY,
		TODAY,
	}
}
