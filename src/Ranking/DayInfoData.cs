using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// A month a past ranking can be shown for; label is its pager text, set by the popup.
	/// </summary>
	public class DayInfoData
	{
		public int year;
		public int month;
		public string label = string.Empty;

		public DayInfoData(int year, int month)
		{
			this.year = year;
			this.month = month;
		}

		public DayInfoData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("year", out obj)) {
				year = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("month", out obj)) {
				month = int.Parse(obj.ToString());
			}
		}
	}
}
