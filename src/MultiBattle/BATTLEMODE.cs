namespace MultiBattle
{
	/// <summary>
	/// Which area list the room is made from: the normal areas or the event areas.
	/// </summary>
	public enum BATTLEMODE
	{
		NORMAL,
		EVENT,
	}
}
