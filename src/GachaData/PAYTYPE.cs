namespace GachaData
{
	/// <summary>
	/// What a gacha table costs ("cost_category"), numbered as BonusData.ITEMCATEGORY.
	/// </summary>
	public enum PAYTYPE
	{
		ITEM = 1,
		COIN = 4,
		GRAN = 5,
	}
}
