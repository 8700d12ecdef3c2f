/*
 * Builds one ranking category's top data from a reply dictionary. The category comes from the
 * scene parameter through convertToRankCategoryFrom, and each of the three arrays becomes a list
 * of its row type, in reply order.
 */
using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// The ranking/category/top/ reply: the category's ranking types (or events) and the months
	/// its past rankings cover.
	/// </summary>
	public class CategoryData
	{
		public AddSceneParam sceneParam;
		public RANKCATEGORY category;
		public List<TypeListData> type_list = new List<TypeListData>();
		public List<EventTypeListData> event_list = new List<EventTypeListData>();
		public List<DayInfoData> term_list = new List<DayInfoData>();

		public CategoryData(AddSceneParam sceneParam, IDictionary<string, object> data)
		{
			this.sceneParam = sceneParam;
			// Derived from the scene parameter, not read from the reply: for example EVENT_GUILD
			// gives GUILD and ROOKIE_HISTORY gives ROOKIE.
			this.category = sceneParam.convertToRankCategoryFrom();

			object obj;
			// A missing key leaves its list empty rather than null.
			if (data.TryGetValue("type_list", out obj)) {
				foreach (object o in obj as object[]) {
					type_list.Add(new TypeListData(o as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("event_list", out obj)) {
				foreach (object o in obj as object[]) {
					event_list.Add(new EventTypeListData(o as IDictionary<string, object>));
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
