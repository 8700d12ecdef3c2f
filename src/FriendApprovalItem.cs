/*
 * A friend-request row that sends an accept or reject request for its user and reports the outcome
 * through delegates. Each request posts the user's uid as friendid. The response's status field
 * then picks the path: status 0 (or no status at all) calls the success delegate, and any other
 * value calls the error delegate with that code.
 */
using UnityEngine;

public class FriendApprovalItem : FriendItem
{
	public OnFriendOperation onApproval;
	public OnFriendOperation onDeny;

	public OnFriendOperationError onApprovalError;
	public OnFriendOperationError onDenyError;

	public void OnApproval()
	{
		RequestApproval ();
	}

	public void RequestApproval()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/appok/";
		service.onRecieveResponse += OnReceiveApproval;
		// user is assigned by FriendItem.Init, so Init must run before either request is sent.
		service.request.param.Add ("friendid", user.uid);
		ProtocolManager.Request (service);
	}

	public void OnReceiveApproval(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;
		int status = 0;
		// A response without a status counts as success, because status stays at 0.
		if( resParam.TryGetValue("status",out val) ){
			status = int.Parse( val.ToString() );
		}

		if (status == 0) {
			if (onApproval != null) {
				onApproval (user);
			}
		} else {
			if (onApprovalError != null) {
				onApprovalError (user, status);
			}
		}
	}

	public void OnDeny()
	{
		RequestDeny ();
	}

	public void RequestDeny()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/appng/";
		service.onRecieveResponse += OnReceiveDeny;
		service.request.param.Add ("friendid", user.uid);
		ProtocolManager.Request (service);
	}

	public void OnReceiveDeny(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;
		int status = 0;
		if( resParam.TryGetValue("status",out val) ){
			status = int.Parse( val.ToString() );
		}

		if (status == 0) {
			if (onDeny != null) {
				onDeny (user);
			}
		} else {
			if (onDenyError != null) {
				onDenyError (user, status);
			}
		}
	}

}
