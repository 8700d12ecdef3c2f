using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// One battle of the tournament history: both players (the player first), the battle number,
	/// the points won and when. A null entry is a spacer row.
	/// </summary>
	public class HistoryListData
	{
		public bool spacer;
		public int battle_no;
		public int win;
		public long score;
		public long rectime;
		public List<ColosseumData.User> user_list = new List<ColosseumData.User>();

		public HistoryListData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			if (data == null)
			{
				spacer = true;
				return;
			}

			object wk;
			if (data.TryGetValue("battle_no", out wk)) battle_no = int.Parse(wk.ToString());
			if (data.TryGetValue("win", out wk)) win = int.Parse(wk.ToString());
			if (data.TryGetValue("score", out wk)) score = long.Parse(wk.ToString());
			if (data.TryGetValue("rectime", out wk)) rectime = long.Parse(wk.ToString());
			if (data.TryGetValue("user_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					user_list.Add(new ColosseumData.User(iconAsset, o as IDictionary<string, object>));
				}
			}
		}
	}
}
