using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the message list: the sender's icon, name and title, and the unread count. A tap runs
/// onClickMessage, which the list fills for the row.
/// </summary>
public class UnreadMessageItem : MonoBehaviour
{
	[SerializeField]
	private CharacterIconBase icon;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private Commons.UserTitlePrefab title;

	[SerializeField]
	private NoticeNumPrefab unreadNum;

	[HideInInspector]
	public List<EventDelegate> onClickMessage = new List<EventDelegate>();

	public MessageRoomData.UnreadMessageData data { get; private set; }

	/// <summary>
	/// A recycled row drops the tap handlers of the message it showed before, since the list adds
	/// one for the new message after Init.
	/// </summary>
	public void Init(MessageRoomData.UnreadMessageData data, CharacterIconAsset iconAsset)
	{
		this.data = data;
		onClickMessage.Clear();
		MessageRoomData.SendUser user = data.sendUser;
		if (user != null)
		{
			icon.Init(user, iconAsset, null);
			nameLabel.text = user.name;
			title.Init(user.titleData);
		}
		else
		{
			nameLabel.text = string.Empty;
			title.Clear();
		}
		unreadNum.Init(data.num);
	}

	public void OnClick()
	{
		EventDelegate.Execute(onClickMessage);
	}
}
