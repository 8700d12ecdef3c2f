using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// One action of a navi character: the motion it plays and the voice that goes with it.
	/// </summary>
	public class NaviAction
	{
		public string anim = string.Empty;
		public string voice = string.Empty;

		public NaviAction(IDictionary<string, object> data)
		{
			if (data == null) {
				return;
			}

			object obj;

			if (data.TryGetValue("anim", out obj)) {
				anim = obj.ToString();
			}

			if (data.TryGetValue("voice", out obj)) {
				voice = obj.ToString();
			}
		}
	}
}
