using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The player's own row of a tournament ranking; favorite is null when the player has no entry.
	/// </summary>
	public class RankingMyData : RankingUserData
	{
		public RankingMyData(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
