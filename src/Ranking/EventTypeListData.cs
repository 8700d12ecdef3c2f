using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// One event of the event ranking list; sub_type is the event id, which also names its banner
	/// bundle.
	/// </summary>
	public class EventTypeListData
	{
		public int type;
		public string sub_type = string.Empty;
		public BannerData banner;

		public EventTypeListData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("type", out obj)) {
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("sub_type", out obj)) {
				sub_type = obj.ToString();
			}
			data.TryGetValue("banner", out obj);
			banner = new BannerData(obj as IDictionary<string, object>);
		}
	}
}
