/*
 * Wraps one drop reward: who may receive it, held as a TYPE, and the item, built through
 * BonusData.Item with the given loaders.
 */
using System.Collections.Generic;

namespace ShareEvent
{
	//-------------------
	/// <summary>
	/// 報酬情報
	/// </summary>
	internal class EnemyRewardInfo
	{
		/// <summary>
		/// The ordinal values matter, because EnemyDetailInfo sorts rewards by this type in
		/// descending order.
		/// </summary>
		internal enum TYPE
		{
			COMMON = 0,				// 通常
			DISCOVERER_ONLY,		// 発見者限定
			SHARE_ONLY,				// 共有者限定
		}
		
		/// <summary>
		/// 報酬の種別
		/// </summary>
		internal TYPE type;
		
		internal BonusData.Item itemData;
		
		internal EnemyRewardInfo(BonusData.Loaders loaders,IDictionary<string, object> data)
		{
			object o;
			// Any integer casts to TYPE. A value outside 0 to 2 is kept as is, and the drop row
			// falls to its default case and shows no badge.
			if(data.TryGetValue("type", out o))			type = (TYPE)int.Parse(o.ToString());
			if(data.TryGetValue("bonus", out o))		itemData = new BonusData.Item(loaders, o as System.Collections.Generic.IDictionary<string, object>);
		}
	}
}
