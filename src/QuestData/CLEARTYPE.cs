namespace QuestData
{
	/// <summary>
	/// How far a chapter is cleared: not yet, cleared, or cleared to its true end.
	/// </summary>
	public enum CLEARTYPE
	{
		NONE = 0,
		NORMAL = 1,
		TRUE = 2,
	}
}
