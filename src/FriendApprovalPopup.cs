/*
 * Shows the acceptance result: the localized message with the user's name on status 0, and
 * otherwise the error text chosen by ErrorMassage.
 */
using UnityEngine;

public class FriendApprovalPopup : FriendPopup
{
	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		if (status == 0) {
			name.text = string.Format (Localization.Get ("FRND_APPROVAL"), user.name);
		}
		name.text = ErrorMassage (name.text);
		base.Show ();
	}
}
