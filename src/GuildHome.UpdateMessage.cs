using System.Linq;

public partial class GuildHome
{
	/// <summary>
	/// Shows the current messages: the chat room's list is set again and reloaded, and the top
	/// message rows show the newest messages, newest first; rows without a message are hidden.
	/// </summary>
	private void UpdateMessage()
	{
		chatRoom.UpdateMessages(messages);
		chatRoom.ReloadMessageList();
		for (int i = 0; i < topMessages.Count; i++)
		{
			int index = messages.Count - 1 - i;
			if (index < 0)
			{
				topMessages[i].gameObject.SetActive(false);
				continue;
			}
			MessageRoomData.MessageData data = messages[index];
			GuildData.GuildMember member = homeData.guildMembers.Concat(homeData.leavedMembers).FirstOrDefault(m => m.uid == data.uid.ToString());
			topMessages[i].Init(member != null ? member.name : string.Empty, data);
		}
	}
}
