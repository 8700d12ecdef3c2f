/*
 * Friend-list row that shows either the message button or the comeback button based on
 * isEnableToCall, and forwards remove, message and comeback taps to the delegates.
 */
using UnityEngine;


public class FriendListItem : FriendItem
{
	[SerializeField] private GameObject messageButton;
	[SerializeField] private GameObject comebackButton;

	public OnFriendOperation onRemoveRequest;
	public OnFriendOperation onMessage;
	public OnFriendOperation onCallComeback;

	public override void Init (FriendData.FriendUser user, CharacterIconAsset charIconAsset)
	{
		base.Init (user, charIconAsset);
		messageButton.SetActive (!user.isEnableToCall);
		comebackButton.SetActive (user.isEnableToCall);
	}

	public void OnRemove()
	{
		if (onRemoveRequest != null) {
			onRemoveRequest (this.user);
		}
	}

	public void OnMessage()
	{
		if (onMessage != null) {
			onMessage (this.user);
		}
	}

	public void OnCallComeback()
	{
		// Flips the row to the message button and clears the flag on the same user object the list
		// holds, so the row shows the message button again when it is re-initialized.
		messageButton.SetActive (true);
		comebackButton.SetActive (false);

		user.isEnableToCall = false;
		if (onCallComeback != null) {
			onCallComeback (user);
		}
	}
}
