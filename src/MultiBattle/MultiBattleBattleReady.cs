/*
 * Runs the ready room of a multi-battle. IsReady resets state, then either enters the room named
 * by an invite string or loads the current room. Reload queues the icon and sound assets, and
 * OnLoadAsset shows or refreshes the panel through OnActive. Most server requests (room entry,
 * status, ready, matching, party change) answer through OnReceiveStatus, which stores the returned
 * roomStatus and reloads on success or raises an alert. Update polls status once checkTime has
 * passed. Each request sets checkTime to 0, and OnActive or a successful invite arms it again, so
 * no poll is sent while a request is pending. Leaving goes through LeaveRequest and
 * OnReceiveLeave, which picks the next screen by room ownership.
 */
using UnityEngine;
using Commons;
using System.Collections.Generic;
using ProtocolService;

namespace MultiBattle
{
    public class MultiBattleBattleReady : MultiBattlePanel
    {
        /// <summary>
        /// Minimum polling interval in seconds. IsReady raises battleData.interval to at least this
        /// value, so an interval of 3 becomes 5 while 8 stays 8.
        /// </summary>
        static float CHECKTIMEPERIOD = 5f;
        /// <summary>
        /// Gives both the bundle path "se/102" queued in Reload and the asset name "102" read back
        /// in OnActive, so the two must stay in step.
        /// </summary>
        static int ENTERSEID = 102;
        [SerializeField]
        AssetBundleLoader loader;
        [SerializeField]
        UISprite titleSprite;
        [SerializeField]
        List<MultiBattleMember> members = new List<MultiBattleMember>();
        [SerializeField]
        LongTap readyButton;
        [SerializeField]
        UIPopup confirmPopup;

        float checkInterval = CHECKTIMEPERIOD;
        /// <summary>
        /// Absolute Time.time at which Update sends the next status request. The value 0 switches
        /// polling off.
        /// </summary>
        float checkTime;
        CharacterIconAsset iconAsset;
        /// <summary>
        /// Result code of the last response. OnCloseAlert and OnActive read it after an error to
        /// choose where to go.
        /// </summary>
        RCODE returnCode;
        /// <summary>
        /// Set while entering a room through an invite. OnActive clears it the first time it runs.
        /// </summary>
        bool isInvited = false;
        
        AudioClip enterSE;

