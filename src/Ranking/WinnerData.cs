/*
 * Builds one first-place record from a reply map, parsing category and type from their text and
 * wrapping a non-null rankdata in a RankingUserData.
 */
using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// The first place of one ranking type of a category.
	/// </summary>
	public class WinnerData
	{
		public RANKCATEGORY category;
		public int type;
		public RankingUserData rankdata;

		public WinnerData(IDictionary<string, object> data)
		{
			// A null map leaves every field at its default: category 0, type 0 and rankdata null.
			if (data == null) {
				return;
			}
			object obj;
			if (data.TryGetValue("category", out obj)) {
				category = (RANKCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("type", out obj)) {
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rankdata", out obj) && obj != null) {
				rankdata = new RankingUserData(obj as IDictionary<string, object>);
			}
		}
	}
}
