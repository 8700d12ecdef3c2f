/*
 * A search result row that sends a friend request for its user and reports the outcome. The server
 * status decides the path: zero goes to onApply, and any other value goes to onApplyError together
 * with the code.
 */
using UnityEngine;

public class FriendApplyItem : FriendItem 
{
    public FriendItem.OnFriendOperation onApply;
    public FriendItem.OnFriendOperationError onApplyError;

    public bool isBest = false;

    public void OnApply()
    {
        RequestApply();
    }

    public void RequestApply()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "friend/appreq/";
        service.onRecieveResponse += OnReceiveSearch;

        // リクエスト
        service.request.param.Add("friendid", user.uid);
        // Type 2 is sent when the row is flagged as best, otherwise 1.
        service.request.param.Add("friendtype", isBest ? 2 : 1);

        ProtocolManager.Request(service);
    }

    public void OnReceiveSearch(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;

        object obj;
        // A response without a status key counts as status 0, which is treated as success.
        int status = 0;
        if( param.TryGetValue( "status", out obj ) )
        {
            status = int.Parse( obj.ToString() );
        }

        if( status == 0 )
        {
            if( onApply != null )
            {
                onApply( user );
            }
        }
        else
        {
            if( onApplyError != null )
            {
                onApplyError( user, status );
            }
        }
    }
}
