/*
 * Popup that activates itself and then displays the given message text.
 */
using UnityEngine;

public class FriendMessagePopup : FriendPopup
{
	public UILabel message;

	public void Show(string msg)
	{
		base.Show ();

		message.text = msg;
	}
}
