using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// One row of a tournament ranking. enableLastType is not from the reply: the list that shows
	/// the row sets it to put the last stage before the score.
	/// </summary>
	public class RankingUserData
	{
		public string uname = string.Empty;
		public int title1;
		public int title2;
		public string guildname = string.Empty;
		public FavoriteData favorite;
		public int rank;
		public long score;
		public string lasttype = string.Empty;
		public bool enableLastType;

		public RankingUserData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("uname", out wk)) uname = wk.ToString();
			if (data.TryGetValue("title1", out wk)) title1 = int.Parse(wk.ToString());
			if (data.TryGetValue("title2", out wk)) title2 = int.Parse(wk.ToString());
			if (data.TryGetValue("guildname", out wk)) guildname = wk.ToString();
			if (data.TryGetValue("favorite", out wk) && wk != null) favorite = new FavoriteData(wk as IDictionary<string, object>);
			if (data.TryGetValue("rank", out wk)) rank = int.Parse(wk.ToString());
			if (data.TryGetValue("score", out wk)) score = long.Parse(wk.ToString());
			if (data.TryGetValue("lasttype", out wk)) lasttype = wk.ToString();
		}
	}
}
