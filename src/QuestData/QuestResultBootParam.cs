namespace QuestData
{
	/// <summary>
	/// Opens the quest result: after the boss (bossParam and bossData), or as a break on the field
	/// (playData), which calls onFinished when the result closes.
	/// </summary>
	public class QuestResultBootParam
	{
		public delegate void OnFinished();

		public QuestBossBootParam bossParam;
		public Play playData;
		public PlayBoss bossData;
		public bool isRetireOnSpecial;
		public OnFinished onFinished;

		public QuestResultBootParam(QuestBossBootParam bossParam)
		{
			this.bossParam = bossParam;
		}

		public QuestResultBootParam(Play playData)
		{
			this.playData = playData;
		}
	}
}
