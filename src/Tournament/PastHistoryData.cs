using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/legend/history/ reply: every area with its past tournaments.
	/// </summary>
	public class PastHistoryData
	{
		public List<PastHistoryAreaData> area_list = new List<PastHistoryAreaData>();

		public PastHistoryData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("area_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					area_list.Add(new PastHistoryAreaData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
