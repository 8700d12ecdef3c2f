using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The area of the player's tournament: which area, which time it is held (total_count overall,
	/// local_count in the area) and the player's stage in it.
	/// </summary>
	public class AreaInfoData
	{
		public int aid;
		public string name = string.Empty;
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;
		public int total_count;
		public int local_count;

		public AreaInfoData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("aid", out wk)) aid = int.Parse(wk.ToString());
			if (data.TryGetValue("name", out wk)) name = wk.ToString();
			if (data.TryGetValue("type", out wk)) type = (ENTRYTYPE)int.Parse(wk.ToString());
			if (data.TryGetValue("total_count", out wk)) total_count = int.Parse(wk.ToString());
			if (data.TryGetValue("local_count", out wk)) local_count = int.Parse(wk.ToString());
		}

		/// <summary>
		/// The area name with the time it is held, as the past titles show it.
		/// </summary>
		public string GetTitle()
		{
			return Localization.Format("TNMT_AREA_ORDINAL_FORMAT", name, total_count);
		}
	}
}
