using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// One battle of the history or movie list: both players and the battle totals. A null entry
	/// is a spacer row.
	/// </summary>
	public class HistoryData
	{
		public bool spacer;
		public User left;
		public User right;
		public int win;
		public int pickup;
		public int total_damage;
		public int total_turn;
		/// <summary>
		/// Minutes since the battle.
		/// </summary>
		public int rectime;
		public string group_name = string.Empty;

		public HistoryData(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			if (data == null) {
				spacer = true;
				return;
			}

			object obj;

			if (data.TryGetValue("left", out obj)) {
				left = new User(iconAsset, obj as IDictionary<string, object>);
			}

			if (data.TryGetValue("right", out obj)) {
				right = new User(iconAsset, obj as IDictionary<string, object>);
			}

			if (data.TryGetValue("win", out obj)) {
				win = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("pickup", out obj)) {
				pickup = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("total_damage", out obj)) {
				total_damage = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("total_turn", out obj)) {
				total_turn = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("rectime", out obj)) {
				rectime = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("group_name", out obj)) {
				group_name = obj.ToString();
			}
		}
	}
}
