/*
 * Turns one area of a past-history reply into its id, name and past tournaments, wrapping each
 * ranking_list entry in a PastRankingListData in reply order.
 */
using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// An area with the past tournaments held in it.
	/// </summary>
	public class PastHistoryAreaData
	{
		public int aid;
		public string name = string.Empty;
		public List<PastRankingListData> ranking_list = new List<PastRankingListData>();

		public PastHistoryAreaData(IDictionary<string, object> data)
		{
			// With no data the area keeps aid 0 (no area), an empty name and an empty list.
			if (data == null) return;

			object wk;
			if (data.TryGetValue("aid", out wk)) aid = int.Parse(wk.ToString());
			if (data.TryGetValue("name", out wk)) name = wk.ToString();
			if (data.TryGetValue("ranking_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					ranking_list.Add(new PastRankingListData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
