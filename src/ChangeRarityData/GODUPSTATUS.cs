namespace ChangeRarityData
{
	/// <summary>
	/// "god_up_status" of a card in the rarity change replies. Card keeps the number as sent; no
	/// screen reads it, so no value is named here.
	/// </summary>
	public enum GODUPSTATUS
	{
	}
}
