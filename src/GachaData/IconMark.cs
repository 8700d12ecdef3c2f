namespace GachaData
{
	/// <summary>
	/// Mark on a gacha detail icon ("mark"); any other value shows none.
	/// </summary>
	public enum IconMark
	{
		New = 1,
		Limited = 2,
	}
}
