namespace GachaData
{
	/// <summary>
	/// What the gacha detail screen shows; sent as "mode" to gacha/card_list/ and read back.
	/// </summary>
	public enum DetailMode
	{
		Contents = 0,
		Rating = 1,
		Select = 2,
	}
}
