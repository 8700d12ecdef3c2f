namespace GachaData
{
	/// <summary>
	/// Draw kind of a gacha table ("gacha_type"): one pull or a multi pull.
	/// </summary>
	public enum GACHATYPE
	{
		SINGLE = 1,
		MULTI = 2,
	}
}
