/*
 * Parses the top-level share event response. ShareInfo is built first because every entry of
 * enemy_info and share_list is handed that same object; when share_info is absent, the entries get
 * null. It also reads the info image url, the no-unit flag and optional campaign voice data.
 * Assets may be queued on loaders.loader here, but starting the load is left to the caller.
 */
using System.Collections.Generic;

namespace ShareEvent
{
	public class ShareEventData
	{
		/// <summary>
		/// ShareInfo
		/// </summary>
		public ShareInfo info;

		/// <summary>
		/// 討伐対象イベント絵
		/// </summary>
		public bool noUnit;

		/// <summary>
		/// ボイス用カスタムデータ.
		/// 存在しなければnull
		/// </summary>
		public CampaignVoice campaignVoice;
		
		public string imgurl = string.Empty;

		/// <summary>
		/// 討伐情報
		/// </summary>
		public List<EnemyDetailInfo> slains = new List<EnemyDetailInfo>();
		
		/// <summary>
		/// 共有情報
		/// </summary>
		public List<EnemyDetailInfo> shares = new List<EnemyDetailInfo>();

		public ShareEventData(System.Collections.Generic.IDictionary<string, object> data, BonusData.Loaders loaders = null)
		{
			if(data == null)	return;
			
			object o;
			if(data.TryGetValue("share_info", out o)) {
				info = new ShareInfo(o as System.Collections.Generic.IDictionary<string, object>);
				// A banner bundle is queued only when the server sent no image url and a loader is
				// available.
				if(string.IsNullOrEmpty(info.imgurl) && loaders != null) {
					loaders.loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(info.evid, 0));
				}
			}
			if(data.TryGetValue("infoimg", out o))		imgurl = o.ToString();

			if(data.TryGetValue("nounit", out o)) {
				// Only the exact string "1" sets the flag, so "true" or "2" leave it false.
				noUnit = o.ToString() == "1";
			}

			// --- 討伐対象
			if(data.TryGetValue("enemy_info", out o)) {
				foreach(var a in (o as object[])) {
					slains.Add(new EnemyDetailInfo(a as System.Collections.Generic.IDictionary<string, object>, info, loaders));
				}
			}
			
			// --- 共有情報
			if(data.TryGetValue("share_list", out o)) {
				foreach(var a in (o as object[])) {
					shares.Add(new EnemyDetailInfo(a as System.Collections.Generic.IDictionary<string, object>, info, loaders));
				}
			}
			
			if (data.TryGetValue ("cpvoice", out o)) {
				// With null loaders, the voice data is built without a loader.
				campaignVoice = new CampaignVoice((o as System.Collections.Generic.IDictionary<string, object>), loaders == null ? null : loaders.loader);
			}
		}
	}
	
}
