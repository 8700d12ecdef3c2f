using System.Collections.Generic;

namespace Shinkou
{
	/// <summary>
	/// The shinkou/ reply as the select popup reads it: every companion and the selected one's mid.
	/// </summary>
	public class ShinkouSelectData
	{
		public long mid;
		public List<MikoInfo> mikolist = new List<MikoInfo>();

		public ShinkouSelectData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object obj;
			if (data.TryGetValue("select_mid", out obj))
			{
				mid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("miko_list", out obj))
			{
				foreach (object o in obj as object[])
				{
					mikolist.Add(new MikoInfo(o as IDictionary<string, object>));
				}
			}
		}
	}
}
