using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/battle/ranking/ reply: the current ranking and the player's row, which is null
	/// when the reply has none.
	/// </summary>
	public class CurrentRankingData
	{
		public RankingMyData my_data;
		public List<RankingUserData> user_list = new List<RankingUserData>();

		public CurrentRankingData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("my_data", out wk) && wk != null) my_data = new RankingMyData(wk as IDictionary<string, object>);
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
