/*
 * Confirms removing a friend. Show appends a localized suffix to the user's name, OnYes posts the
 * uid as friendid, and the response fires onRemove and hides the popup.
 */
using UnityEngine;

public class FriendRemovePopup : FriendPopup
{
	public delegate void OnRemove();
	public OnRemove onRemove;

	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		name.text = user.name + Localization.Get ("FRND_CANCEL");
		base.Show ();
	}

	public void OnYes()
	{
		RequestRemoveFriend ();
	}

	private void RequestRemoveFriend ()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "friend/remove/";
		service.onRecieveResponse += OnReceiveRemoveFriendData;
		service.request.param.Add ("friendid", user.uid);
		ProtocolManager.Request( service );
	}

	public void OnReceiveRemoveFriendData(ProtocolService.ProtocolServiceBase service)
	{
		// The response content is not inspected, so onRemove fires for any reply.
		if (onRemove != null) {
			onRemove ();
		}

		Hide ();
	}
}
