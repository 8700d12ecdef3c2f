using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// One row of a ranking: the user (or, in skill rankings, the skill id in uid), the favourite
	/// character's icon, rank and score. A uid or rank of 0 means nobody is ranked there.
	/// </summary>
	public class RankingUserData
	{
		public long uid;
		public string uname = string.Empty;
		public string gname = string.Empty;
		public int rank;
		public string score = string.Empty;
		public int title1;
		public int title2;
		public CharacterIconBase.Data favorite;

		public RankingUserData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object obj;
			if (data.TryGetValue("uid", out obj)) {
				uid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("uname", out obj)) {
				uname = obj.ToString();
			}
			if (data.TryGetValue("gname", out obj)) {
				gname = obj.ToString();
			}
			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("score", out obj)) {
				score = obj.ToString();
			}
			if (data.TryGetValue("title1", out obj)) {
				title1 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("title2", out obj)) {
				title2 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("favorite", out obj) && obj != null) {
				favorite = new CharacterIconBase.Data(obj as IDictionary<string, object>);
			}
		}
	}
}
