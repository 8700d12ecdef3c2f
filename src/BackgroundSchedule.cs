using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time-of-day schedule of the home background. The home/ reply's "bg_setting" lists under
/// "schedule" from which hour each background sprite set is shown ({"hour": 6, "id": 1}, in
/// hour order); NowId gives the set for the current hour, server time.
/// </summary>
public class BackgroundSchedule
{
	private List<int> hours = new List<int>();
	private List<int> ids = new List<int>();

	public void Update(IDictionary<string, object> data)
	{
		this.hours.Clear();
		this.ids.Clear();
		object obj;
		if (data.TryGetValue("schedule", out obj)) {
			foreach (object elem in obj as object[]) {
				IDictionary<string, object> entry = elem as IDictionary<string, object>;
				object value;
				this.hours.Add(entry.TryGetValue("hour", out value) ? int.Parse(value.ToString()) : 0);
				this.ids.Add(entry.TryGetValue("id", out value) ? int.Parse(value.ToString()) : 0);
			}
		}
	}

	/// <summary>
	/// The set of the last entry whose hour has come; before the first entry's hour, the day's
	/// last entry still holds. With debug set the device's own clock is read instead of server
	/// time. Without a schedule the set is 0.
	/// </summary>
	public int NowId(bool debug)
	{
		if (this.ids.Count == 0) {
			return 0;
		}
		DateTime now = debug ? DateTime.Now : DateTime.UtcNow + MonoSingleton<DataManager>.instance.serverUtcOffset;
		int id = this.ids[this.ids.Count - 1];
		for (int i = 0; i < this.hours.Count; i++) {
			if (this.hours[i] <= now.Hour) {
				id = this.ids[i];
			}
		}
		return id;
	}
}
