namespace QuestData
{
	/// <summary>
	/// Opens the area screen of a chapter, optionally with an area and quest chosen.
	/// </summary>
	public class QuestAreaBootParam
	{
		public int chapterId;
		public int areaId;
		public int questId;

		public QuestAreaBootParam(int chapterId)
		{
			this.chapterId = chapterId;
		}

		public QuestAreaBootParam(int chapterId, int areaId, int questId)
		{
			this.chapterId = chapterId;
			this.areaId = areaId;
			this.questId = questId;
		}
	}
}
