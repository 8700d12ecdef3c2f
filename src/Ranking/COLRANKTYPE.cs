namespace Ranking
{
	/// <summary>
	/// Ranking types of the colosseum category that split into sub-types: by attribute, and by
	/// priest (the sub-type is the character's master id).
	/// </summary>
	public enum COLRANKTYPE
	{
		NONE,
		[LocalizeText("RKG_TYPE_ATTR")]
		ATTR,
		[LocalizeText("RKG_TYPE_PRIEST")]
		PRIEST,
	}
}
