using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The items one row of a reward tier gives.
	/// </summary>
	public class RewardBonusData
	{
		public List<BonusData.Item> item_list = new List<BonusData.Item>();

		public RewardBonusData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("item_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					item_list.Add(new BonusData.Item(loaders, o as IDictionary<string, object>));
				}
			}
		}
	}
}
