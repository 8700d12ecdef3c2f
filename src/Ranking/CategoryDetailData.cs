using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// The ranking/category/detail/ reply: one ranking's rows, the player's own row, its banner and
	/// the months its past rankings cover.
	/// </summary>
	public class CategoryDetailData
	{
		public RANKCATEGORY category;
		public int type;
		public int sub_type;
		public string sub_name = string.Empty;
		/// <summary>
		/// The rookie ranking's period text.
		/// </summary>
		public string rookieTerm = string.Empty;
		public BannerData banner;
		public RankingUserData my_data;
		public List<RankingUserData> user_list = new List<RankingUserData>();
		public List<DayInfoData> term_list = new List<DayInfoData>();

		public CategoryDetailData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("category", out obj)) {
				category = (RANKCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("type", out obj)) {
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("sub_type", out obj)) {
				sub_type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("sub_name", out obj)) {
				sub_name = obj.ToString();
			}
			if (data.TryGetValue("rookie_term", out obj)) {
				rookieTerm = obj.ToString();
			}
			data.TryGetValue("banner", out obj);
			banner = new BannerData(obj as IDictionary<string, object>);
			// The player's row is always there, empty when the reply has none.
			data.TryGetValue("my_data", out obj);
			my_data = new RankingUserData(obj as IDictionary<string, object>);
			if (data.TryGetValue("user_list", out obj)) {
				foreach (object o in obj as object[]) {
					user_list.Add(new RankingUserData(o as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("term_list", out obj)) {
				foreach (object o in obj as object[]) {
					term_list.Add(new DayInfoData(o as IDictionary<string, object>));
				}
			}
		}
	}
}
