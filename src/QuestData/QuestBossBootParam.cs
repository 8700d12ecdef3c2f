using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// Starts the boss battle of a quest with the party order of the field, or resumes it after a
	/// lost battle (retryInfo).
	/// </summary>
	public class QuestBossBootParam
	{
		public int chapterId;
		public int questId;
		public int partyId;
		public string supportUserId;
		public List<string> cids = new List<string>();
		public QUESTTYPE qType;
		public RetryInfo retryInfo;
		public bool autoSkip;

		public QuestBossBootParam()
		{
		}

		/// <summary>
		/// Without a support user (special quests) the support id is "0".
		/// </summary>
		public QuestBossBootParam(Play playData, List<string> cids, bool autoSkip)
		{
			chapterId = playData.chapterId;
			questId = playData.questId;
			partyId = playData.partyId;
			supportUserId = playData.support != null ? playData.support.uid : "0";
			this.cids = cids;
			qType = playData.qType;
			retryInfo = playData.retryInfo;
			this.autoSkip = autoSkip;
		}
	}
}
