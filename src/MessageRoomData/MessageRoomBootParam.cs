namespace MessageRoomData
{
	/// <summary>
	/// Opens the message room with the user whose uid is given.
	/// </summary>
	public class MessageRoomBootParam
	{
		public long uid;
	}
}
