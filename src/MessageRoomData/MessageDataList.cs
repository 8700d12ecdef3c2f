using System.Collections.Generic;
using System.Linq;

namespace MessageRoomData
{
	/// <summary>
	/// The message/room/ reply: the two users of the room, its messages, and the stamp settings of
	/// the chat popup, which are read from the same reply.
	/// </summary>
	public class MessageDataList
	{
		public List<SendUser> users = new List<SendUser>();

		public List<MessageData> messages = new List<MessageData>();

		internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;

		public MessageDataList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("users", out obj))
			{
				this.users = (obj as object[]).Select(o => new SendUser(charIconAsset, o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("messages", out obj))
			{
				this.messages = (obj as object[]).Select(o => new MessageData(o as IDictionary<string, object>)).ToList();
			}
			this.chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam(data);
		}
	}
}
