namespace FriendData
{
	/// <summary>
	/// The server's "friendtype" number of a friend (requests send 1 for a friend and 2 for a best
	/// friend). No script reads a named value, so the number is only kept.
	/// </summary>
	public enum FriendType
	{
	}
}
