namespace CompositionData
{
	/// <summary>
	/// Icon state names as the disposal lists read them; the list items keep the icon's own state
	/// (CharacterIconBase.STATUS).
	/// </summary>
	public static class STATUS
	{
		public const CharacterIconBase.STATUS NONE = CharacterIconBase.STATUS.NONE;
	}
}
