using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/legend/ranking/ reply: the final ranking of a past tournament and the player's
	/// row, which is always there (without a favourite when the player did not enter).
	/// </summary>
	public class PastRankingData : CurrentRankingData
	{
		public PastRankingData(IDictionary<string, object> data) : base(data)
		{
			if (my_data == null) my_data = new RankingMyData(null);
		}
	}
}