        public override bool IsFooter() { return false; }
        /// <summary>
        /// Returns false so the panel is not shown at once. It appears only after the room data and
        /// assets arrive, when OnLoadAsset calls OnShowReady.
        /// </summary>
        public override bool IsReady()
        {
            enterSE = null;

            checkTime = 0;
            checkInterval = battleData.interval;
            if (checkInterval < CHECKTIMEPERIOD)
                checkInterval = CHECKTIMEPERIOD;

            foreach (var member in members)
            {
                member.disableSkills = battleData.disableSkills;
                member.Clear();
            }
            isInvited = false;
            // A non-empty fparam string is taken as the room id to join. Anything else, including
            // null, reloads the current room.
            var invite = fparam as string;

            if (!string.IsNullOrEmpty(invite))
            {
                isInvited = true;

                // 招待の場合はプライベートルームにいるので設定
                roomType = ROOMTYPE.PRIVATE;
                roomOwner = OWNERSHIP.MEMBER;

                // The entry response goes to the same handler as status polling, so a successful
                // join runs straight into Reload. isLoading is false because the loading screen is
                // shown by hand on the next lines.
                DefaultService service = new DefaultService();
                service.url = "multibattle/room/entry/";
                service.onRecieveResponse += OnReceiveStatus;
                service.request.param.Add("roomid", invite);
                service.isLoading = false;
                ProtocolManager.Request(service);
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            }
            else
            {
                // マルチバトル側の現在のステータスを取得して読込
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
                Reload();
            }
            return false; // 最初はロード後のActiveで
        }
        /// <summary>
        /// Polling request. checkTime is cleared first so Update does not send it again every
        /// frame. OnActive arms it again after the reply is shown.
        /// </summary>
        void RequestStatus()
        {
            // マルチバトル側の現在のステータスを取得して読込&反映
            checkTime = 0f;

            DefaultService service = new DefaultService();
            service.url = "multibattle/room/status/";
            service.onRecieveResponse += OnReceiveStatus;
            service.request.param.Add("roomid", roomStatus.roomid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);
        }
        /// <summary>
        /// Non-owner path. It asks the server to mark this player ready, and the reply refreshes
        /// the room through OnReceiveStatus.
        /// </summary>
        void RequestReady()
        {
            checkTime = 0f;

            DefaultService service = new DefaultService();
            service.url = "multibattle/ready/";
            service.onRecieveResponse += OnReceiveStatus;
            service.request.param.Add("roomid", roomStatus.roomid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }
        /// <summary>
        /// Owner path. Polling stops, then the ticket confirmation shows battleData.ticket against
        /// battleTicket. The matching request itself goes out only from OnCloseConfirm.
        /// </summary>
        void RequestMatching()
        {
            checkTime = 0f;
            MultiBattlePopup.ShowConfirm(battleData.ticket, battleTicket, 1, OnCloseConfirm);
        }
        /// <summary>
        /// Runs when the confirmation popup closes and sends the matching request for the current
        /// room.
        /// </summary>
        void OnCloseConfirm(object obj)
        {
            DefaultService service = new DefaultService();
            service.url = "multibattle/matching/";
            service.onRecieveResponse += OnReceiveStatus;
            service.request.param.Add("roomid", roomStatus.roomid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        void Update()
        {
            // checkTime > 0 keeps polling off while a request or popup is open.
            if (checkTime > 0f && Time.time > checkTime)
                RequestStatus();
        }

        /// <summary>
        /// Shared reply handler. roomStatus is overwritten before the code is checked, even on
        /// failure. Success runs Reload again; failure hides loading and leaves the next step to
        /// OnCloseAlert.
        /// </summary>
        public void OnReceiveStatus(ProtocolServiceBase service)
        {
            var roomInfo = new RoomInfo(service.responseObject.param);
            returnCode = roomInfo.rcode;
            roomStatus = roomInfo.status;
            if (returnCode == RCODE.SUCCESS)
                Reload();
            else
            {
                SceneManager.instance.HideLoading(0f);
                MultiBattlePopup.ShowAlert(roomInfo.err_info, OnCloseAlert);
            }
        }
        /// <summary>
        /// REJECT redisplays the stored status. A failed invite still shows the panel through
        /// OnLoadAsset, where OnActive sees isInvited and switches to HOME. Any other error leaves
        /// the room.
        /// </summary>
        void OnCloseAlert(object o)
        {
            if (returnCode == RCODE.REJECT)
            {
                Reload();
            }
            else if (isInvited)
            {
                OnLoadAsset();
            }
            else
            {
                LeaveRequest();
            }
        }

        /// <summary>
        /// Clears the loader, so assets from the previous load are dropped before the queue is
        /// rebuilt. iconAsset is created once and reused until OnInActive.
        /// </summary>
        void Reload()
        {   // 画面の再表示
            loader.Clear();

            if (iconAsset == null)
                iconAsset = new CharacterIconAsset(loader);

            // Null member entries and master id 0 are skipped, so empty slots queue no icons.
            foreach (var member in roomStatus.members)
            {
                if (member != null)
                {
                    if (member.favorite.mid != 0)
                        iconAsset.AddLoadMasterId(member.favorite.mid);
                    foreach (var data in member.chars)
                    {
                        if (data.mid != 0)
                            iconAsset.AddLoadMasterId(data.mid);
                    }
                }
            }

            loader.Add("se/" + ENTERSEID.ToString());

            // ロード開始
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load();
        }
        public override void OnLoadAsset()
        {
            // If the panel is already visible it is refreshed in place. Otherwise OnShowReady
            // brings it up.
            SceneManager.instance.HideLoading(0);

            if (gameObject.activeSelf)
                OnActive();
            else
                OnShowReady();
        }

        public override void OnActive()
        {
            if (isInvited)
            {
                isInvited = false;
                // 別のルームだったら
                if (returnCode != RCODE.SUCCESS && returnCode != RCODE.REJECT)
                {
                    // After a failed invite, any code other than REJECT sends the player home
                    // instead of showing this room.
                    SetContent(CONTENT.HOME);
                    return;
                }
            }

            if (enterSE == null)
                enterSE = loader.LoadObject("se/" + ENTERSEID.ToString(), ENTERSEID.ToString()) as AudioClip;

            // The two-digit level selects the title image: level 3 gives "multi_imgtxt_03".
            string title = string.Format("multi_imgtxt_{0:00}", roomStatus.level);
            if (titleSprite.spriteName != title)
            {
                titleSprite.spriteName = title;
                titleSprite.MakePixelPerfect();
            }

            if (roomStatus.roomsts == WAITSTATUS.START)
                roomStatus.roomsts = WAITSTATUS.STARTWAIT;     // バトル直前に戻った

            if (roomStatus.roomsts == WAITSTATUS.STARTWAIT)
            {
                // 開始待ち状態
                SetContent(CONTENT.BATTLEWAIT);
                // Returns before checkTime is armed, so this panel stops polling once the battle
                // is waiting to start.
                return;
            }

            checkTime = Time.time + checkInterval;

            // Counts enabled members. Play is allowed only with two or more: an owner alone gives
            // cnt 1, so play is off.
            int cnt = 0;
            foreach (var member in roomStatus.members)
            {
                if (member != null && member.isEnable)
                    cnt++;
            }
            var isPlay = cnt >= 2;
            // Every slot is rebound on each refresh, including callbacks and the shared icon
            // asset.
            for (var i = 0; i < members.Count; ++i)
            {
                var member = members[i];
                member.asset = iconAsset;
                member.isEnablePlay = isPlay;
                member.isOwner = roomOwner == OWNERSHIP.OWNER;
                member.roomType = roomType;
                member.myUID = DataManager.instance.playerData.uid;
                member.onChangeState = OnChangeState;
                member.onClickChangeButton = OnClickChange;
                member.onClickInviteButton = OnClickInviteFriend;
                if (i < roomStatus.members.Count)
                    member.data = roomStatus.members[i];
                else
                    member.data = null;
            }

            if (chatUI != null)
                chatUI.UpdateRoomStatus(roomStatus);
            else
                parent.InstantiateChatInterface(roomStatus);
            UpdateButtons();
        }

        void OnChangeState(MultiBattleMember member)
        {
            UpdateButtons();
        }
        void OnClickChange(MultiBattleMember member)
        {
            MultiBattlePopup.ShowParty(OnCloseSelectParty);
        }
        void OnClickInviteFriend(MultiBattleMember member)
        {
            MultiBattlePopup.ShowFriend(OnCloseInviteFriend);
        }
        /// <summary>
        /// Only a non-empty result is sent as the invite target. The reply goes to
        /// OnReceiveInviteResponse, so the room is not reloaded.
        /// </summary>
        void OnCloseInviteFriend(object o)
        {
            string str = o.ToString();
            if (!string.IsNullOrEmpty(str))
            {
                checkTime = 0f;

                DefaultService service = new DefaultService();
                service.url = "multibattle/invite/execute/";
                service.onRecieveResponse += OnReceiveInviteResponse;
                service.request.param.Add("target", str);
                service.isLoading = false;
                ProtocolManager.Request(service);
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            }
        }
        /// <summary>
        /// roomStatus is left as it is here. Success only restarts polling, and failure goes
        /// through OnCloseAlert.
        /// </summary>
        public void OnReceiveInviteResponse(ProtocolServiceBase service)
        {
            SceneManager.instance.HideLoading(0f);
            var roomInfo = new RoomInfo(service.responseObject.param);
            returnCode = roomInfo.rcode;
            if (returnCode != RCODE.SUCCESS)
            {
                MultiBattlePopup.ShowAlert(roomInfo.err_info, OnCloseAlert);
            }
            else
                checkTime = Time.time + checkInterval;
        }
        void OnCloseSelectParty(object o)
        {   // ページャで選択したパーティ
            // The party pager returns a number. Values of 0 or below are treated as no selection
            // and send nothing.
            var value = int.Parse(o.ToString());
            if (value > 0)
            {
                checkTime = 0f;

                DefaultService service = new DefaultService();
                service.url = "multibattle/party/change/";
                service.onRecieveResponse += OnReceiveStatus;
                service.request.param.Add("pid", value.ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);
                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            }
        }

        void UpdateButtons()
        {   // ステータスかボタン状態を変化させる
            // Owner: ready is enabled only when every slot view except the owner's own reports
            // isReady.
            if (roomOwner == OWNERSHIP.OWNER)
            {   // ルームオーナーの時はみんなのレディ状態（自分除く）をチェック
                var enableReady = true;
                foreach (var member in members)
                {
                    if (!member.isReady && !member.isMyData)
                    {
                        enableReady = false;
                        break;
                    }
                }

                readyButton.isEnabled = enableReady;
            }
            else
            {
                // 自分のレディ状態をチェック
                var enableReady = true;
                // Non-owner: the button stays enabled until this player's server entry is marked
                // ready. If the uid is not found it stays enabled.
                var myUid = DataManager.instance.playerData.uid;
                foreach (var data in roomStatus.members)
                {
                    if (data != null && data.uid == myUid)
                        enableReady = !data.ready;
                }
                readyButton.isEnabled = enableReady;

                foreach (var member in members)
                {	// 自分がレディだったら枠の操作はできない
                    member.enableButtons = enableReady;
                }
            }
        }

        public void OnPressButton(GameObject go)
        {
            // Buttons are told apart by GameObject name: "ready" and "return".
            switch (go.name)
            {
                case "ready":
                    if (roomOwner == OWNERSHIP.OWNER)
                        RequestMatching();  // オーナー枠はマッチング状態に
                    else
                        RequestReady(); // レディ状態にする
                    break;
                case "return":
                    if (roomOwner == OWNERSHIP.OWNER)
                    {
                        // The owner must confirm before leaving. Others leave at once.
                        confirmPopup.Show(OnCloseConfirmPopup);
                    }
                    else
                    {
                        LeaveRequest();
                    }
                    break;
            }
        }
        void OnCloseConfirmPopup(object obj)
        {
            // Only the exact string "yes" leaves the room.
            if (obj.ToString() == "yes")
            {
                LeaveRequest();
            }
        }

        void LeaveRequest()
        {
            // Stops polling so no status request reaches a room being left.
            checkTime = 0f;

            DefaultService service = new DefaultService();
            service.url = "multibattle/room/leave/";
            service.onRecieveResponse += OnReceiveLeave;
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }
        /// <summary>
        /// The reply body is not read. Owners go to mode select and members go to room search.
        /// </summary>
        public void OnReceiveLeave(ProtocolServiceBase service)
        {
            SceneManager.instance.HideLoading(0f);

            // 枠オーナーだったらマルチバトル画面へ
            if (roomOwner == OWNERSHIP.OWNER)
                SetContent(CONTENT.MODESELECT);
            else
                SetContent(CONTENT.ROOMFIND);
        }

        public override void OnInActive() 
        {
            // Dropping iconAsset makes the next Reload build a new one over the cleared loader.
            enterSE = null;
            iconAsset = null;
        }
    }
}
