using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// One battle of the tournament history: both players (the player first), the battle number,
	/// the points won and when; spacer marks a spacer row.
	/// </summary>
	public class HistoryListData
	{
		public bool spacer;
		public int battle_no;
		public int win;
		public long score;
		public long rectime;
		public List<ColosseumData.User> user_list = new List<ColosseumData.User>();
	}
}
