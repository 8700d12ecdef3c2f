using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// The SHINOU event part of colosseum/top/: the event round, its period, the player's event
	/// points and rank, and the event's top player.
	/// </summary>
	public class ShinouData
	{
		public int ev_type;
		public string ev_subtype = string.Empty;
		public int ev_num;
		public string ev_period = string.Empty;
		public int ev_point;
		public int ev_rank;
		/// <summary>
		/// The rank image's name in the "colosseum/shinou/rank" bundle.
		/// </summary>
		public string evgname = string.Empty;
		public TopUser top_user;

		public ShinouData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("ev_type", out obj)) {
				ev_type = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("ev_subtype", out obj)) {
				ev_subtype = obj.ToString();
			}

			if (data.TryGetValue("ev_num", out obj)) {
				ev_num = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("ev_period", out obj)) {
				ev_period = obj.ToString();
			}

			if (data.TryGetValue("ev_point", out obj)) {
				ev_point = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("ev_rank", out obj)) {
				ev_rank = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("evgname", out obj)) {
				evgname = obj.ToString();
			}

			if (data.TryGetValue("top_user", out obj) && obj != null) {
				top_user = new TopUser(loaders, obj as IDictionary<string, object>);
			}
		}
	}
}
