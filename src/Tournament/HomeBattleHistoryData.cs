using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// One tournament day and the results of its battles (ENTRY for a battle not fought yet).
	/// </summary>
	public class HomeBattleHistoryData
	{
		public int day;
		public List<ResultStar.TYPE> battle_list = new List<ResultStar.TYPE>();

		public HomeBattleHistoryData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("day", out wk)) day = int.Parse(wk.ToString());
			if (data.TryGetValue("battle_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					battle_list.Add((ResultStar.TYPE)int.Parse(o.ToString()));
				}
			}
		}
	}
}
