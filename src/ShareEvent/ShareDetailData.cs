/*
 * Wraps the share/detail response: the share_detail dictionary becomes one EnemyDetailInfo without
 * a ShareInfo, and the caller's loaders are passed through for the drop rewards.
 */
using System.Collections.Generic;

namespace ShareEvent
{
	public class ShareDetailData
	{
		/// <summary>
		/// 詳細
		/// </summary>
		public EnemyDetailInfo detail;

		public ShareDetailData(System.Collections.Generic.IDictionary<string, object> data, BonusData.Loaders loaders = null)
		{
			if(data == null)	return;

			// When share_detail is absent, detail stays null.
			object o;
			if(data.TryGetValue("share_detail", out o)) {
				detail = new EnemyDetailInfo(o as System.Collections.Generic.IDictionary<string, object>, null, loaders);
			}
		}
	}
	
}
