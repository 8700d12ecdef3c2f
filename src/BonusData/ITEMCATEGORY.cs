namespace BonusData
{
	/// <summary>
	/// Reward category as the server sends it ("category"). 1 is an item, as the rarity-up
	/// materials show.
	/// </summary>
	public enum ITEMCATEGORY
	{
		ITEM = 1,
		CARD,
		EQUIPMENT,
		COIN,
		GRAN,
		TITLE,
		CHATSTAMP,
		SKILL,
		MULTISKILL,
	}
}
