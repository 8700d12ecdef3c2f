using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// A tournament battle's points: the result and its points, the points for members left, hp and
	/// turns, their total, and the player's rank and total points after it.
	/// </summary>
	public class TournamentInfoData
	{
		public string area_name = string.Empty;
		public ENTRYTYPE type = ENTRYTYPE.ENTRY;
		public RESULTTYPE res;
		public int result_pt;
		public int live_pt;
		public int hp_pt;
		public int turn_pt;
		public int get_pt;
		public int total_pt;
		public int rank;

		public TournamentInfoData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("area_name", out wk)) area_name = wk.ToString();
			if (data.TryGetValue("type", out wk)) type = (ENTRYTYPE)int.Parse(wk.ToString());
			if (data.TryGetValue("res", out wk)) res = (RESULTTYPE)int.Parse(wk.ToString());
			if (data.TryGetValue("result_pt", out wk)) result_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("live_pt", out wk)) live_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("hp_pt", out wk)) hp_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("turn_pt", out wk)) turn_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("get_pt", out wk)) get_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("total_pt", out wk)) total_pt = int.Parse(wk.ToString());
			if (data.TryGetValue("rank", out wk)) rank = int.Parse(wk.ToString());
		}

		/// <summary>
		/// The name of the round the battle belonged to.
		/// </summary>
		public string GetRound()
		{
			switch (type)
			{
			case ENTRYTYPE.SECONDROUND:
				return Localization.Get("TNMT_ROUND_2");
			case ENTRYTYPE.CONSOLATION:
				return Localization.Get("TNMT_REPECHAGE");
			case ENTRYTYPE.FINALROUND:
				return Localization.Get("TNMT_FINAL");
			case ENTRYTYPE.DECIDE:
				return Localization.Get("TNMT_DECIDE");
			default:
				return Localization.Get("TNMT_ROUND_1");
			}
		}
	}
}
