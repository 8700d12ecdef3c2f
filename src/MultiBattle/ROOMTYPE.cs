namespace MultiBattle
{
	/// <summary>
	/// Kind of room ("type", sent as its number): open to anyone, or for friends only.
	/// </summary>
	public enum ROOMTYPE
	{
		PUBLIC = 0,
		PRIVATE = 1,
	}
}
