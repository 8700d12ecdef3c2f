namespace QuestData
{
	/// <summary>
	/// Debug run of the quest field: the ground to walk, and what to do at the end instead of the
	/// boss battle.
	/// </summary>
	public class QuestPlayBootParamDebug
	{
		public delegate void OnFinished();

		public int groundId;
		public OnFinished onFinished;
	}
}
