using UnityEngine;

/// <summary>
/// One of the latest chat lines shown on the guild home top: the sender's name and the message.
/// </summary>
public class GuildHomeTopMessage : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel msgLabel;

	public void Init(string userName, MessageRoomData.MessageData data)
	{
		nameLabel.text = userName;
		msgLabel.text = data.msg.Replace("[rn]", System.Environment.NewLine).Replace("\\\"", "\"").Replace("\\\\", "\\");
		gameObject.SetActive(true);
	}
}
