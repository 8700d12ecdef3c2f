namespace MultiBattle
{
	/// <summary>
	/// Whether the player made the room (and starts the battle) or joined it.
	/// </summary>
	public enum OWNERSHIP
	{
		OWNER,
		MEMBER,
	}
}
