/*
 * Fills one chat message row with the sender's icon and name, role marks, relative send time, text
 * or stamp, and the colours for own versus other messages. SetupSize works out the row height from
 * the text or stamp height. It records the height and the row's vertical position on the message,
 * so rows can be stacked by passing each returned offset into the next call.
 */
using Commons;
using System;
using UnityEngine;

public class MessageItem : MonoBehaviour
{
	public CharacterIconBase icon;

	public UILabel name;

	public UILabel date;

	public UILabel msg;

	public UISprite stamp;

	public UISprite bg;

	public GameObject masterMark;

	public GameObject subMasterMark;

	[HideInInspector]
	private ChatStampUtility chatStamp;

	internal virtual void Init(CharacterIconBase.Data user, string userName, CharacterIconAsset iconAsset, MessageRoomData.MessageData data, bool isSelf, bool isMaster = false, bool isSubmaster = false, ChatStampUtility chatStamp = null)
	{
		this.chatStamp = chatStamp;
		// The icon's collider is turned off, so tapping an avatar in a message row does nothing.
		this.icon.GetComponent<BoxCollider>().enabled = false;
		if (user != null)
		{
			this.icon.Init(user, iconAsset, null);
			this.name.text = userName;
		}
		else
		{
			this.name.text = string.Empty;
		}
		this.masterMark.SetActive(isMaster);
		// The sub-master mark is shown only when the sender is not also the master, so a user
		// never carries both marks.
		this.subMasterMark.SetActive(!isMaster && isSubmaster);
		this.date.text = string.Empty;
		// Dates must match the pattern "yyyy-M-d H:m:s" exactly, otherwise ParseExact throws. The
		// result is compared with the device's local clock.
		DateTime sentAt = DateTime.ParseExact(data.date, "yyyy-M-d H:m:s", null);
		TimeSpan elapsed = DateTime.Now - sentAt;
		// Truncating to whole seconds keeps fractional seconds out of the Days, Hours and Minutes
		// parts used below.
		TimeSpan elapsedWhole = TimeSpan.FromSeconds((double)((long)elapsed.TotalSeconds));
		if (elapsedWhole.Days > 0)
		{
			this.date.text = Localization.Format("GLD_SEND_DAYS_FORMAT", new object[]
			{
				elapsedWhole.Days
			});
		}
		else if (elapsedWhole.Hours > 0)
		{
			this.date.text = Localization.Format("GLD_SEND_HOURS_FORMAT", new object[]
			{
				elapsedWhole.Hours
			});
		}
		else
		{
			int minutes = elapsedWhole.Minutes;
			// Under one minute shows as 1 minute. For example, 30 seconds gives Minutes 0, which
			// becomes 1. Ninety minutes takes the hours branch and shows 1.
			if (minutes == 0)
			{
				minutes = 1;
			}
			this.date.text = Localization.Format("GLD_SEND_MINITES_FORMAT", new object[]
			{
				minutes
			});
		}
		if (chatStamp != null && chatStamp.TryToSetStampSprite(data.msg, this.stamp))
		{
			this.msg.text = string.Empty;
		}
		else
		{
			// Unescapes the server text: "[rn]" becomes a newline, \" becomes a quote and \\
			// becomes a backslash. Quotes are handled before backslashes.
			this.msg.text = data.msg.Replace("[rn]", Environment.NewLine).Replace("\\\"", "\"").Replace("\\\\", "\\");
		}
		if (isSelf)
		{
			this.bg.spriteName = "guild_bg_message_name_player";
			this.name.color = Color.black;
			this.date.color = Color.black;
			Color color;
			if (ColorUtility.TryParseHtmlString("#FFFFBE", out color))
			{
				this.msg.color = color;
			}
		}
		else
		{
			this.bg.spriteName = "guild_bg_message_name_other";
			this.name.color = Color.white;
			this.msg.color = Color.white;
			this.date.color = Color.white;
		}
	}

	public float SetupSize(MessageRoomData.MessageData data, float offset)
	{
		int stampHeight = ChatStampUtility.GetStampHeight(data.msg);
		if (this.chatStamp != null && stampHeight > 0)
		{
			this.msg.text = string.Empty;
		}
		else
		{
			this.msg.text = data.msg.Replace("[rn]", Environment.NewLine).Replace("\\\"", "\"").Replace("\\\\", "\\");
		}
		// Lines are counted in 16-unit steps, with one extra line when a stamp is present. A
		// 64-high text gives 4 lines, extra (4 - 2) * 16 = 32 and size 132. Text under 3 lines
		// gets the base 100.
		int lineCount = Mathf.Max(stampHeight, this.msg.height) / 16 + ((stampHeight <= 0) ? 0 : 1);
		int extraHeight = (lineCount - 2) * 16;
		if (extraHeight < 0)
		{
			extraHeight = 0;
		}
		data.size = 100 + extraHeight;
		data.pos = offset;
		// Rows stack downward. A message placed at offset 0 with size 132 returns -132, which is
		// the next message's offset.
		return offset - (float)data.size;
	}
}
