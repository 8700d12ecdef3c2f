namespace QuestData
{
	/// <summary>
	/// Kind of stop on the quest field ("type"): an empty stop, a battle, or a treasure.
	/// </summary>
	public enum EVENTTYPE
	{
		BLANK = 0,
		BATTLE = 1,
		ITEM = 2,
	}
}
