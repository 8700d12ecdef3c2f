using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// An area the player can enter; an aid of 0 is no area.
	/// </summary>
	public class AreaData
	{
		public int aid;
		public string name = string.Empty;

		public AreaData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("aid", out wk)) aid = int.Parse(wk.ToString());
			if (data.TryGetValue("name", out wk)) name = wk.ToString();
		}
	}
}
