using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// A ranking banner; an empty url means the banner comes from the event's asset bundle.
	/// </summary>
	public class BannerData
	{
		public string url = string.Empty;

		public BannerData(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}
			object obj;
			if (data.TryGetValue("url", out obj)) {
				url = obj.ToString();
			}
		}
	}
}
