using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/reward/ reply: the reward tiers of the area. Building it queues the items'
	/// icons on the loaders.
	/// </summary>
	public class RewardInfoData
	{
		public List<RewardData> reward_list = new List<RewardData>();

		public RewardInfoData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("reward_list", out wk))
			{
				foreach (object o in wk as object[])
				{
					reward_list.Add(new RewardData(loaders, o as IDictionary<string, object>));
				}
			}
		}
	}
}
