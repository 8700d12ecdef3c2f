namespace QuestData
{
	/// <summary>
	/// State of a quest resumed after a lost battle ("retrystatus"): none, waiting for the retry,
	/// retrying in auto mode, or a special quest that has ended.
	/// </summary>
	public enum RETRYTYPE
	{
		NONE = 0,
		RETRY = 1,
		AUTO = 2,
		SP_END = 3,
	}
}
