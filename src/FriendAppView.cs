/*
 * Shows the friend requests the player has sent, as a scrolling list. Show asks the server for the
 * list under a loading overlay. The response builds the list, updates the parent's limit and
 * approval count, then loads the icon assets. Rows are created and the overlay hidden only after
 * loading finishes. Cancelling a row opens a confirmation popup, and once that popup confirms, the
 * whole list is requested again.
 */
using UnityEngine;

public class FriendAppView : FriendView
{
    private FriendData.FriendAppRequestList friendList;
    private CharacterIconAsset charIconAsset;

    public GameObject prefabItem;

    public AssetBundleLoader loader;

    public UIScrollContent container;

    public FriendCancelPopup cancelPopup;

    public void Awake()
    {
        // This is wired once in Awake, so every cancel the popup confirms leads back to RequestApp
        // and a fresh list.
        cancelPopup.onCancel = OnCancel;
    }

    public override void Show()
    {
        base.Show();
        RequestApp();
        parent.SetActiveExtention(true);
    }

    private void RequestApp()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "friend/appreqlist/";
        service.onRecieveResponse += OnReceiveApp;
        // The service's own loading is turned off and the overlay is shown by hand; OnLoadAsset
        // hides it after the assets arrive.
        service.isLoading = false;
        ProtocolManager.Request(service);

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
    }

    public void OnReceiveApp(ProtocolService.ProtocolServiceBase service)
    {
        var param = service.responseObject.param;
        charIconAsset = new CharacterIconAsset(loader);

        friendList = new FriendData.FriendAppRequestList(charIconAsset , param);

        parent.FriendMax = friendList.max;
        parent.ApprovalNum = friendList.appNum;

        // Set replaces any earlier handler, so repeated requests do not stack OnLoadAsset calls.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

        container.ResetAll();
        container.onInitializeItem = this.OnInitializeItem;
        container.minIndex = 0;
        container.maxIndex = friendList.users.Count - 1;

        // At most six row objects are built here, with real indexes 0 to 5. The container fills
        // other entries through OnInitializeItem, up to maxIndex. With no users, maxIndex is -1
        // and the loop makes nothing.
        for (int i = 0, imax = Mathf.Min(friendList.users.Count, 6); i < imax; ++i)
        {
            GameObject obj = NGUITools.AddChild(container.gameObject, prefabItem);
            FriendAppItem item = obj.GetComponent<FriendAppItem>();
            // Only rows built here get the cancel handler; OnInitializeItem does not set it.
            item.onCancel = this.OnCancelRequest;

            OnInitializeItem(obj, 0, i);
        }
        container.SortBasedOnScrollMovement();
        container.GetComponent<UIScrollView>().ResetPosition();
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        FriendData.FriendUser user = friendList.users[realIdx];
        FriendAppItem item = obj.GetComponent<FriendAppItem>();

        item.Init(user, charIconAsset);
    }

    public void OnCancelRequest(FriendData.FriendUser user)
    {
        cancelPopup.user = user;
        cancelPopup.Show();
    }

    public void OnCancel()
    {
        RequestApp();
    }
}
