using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/legend/ranking/ reply: the final ranking of a past tournament and the player's
	/// row, which is always there (without a favourite when the player did not enter).
	/// </summary>
	public class PastRankingData
	{
		public RankingMyData my_data;
		public List<RankingUserData> user_list = new List<RankingUserData>();

		public PastRankingData(IDictionary<string, object> data)
		{
			object wk = null;
			if (data != null) data.TryGetValue("my_data", out wk);
			my_data = new RankingMyData(wk as IDictionary<string, object>);

			if (data == null) return;

			if (data.TryGetValue("user_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					user_list.Add(new RankingUserData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
