/*
 * Formats the localized apply text with the user's name, then shows the popup.
 */
using UnityEngine;

public class FriendApplyPopup : FriendPopup
{
	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		name.text = string.Format (Localization.Get ("FRND_APPLY"), user.name);
		base.Show ();
	}
}
