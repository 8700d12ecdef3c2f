using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament's period, as the texts shown for its start and end.
	/// </summary>
	public class ScheduleData
	{
		public string start = string.Empty;
		public string end = string.Empty;

		public ScheduleData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("start", out wk)) start = wk.ToString();
			if (data.TryGetValue("end", out wk)) end = wk.ToString();
		}
	}
}
