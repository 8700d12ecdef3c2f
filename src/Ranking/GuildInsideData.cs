using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// The ranking/guild/inside/ reply: the members' ranking in one guild event. A status other
	/// than 0 is an error whose text is statusMsg.
	/// </summary>
	public class GuildInsideData
	{
		public int status;
		public string statusMsg = string.Empty;
		public string eventId = string.Empty;
		public BannerData banner;
		/// <summary>
		/// Null when the reply has no row for the player.
		/// </summary>
		public RankingUserData my_data;
		public List<RankingUserData> user_list = new List<RankingUserData>();

		public GuildInsideData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("status", out obj)) {
				status = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("status_msg", out obj)) {
				statusMsg = obj.ToString();
			}
			if (data.TryGetValue("evid", out obj)) {
				eventId = obj.ToString();
			}
			data.TryGetValue("banner", out obj);
			banner = new BannerData(obj as IDictionary<string, object>);
			if (data.TryGetValue("my_data", out obj) && obj != null) {
				my_data = new RankingUserData(obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("user_list", out obj)) {
				foreach (object o in obj as object[]) {
					user_list.Add(new RankingUserData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
