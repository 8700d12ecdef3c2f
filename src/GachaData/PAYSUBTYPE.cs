namespace GachaData
{
	/// <summary>
	/// Kind of the item a gacha table costs ("cost_sub_category").
	/// </summary>
	public enum PAYSUBTYPE
	{
		TICKET = 1,
	}
}
