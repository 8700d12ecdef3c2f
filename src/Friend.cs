/*
 * Runs the friend screen. It takes an approval callback from the scene boot parameter and keeps
 * the friend count and limit that the tab views write into. It redraws the footer label whenever
 * either of them changes. Tab toggles are passed on to the chosen FriendView. The expand popup
 * writes the new limit back through FriendMax, so the footer refreshes.
 */
using UnityEngine;

public class Friend : MonoBehaviour
{
    public class BootParam
    {
        public CallBackAcceptFriendApproval del;
    }

    public delegate void CallBackAcceptFriendApproval(int num);

    [SerializeField]
    private UILabel friendNumFooterLabel;

    [SerializeField]
    private NoticeNumPrefab approvalNumPrefab;

    public CallBackAcceptFriendApproval callbackAcceptFriendApproval;

    /// <summary>
    /// 拡張ボタン。（フレンド申請のみ表示する）
    /// </summary>
    public GameObject extentionBtn;

    private int _friendNum;
    private int _friendMax;

    public int ExpandPrice;

    public int ExpandNum;

    //-----------------------------------------------------------------

    public void OnStartScene( object param )
    {
        // A parameter of any other type, or null, leaves the current callback in place.
        var param_ = param as BootParam;
        if( param_ != null )
        {
            callbackAcceptFriendApproval = param_.del;
        }
    }

    public void OnClose()
    {
        MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.Friend );
    }

    public int FriendNum
    {
        get
        {
            return _friendNum;
        }
        set
        {
            // Each setter stores the value first and then redraws, so the footer shows the latest
            // count and limit together.
            _friendNum = value;
            UpdateFooterLabel();
        }
    }

    public int FriendMax
    {
        get
        {
            return _friendMax;
        }
        set
        {
            _friendMax = value;
            UpdateFooterLabel();
        }
    }

    public int ApprovalNum
    {
        get
        {
            return approvalNumPrefab.Num;
        }
        set
        {
            // The value goes to the notice prefab's Init and is read back from its Num, so this
            // class keeps no copy of its own.
            approvalNumPrefab.Init( value );
        }
    }

    private void UpdateFooterLabel()
    {
        // For example, a count of 12 and a limit of 50 give the localized FRND_NUM text followed
        // by " 12/50".
        friendNumFooterLabel.text = string.Format( "{0} {1}/{2}", new object[] { Localization.Get( "FRND_NUM" ), _friendNum, _friendMax } );
    }

    public void OnTabChange(UIToggle dispatcher ,FriendView targetView)
    {
        targetView.OnValueChange(dispatcher);
    }

    public void SetActiveExtention( bool enable )
    {
        extentionBtn.SetActive( enable );
    }

   /// <summary>
   /// フレンド数上限拡張ポップアップを開く
   /// </summary>
    public void OnTapExpandFriendMaxPopup()
    {
        MonoSingleton<SceneManager>.instance.AddScene(
            SceneId.ShopExpandLimit,
            new ShopExpandLimit.BootParam(){
                targetOnly = ShopExpandLimit.ExpandTarget.FRIEND,
                onFinishExpand = (data) =>
                {
                    // Going through the property rather than the field makes the footer refresh
                    // with the new limit.
                    this.FriendMax = data.friend_limit;
                }
            } );
    }
}
