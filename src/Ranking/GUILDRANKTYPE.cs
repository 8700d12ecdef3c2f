namespace Ranking
{
	/// <summary>
	/// Ranking types of the guild category; the event type lists guild events as banners.
	/// </summary>
	public enum GUILDRANKTYPE
	{
		NONE,
		[LocalizeText("RKG_TYPE_EVENT")]
		EVENT,
	}
}
