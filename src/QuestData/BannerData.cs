using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// A banner image shown while an event runs.
	/// </summary>
	public class BannerData
	{
		public string imageUrl = string.Empty;

		/// <summary>
		/// A null map keeps the empty URL.
		/// </summary>
		public BannerData(Dictionary<string, object> data)
		{
			object obj;
			if (data != null && data.TryGetValue("imgurl", out obj))
			{	// imgurl:String/バナー画像URL
				imageUrl = obj.ToString();
			}
		}
	}
}
