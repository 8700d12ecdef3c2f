using System.Collections.Generic;

namespace Shinkou
{
	/// <summary>
	/// The shinkou/ reply as the select popup reads it: every companion and the selected one's mid,
	/// read as ShinkouNaviData reads them.
	/// </summary>
	public class ShinkouSelectData : ShinkouNaviData
	{
		public List<MikoInfo> mikolist { get { return miko_list; } }

		public ShinkouSelectData(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
