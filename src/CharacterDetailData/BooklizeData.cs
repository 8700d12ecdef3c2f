namespace CharacterDetailData
{
	/// <summary>
	/// Skill book making state; the detail views hold a field of it but read nothing yet.
	/// </summary>
	public class BooklizeData
	{
	}
}
