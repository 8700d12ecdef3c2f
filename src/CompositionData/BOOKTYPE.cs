namespace CompositionData
{
	/// <summary>
	/// Kind of a skill book: an action skill or an ability, numbered as the skill master's type.
	/// </summary>
	public enum BOOKTYPE
	{
		ACTION = 1,		// スキル
		ABILITY = 2,	// アビリティ
	}
}
