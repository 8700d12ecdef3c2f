/*
 * A list row for a sent friend request; its cancel button passes its user to onCancel.
 */
using UnityEngine;

public class FriendAppItem : FriendItem 
{
    public FriendItem.OnFriendOperation onCancel;
    public FriendItem.OnFriendOperationError onCancelError;

    public void OnCancel()
    {
        if( onCancel != null )
        {
            onCancel( user );
        }
    }
}
