using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// A sub-type of a ranking type (a group, an attribute, a priest's master id, an event), its
	/// title and its first place.
	/// </summary>
	public class SubTypeListData
	{
		public string sub_type = string.Empty;
		public string title = string.Empty;
		public RankingUserData top_ranker;

		public SubTypeListData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("sub_type", out obj)) {
				sub_type = obj.ToString();
			}
			if (data.TryGetValue("title", out obj)) {
				title = obj.ToString();
			}
			if (data.TryGetValue("top_ranker", out obj) && obj != null) {
				top_ranker = new RankingUserData(obj as IDictionary<string, object>);
			}
		}
	}
}
