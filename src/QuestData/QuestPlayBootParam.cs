namespace QuestData
{
	/// <summary>
	/// Starts a quest: the quest, the party (or battalion) and support user chosen, and the kind of
	/// quest.
	/// </summary>
	public class QuestPlayBootParam
	{
		public int chapterId;
		public int questId;
		public int partyGid;
		public int partyId;
		public string supportUserId;
		public QUESTTYPE qType;
		public QuestPlayBootParamDebug debug;
	}
}
