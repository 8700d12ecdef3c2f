namespace QuestData
{
	/// <summary>
	/// What follows a boss battle ("next", "bossnext"): the result, another boss, or after a loss
	/// the clear of a special quest or a retry.
	/// </summary>
	public enum RESULTTYPE
	{
		NONE = 0,
		BOSS = 1,
		LOSE_CLEAR = 2,
		LOSE_RETRY = 3,
	}
}
