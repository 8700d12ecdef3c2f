namespace BonusData
{
	/// <summary>
	/// How a dropped reward opens ("open"); RARE plays the high-rarity effect.
	/// </summary>
	public enum ITEMOPEN
	{
		NORMAL = 0,
		RARE,
	}
}
