using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// A ranking type of a category with its first place and, when it has them, its sub-types.
	/// </summary>
	public class TypeListData
	{
		public int type;
		public RankingUserData top_ranker;
		public List<SubTypeListData> sub_type_list = new List<SubTypeListData>();

		public TypeListData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("type", out obj)) {
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("top_ranker", out obj) && obj != null) {
				top_ranker = new RankingUserData(obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("sub_type_list", out obj)) {
				foreach (object o in obj as object[]) {
					sub_type_list.Add(new SubTypeListData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
