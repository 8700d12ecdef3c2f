namespace QuestData
{
	/// <summary>
	/// Carries a quest boot parameter; the quest screen unwraps it.
	/// </summary>
	public class QuestPlayBootParamWrapper
	{
		public QuestPlayBootParam bootParam;
	}
}
