using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// One past tournament of an area and the player's rank in it (0 when they did not enter).
	/// </summary>
	public class PastRankingListData
	{
		public int total_count;
		public int local_count;
		public int my_rank;

		public PastRankingListData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("total_count", out wk)) total_count = int.Parse(wk.ToString());
			if (data.TryGetValue("local_count", out wk)) local_count = int.Parse(wk.ToString());
			if (data.TryGetValue("my_rank", out wk)) my_rank = int.Parse(wk.ToString());
		}
	}
}
