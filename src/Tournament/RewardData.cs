using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// A reward tier: its name (drawn at fontsize, 0 for the default) and its rows of items.
	/// </summary>
	public class RewardData
	{
		public string name = string.Empty;
		public int fontsize;
		public List<RewardBonusData> bonus_list = new List<RewardBonusData>();

		public RewardData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("name", out wk)) name = wk.ToString();
			if (data.TryGetValue("fontsize", out wk)) fontsize = int.Parse(wk.ToString());
			if (data.TryGetValue("bonus_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					bonus_list.Add(new RewardBonusData(loaders, o as IDictionary<string, object>));
				}
			}
		}
	}
}
