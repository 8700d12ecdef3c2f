/*
 * Shows the rejection result: the localized deny message with the user's name on status 0, and
 * otherwise the ErrorMassage text.
 */
using UnityEngine;

public class FriendDenyPopup : FriendPopup
{
	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		if (status == 0) {
			name.text = string.Format (Localization.Get ("FRND_APPLY_DENY"), user.name);
		}
		name.text = ErrorMassage (name.text);
		base.Show ();
	}
}
