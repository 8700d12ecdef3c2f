/*
 * Builds one enemy's detail record from a parsed response dictionary, copying each known key into
 * a field and keeping the field's default when a key is absent. Numbers arrive as objects and are
 * read through ToString and int.Parse or long.Parse. Nested arrays of dictionaries become
 * EnemyCondInfo and EnemyQuestInfo entries. Drop rewards are built only when loaders are supplied,
 * and they are sorted for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace ShareEvent
{
	public class EnemyDetailInfo
	{
		/// <summary>
		/// 暗躍ID
		/// </summary>
		public int eid;

		/// <summary>
		/// 属性
		/// </summary>
		public int attr = 1;

		/// <summary>
		/// キャッチコピー
		/// </summary>
		public string byword = string.Empty;

		/// <summary>
		/// 名前
		/// </summary>
		public string name = string.Empty;

		/// <summary>
		/// レアリティ
		/// </summary>
		public int rare;

		/// <summary>
		/// 勝利
		/// </summary>
		public int win;

		/// <summary>
		/// 敗北
		/// </summary>
		public int lose;

		/// <summary>
		/// 共有勝利
		/// </summary>
		public int s_win;

		/// <summary>
		/// 共有敗北
		/// </summary>
		public int s_lose;

		/// <summary>
		/// 共有数
		/// </summary>
		public int s_count;

		/// <summary>
		/// 共有フラグ
		/// </summary>
		public bool s_flag;

		/// <summary>
		/// 残り時間
		/// </summary>
		public long remain;

		/// <summary>
		/// 表示順
		/// </summary>
		public int index;

		/// <summary>
		/// 発見者
		/// </summary>
		public string discover = string.Empty;

		/// <summary>
		/// 発見者ユーザ-ID
		/// </summary>
		public string d_uid = string.Empty;

		/// <summary>
		/// 内容
		/// </summary>
		public string info = string.Empty;

		/// <summary>
		/// 背景
		/// </summary>
		public int bgid;

		/// <summary>
		/// true ならギルドメンバー
		/// </summary>
		public bool guild_flg;

		/// <summary>
		/// 発見する条件
		/// </summary>
		public List<EnemyCondInfo> cond = new List<EnemyCondInfo>();

		/// <summary>
		/// 発見するクエスト
		/// </summary>
		public List<EnemyQuestInfo> quest = new List<EnemyQuestInfo>();

		/// <summary>
		/// ドロップ報酬Data
		/// </summary>
		internal List<EnemyRewardInfo> rewards = new List<EnemyRewardInfo>();

		/// <summary>
		/// Event-wide info handed in by the owner. ShareEventData passes its own ShareInfo, while
		/// ShareDetailData passes null.
		/// </summary>
		public ShareInfo shareInfo;

		public UnityEngine.Texture2D texture;

		/// <summary>
		/// Set when the object is constructed, from the seconds since app start truncated to a
		/// whole number, so 12.9 becomes 12.
		/// </summary>
		public long startTime = (long)UnityEngine.Time.realtimeSinceStartup;

		public int chapterId = 0;
		public int areaId = 0;
		public int questId = 0;
		public int doneStatus = 0;

		public QuestData.QUESTTYPE qType;
		
		public EnemyDetailInfo(System.Collections.Generic.IDictionary<string, object> data, ShareInfo sinfo, BonusData.Loaders loaders = null)
		{
			// Assigned before the null check so that a record built from null data still carries
			// its ShareInfo.
			shareInfo = sinfo;
			if(data == null)	return;

			object o;
			if(data.TryGetValue("seid", out o)) eid = int.Parse(o.ToString());
			if(data.TryGetValue("rarity", out o)) rare = int.Parse(o.ToString());
			if(data.TryGetValue("attr", out o)) attr = int.Parse(o.ToString());
			if(data.TryGetValue("byword", out o)) byword = o.ToString();
			if(data.TryGetValue("name", out o)) name = o.ToString();
			if(data.TryGetValue("wins", out o)) win = int.Parse(o.ToString());
			if(data.TryGetValue("losses", out o)) lose = int.Parse(o.ToString());
			if(data.TryGetValue("s_wins", out o)) s_win = int.Parse(o.ToString());
			if(data.TryGetValue("s_losses", out o)) s_lose = int.Parse(o.ToString());
			if(data.TryGetValue("share_cnt", out o)) s_count = int.Parse(o.ToString());
			// Any nonzero number counts as true, so "2" gives true and "0" gives false; guild_flg
			// below follows the same rule.
			if(data.TryGetValue("share_flg", out o)) s_flag = (int.Parse(o.ToString()) != 0);
			// Parsed as long, unlike the int fields around it, so values above int range still
			// fit.
			if(data.TryGetValue("remain", out o)) remain = long.Parse(o.ToString());
			if(data.TryGetValue("index", out o)) index = int.Parse(o.ToString());
			if(data.TryGetValue("discoverer", out o)) discover = o.ToString();
			if(data.TryGetValue("d_uid", out o)) d_uid = o.ToString();
			if(data.TryGetValue("info", out o)) info = o.ToString();
			if(data.TryGetValue("background", out o)) bgid = int.Parse(o.ToString());
			if(data.TryGetValue("guild_flg", out o)) guild_flg = (int.Parse(o.ToString()) != 0);
			// Each element is cast to a dictionary. An element that is not a dictionary becomes
			// null, and EnemyCondInfo then returns early, leaving a condition with default values.
			if(data.TryGetValue("appear_terms", out o)) {
				foreach(var c in (o as object[])) {
					cond.Add(new EnemyCondInfo(c as System.Collections.Generic.IDictionary<string, object>));
				}
			}
			// Same pattern as the conditions; EnemyQuestInfo also returns early on null, so a
			// non-dictionary element yields an empty quest entry.
			if(data.TryGetValue("appear_quest", out o)) {
				foreach(var c in (o as object[])) {
					quest.Add(new EnemyQuestInfo(c as System.Collections.Generic.IDictionary<string, object>));
				}
			}
			// ドロップアイテム
			if(loaders != null && data.TryGetValue("drop_rewards", out o)) {
				rewards.Clear();
				// Sorted by type descending, then by item mid ascending. For example, types 0, 2,
				// 1 come out as SHARE_ONLY, DISCOVERER_ONLY, COMMON, and rewards of equal type are
				// ordered by mid.
				rewards.AddRange(
					(o as object[])
						.Select(reward => new EnemyRewardInfo(loaders, reward as System.Collections.Generic.IDictionary<string, object>))
						.OrderByDescending(reward => reward.type)
						.ThenBy(reward => reward.itemData.mid)
					);
			}
		}
	}
}
