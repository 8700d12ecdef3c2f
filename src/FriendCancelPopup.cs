/*
 * Confirms withdrawing a sent friend request. Show names the user, OnYes posts the user's uid as
 * friendid, and on response the onCancel callback runs and the popup hides.
 */
using UnityEngine;

public class FriendCancelPopup : FriendPopup
{
	public delegate void OnCancel();
	public OnCancel onCancel;

	public FriendData.FriendUser user;
	public UILabel name;

	public override void Show()
	{
		name.text = string.Format (Localization.Get ("FRND_APPLY_CANCEL"), user.name);
		base.Show ();
	}

	public void OnYes()
	{
		RequestCancel ();
	}

	public void RequestCancel()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/appreqremove/";
		service.onRecieveResponse += OnReceiveCancel;
		service.request.param.Add ("friendid", user.uid);
		ProtocolManager.Request (service);
	}

	public void OnReceiveCancel(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;
		// The parsed status does not affect the outcome; onCancel runs and the popup hides
		// whatever the status is.
		int status = 0;
		if( resParam.TryGetValue("status",out val) ){
			status = int.Parse( val.ToString() );
		}

		if (onCancel != null) {
			onCancel ();
		}
		this.Hide ();
	}
}
