namespace QuestData
{
	/// <summary>
	/// Event points one character brought in.
	/// </summary>
	public class UnitPointData
	{
		public CharacterIconBase.Data card;
		public int value;
	}
}
