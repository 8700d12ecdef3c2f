namespace QuestData
{
	/// <summary>
	/// Kind of quest ("qatype"): the main story, an event quest, or a special quest played with a
	/// battalion.
	/// </summary>
	public enum QUESTTYPE
	{
		NORMAL = 0,
		EVENT = 1,
		SPECIAL = 2,
	}
}
