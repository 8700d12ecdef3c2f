/*
 * Battle entry screen for one shared enemy. It loads the enemy's art, background, party list and
 * an optional intro track; it lets the player share the enemy with the guild, pick a party and
 * start the fight, then shows rewards or leaves. OnStartScene requests entry data, and
 * OnReceiveProtocol queues assets and builds the party selector data. OnLoadAsset then draws the
 * screen and, for quest boots, plays an intro animation with its own BGM. Starting a battle posts
 * the party and enemy and plays the returned direction through ShareEventBattlePlay. The result
 * popup follows, then ExitBattle picks the next scene from how the screen was entered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ShareEvent
{
    public class ShareEventBattle: MonoBehaviour{
        [SerializeField]
        AssetBundleLoader loader;
        [SerializeField]
        GameObject mainPanel;
        [SerializeField]
        GameObject maskPanel;
        [SerializeField]
        GameObject topPanel;
        [SerializeField]
        GameObject selectPanel;
        [SerializeField]
        Commons.LongTap returnButton;
        [SerializeField]
        UITexture bgTextures;
        [SerializeField]
        UITexture titleTextures;
        [SerializeField]
        UITexture  charaTextures;
        [SerializeField]
        UILabel titleLabel;
        [SerializeField]
        UILabel infoLabel;
        [SerializeField]
        ShareEventBattlePlay battlePlay;
        [SerializeField]
        Commons.PartySelector partySelector;
        [SerializeField]
        UILabel partyNo;
        [SerializeField]
        PartyEditSkillPanel skillPanel;
        [SerializeField]
        GameObject loadingPanel;
        [SerializeField]
        SpineUtility loadingSpine;
        [SerializeField]
        Commons.LongTap shareButton;
        [SerializeField]
        UILabel shareButtonLabel;
        [SerializeField]
        UIGrid buttonGrid;
        [SerializeField]
        ShareEventResult resultPopup;

        [SerializeField]
        GameObject remainPanel;
        [SerializeField]
        UILabel remainLabel;
        [SerializeField]
        UITable remainTable;
        [SerializeField]
        UIPopup messagePopup;
        [SerializeField]
        UILabel messageLabel;

        PartyData.Parties dataparties = new PartyData.Parties ();
        Commons.PartySelector.Data psData;
        Commons.PartySelector.Data.Party psPartyData;
        EventDelegate.Callback onBattleFinishe;
        bool initSelector = false;
        AudioClip loadingBgm;
        /// <summary>
        /// Default intro BGM id. The response's seid overrides it, and zero means no intro track is
        /// loaded.
        /// </summary>
        int bgmID = 530;

        /// <summary>
        /// Scene parameter: the enemy record plus whether the screen was entered from a quest. That
        /// flag enables the intro animation and decides the route ExitBattle takes.
        /// </summary>
        public class BootParam
        {
            public EnemyDetailInfo info;
            public bool quest;
            public BootParam(EnemyDetailInfo info, bool quest = false) {
                this.info = info;
                this.quest = quest;
            }
        }

        BootParam bootParam;

        void Awake()
        {
            mainPanel.SetActive (false);
            maskPanel.SetActive (false);
            // The loading cover starts visible. OnLoadAsset hides it, or the intro animation hides
            // it when it completes.
            loadingPanel.SetActive (true);
            topPanel.SetActive (true);
            selectPanel.SetActive (false);
            returnButton.gameObject.SetActive (false);
            // Selector and skill panel callbacks are wired once here, before any party data
            // exists.
            partySelector.onChange = OnChangePartyCallback;
            partySelector.onTapCharSkills = OnTapCharSkills;
            partySelector.onTapAccessary = OnTapAccessory;
            partySelector.onTapCharacter = OnTapCharacter;
            skillPanel.onClose = OnCloseSkillPanel;
        }

        public void OnStartScene (object param) {
            MonoSingleton<SoundManager>.instance.StopBGM (false, 1.0f);
            bootParam = param as BootParam;
            if (bootParam == null) {
                // Without a BootParam, a blank enemy record in quest mode is used.
                bootParam = new BootParam (new EnemyDetailInfo (null, null, null), true);
            }

            MonoSingleton<SceneManager>.instance.HideHeader (false);
            MonoSingleton<SceneManager>.instance.HideFooter (false);

            // Reset so the party selector is built from this entry's data the first time Battle is
            // pressed.
            initSelector = false;

            var service = new ProtocolService.DefaultService ();
            service.url = "share/entry/";
            service.onRecieveResponse += OnReceiveProtocol;
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
            ProtocolManager.Request (service);
        }

        void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
            loader.Clear ();
            loader.Add ("event/battle_start1");
            // Bundle names built here must match the ones read back in OnLoadAsset.
            loader.Add ("battle_bg/battle_bg_" + bootParam.info.bgid.ToString ());
            loader.Add ("cutin_char/" + bootParam.info.eid.ToString ());
            loader.Add ("event/share/" + bootParam.info.eid.ToString ());
            object obj;
            int lastUsePid = 0;
            if (service.responseObject.param.TryGetValue ("lastusepid", out obj)) {
                lastUsePid = int.Parse (obj.ToString ());
            }
            if (service.responseObject.param.TryGetValue ("seid", out obj)) {
                // seid replaces bgmID, and int.Parse throws on a non-numeric value.
                bgmID = int.Parse (obj.ToString ());
            }
            if (bgmID != 0) {
                loader.Add ("se/" + bgmID.ToString ());
            }
            // Parties are parsed from the response, with the same loader passed along so their
            // assets load in this batch.
            dataparties.Init (loader, service.responseObject.param, 5, null);

            psData = new Commons.PartySelector.Data ();
            // Empty party slots are skipped, so selector indices stop matching dataparties indices
            // whenever a slot is empty.
            foreach (var item in dataparties.parties) {
                if (item.is_empty) {
                    continue;
                }
                var pd = new Commons.PartySelector.Data.Party ();
                PartyEdit.SetPartySelectorPartyData (pd, item);
                psData.parties.Add (pd);
            }
            partySelector.AddAssets (loader, psData, 0);

            EventDelegate.Set (loader.onLoad, OnLoadAsset);
            loader.Load (true);
        }

        public void OnLoadAsset() {
            MonoSingleton<SceneManager>.instance.HideLoading (0, false);
            mainPanel.gameObject.SetActive (true);

            // タイトル
            bgTextures.mainTexture = loader.LoadObject 
                ("battle_bg/battle_bg_" + bootParam.info.bgid.ToString (), "bg.png") as Texture2D;
            titleTextures.mainTexture = loader.LoadObject 
                ("event/share/" + bootParam.info.eid.ToString (), "name.png") as Texture2D;
            // MakePixelPerfect runs only when the bundle actually held the texture.
            if (titleTextures.mainTexture != null) titleTextures.MakePixelPerfect ();
            charaTextures.mainTexture = loader.LoadObject 
                ("cutin_char/" + bootParam.info.eid.ToString (), "char.png") as Texture2D;
            if (charaTextures.mainTexture != null) charaTextures.MakePixelPerfect ();
            // The intro clip exists only if its bundle was queued, which happens only when bgmID
            // is nonzero.
            loadingBgm = bgmID != 0 ? loader.LoadObject ("se/" + bgmID.ToString (), bgmID.ToString ()) as AudioClip : null;

            titleLabel.text = bootParam.info.byword;
            infoLabel.text = bootParam.info.info;

            UpdateButtons ();

            Spine.TrackEntry entry = null;
            // The intro animation plays only for quest boots whose spine asset can be created;
            // otherwise entry stays null.
            if (bootParam.quest && loadingSpine.Create (
                    new SpineUtility.SpineAssetDirect("event/battle_start1", "skeleton"), loader, 0.2f, string.Empty)) {
                loadingSpine.sortingOrder = 1;
                entry = loadingSpine.SetAnimation ("rareenemy", false);
                if (entry != null) {
                    entry.Complete += OnCompleteTapSpineEffect;
                    // Intro BGM plays only once the animation has started, and
                    // OnCompleteTapSpineEffect swaps it back.
                    if (loadingBgm != null) {
                        MonoSingleton<SoundManager>.instance.RegistBGM ("shareevent", loadingBgm, false);
                        MonoSingleton<SoundManager>.instance.PlayBGM ("shareevent", true, 2.0f);
                    }
                }
            }

            // With no intro, the scene BGM starts now and the loading cover is dropped
            // immediately.
            if (entry == null) {
                var root = GetComponentInParent<SceneRoot> ();
                if (root != null) {
                    MonoSingleton<SoundManager>.instance.PlayBGM (root.bgmId, true, 1.0f);
                }
                loadingPanel.SetActive (false);
            }
        }

        void UpdateButtons() {
            // 自身が募集中
            if (bootParam.info.guild_flg && MonoSingleton<DataManager>.instance.playerData != null && 
                MonoSingleton<DataManager>.instance.playerData.uid == bootParam.info.d_uid) {
                shareButton.gameObject.SetActive (true);
                remainPanel.SetActive (true);
                remainLabel.text = bootParam.info.shareInfo.remain.ToString ();
                remainTable.Reposition ();
                // An enemy already shared shows the finished label; otherwise sharing needs at
                // least one share remaining.
                if (bootParam.info.s_flag) {
                    shareButton.isEnabled = false;
                    shareButtonLabel.text = Localization.Get ("ESHARE_GUILD_SHARE_FINISH");
                } else {
                    shareButton.isEnabled = bootParam.info.shareInfo.remain > 0 ? true : false;
                    shareButtonLabel.text = Localization.Get ("ESHARE_GUILD_SHARE");
                }
            } else {
                shareButton.gameObject.SetActive (false);
                remainPanel.SetActive (false);
            }
            // The grid is repositioned because showing or hiding the share button changes its
            // children.
            buttonGrid.Reposition ();
        }

        void OnCompleteTapSpineEffect (Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // The intro BGM is stopped and unregistered before the scene BGM is restored, and only
            // when an intro clip was loaded.
            if (loadingBgm != null) {
                MonoSingleton<SoundManager>.instance.StopBGM (true, 1.0f);
                MonoSingleton<SoundManager>.instance.UnRegistBGM ("shareevent");
                var root = GetComponentInParent<SceneRoot> ();
                if (root != null) {
                    MonoSingleton<SoundManager>.instance.PlayBGM (root.bgmId, true, 1.0f);
                }
            }
            loadingPanel.SetActive (false);
        }

        public void OnPressReturn() {
            topPanel.SetActive (true);
            selectPanel.SetActive (false);
            returnButton.gameObject.SetActive (false);
        }

        public void OnPressBattle() {
            topPanel.SetActive (false);
            selectPanel.SetActive (true);
            returnButton.gameObject.SetActive (true);
            // Selector assets load once per scene start; later presses only switch panels.
            if (!initSelector) {
                partySelector.OnLoadAssets (loader, psData);
                initSelector = true;
            }
        }

        public void OnPressShare() {
            var service = new ProtocolService.DefaultService ();
            service.url = "share/share/";
            service.onRecieveResponse += OnReceiveShareProtocol;
            // The enemy eid is sent under the key seid, the same key the battle request uses.
            service.request.param.Add ("seid", bootParam.info.eid.ToString ());
            service.request.param.Add ("index", bootParam.info.index.ToString ());
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
            ProtocolManager.Request (service);
        }

        void OnReceiveShareProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading (0, false);
            object obj;
            // Only status "0" counts as success; a missing status is treated as failure.
            if (service.responseObject.param.TryGetValue ("status", out obj) && obj.ToString () == "0") {
                // The server's count is used when present. Otherwise the local count drops by one
                // but never below zero, e.g. 2 becomes 1.
                if (service.responseObject.param.TryGetValue ("remain", out obj)) {
                    bootParam.info.shareInfo.remain = int.Parse (obj.ToString ());
                } else {
                    if (bootParam.info.shareInfo.remain > 0) {
                        bootParam.info.shareInfo.remain--;
                    }
                }
                // UpdateButtons can re-enable the button from the remaining count, so it is
                // disabled again afterwards.
                UpdateButtons ();
                shareButton.isEnabled = false;
                shareButtonLabel.text = Localization.Get ("ESHARE_GUILD_SHARE_FINISH");
            } else {
                // The button is re-enabled so the player can retry after the error popup.
                shareButton.isEnabled = true;
                messageLabel.text = Localization.Get("ESHARE_GUILD_SHARE_ERROR");
                messagePopup.Show (null);
            }
        }

        public void OnPressBattleStart() {
            var service = new ProtocolService.DefaultService ();
            service.url = "share/battle/";
            service.onRecieveResponse += OnReceiveBattleProtocol;
            service.request.param.Add ("pid", partySelector.GetCurrentPartyData().pid.ToString() );
            service.request.param.Add ("seid", bootParam.info.eid.ToString ());
            service.request.param.Add ("index", bootParam.info.index.ToString ());
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
            ProtocolManager.Request (service);
        }

        void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading (0, false);
            object obj;
            // A missing status counts as success (0). Any nonzero status means the enemy is gone,
            // and closing the popup returns to the guild panel.
            int status = 0;
            if (service.responseObject.param.TryGetValue ("status", out obj)) {
                status = int.Parse (obj.ToString ());
            }
            if (status != 0) {
                messageLabel.text = Localization.Format("ESHARE_ESCAPE_FORMAT", bootParam.info.name);
                messagePopup.Show (OnPopupClosed);
                return;
            }

            // Both fields are reassigned on every response, so data from an earlier battle is
            // never reused.
            if (service.responseObject.param.TryGetValue ("evbonus", out obj)) {
                bonusData = new ShareEventResult.Data (obj as IDictionary<string, object>);
            } else {
                bonusData = null;
            }
            if (service.responseObject.param.TryGetValue ("battle", out obj)) {
                directionData = new BattleData.BattleDirection (obj as IDictionary<string, object>);
            } else {
                directionData = null;
            }

            // Without a battle direction nothing plays and the screen stays as it is.
            if (directionData != null) {
                battlePlay.Play (directionData, OnBattleFinished);
            }
        }

        BattleData.BattleDirection directionData;

        void OnPopupClosed(object obj) {
            MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.ShareEvent, ShareEventPanel.CONTENT.GUILD);
        }

        void OnBattleFinished() {
            // With rewards, the main panel is hidden and the reward assets load before the popup.
            // Without rewards, the player goes straight back to the share event.
            if (bonusData != null) {
                mainPanel.gameObject.SetActive (false);
                loader.Clear ();
                resultPopup.AddAssets (loader, bonusData);
                EventDelegate.Set (loader.onLoad, OnLoadItemAsset);
                MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
                loader.Load (true);
            } else {
                ExitBattle ("event");
            }
        }

        ShareEventResult.Data bonusData;

        public void OnLoadItemAsset () {
            MonoSingleton<SceneManager>.instance.HideLoading (0, false);
            resultPopup.OnLoadAssets(loader, bonusData);
            // ExitBattle is the popup's close callback and receives a string key.
            resultPopup.Show (ExitBattle, bonusData, bootParam.quest);
        }

        void ExitBattle(string key)
        {
            // "quest" returns to the quest area or the event quest select; any other key goes to
            // the share event's guild panel.
            if (key == "quest") {
                if (bootParam.info.qType == QuestData.QUESTTYPE.NORMAL) {
                    var param = new QuestData.QuestAreaBootParam (bootParam.info.chapterId, bootParam.info.areaId, 0);
                    MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.QuestArea, param);
                } else {
                    var param = new EventQuestBootParam ();
                    param.isSpecialQuest = false;
                    // A doneStatus above zero preselects chapter and area; exactly 2 also
                    // preselects the quest.
                    if (0 < bootParam.info.doneStatus) {
                        param.qcidSelected = bootParam.info.chapterId;
                        param.qaidSelected = bootParam.info.areaId;
                        if (bootParam.info.doneStatus == 2) {
                            param.qidSelected = bootParam.info.questId;
                        }
                    }
                    MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.EventQuestSelect, param);
                }
            } else {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, ShareEventPanel.CONTENT.GUILD);
            }
        }

        public void OnChangePartyCallback (int index, Commons.PartySelector.Data.Party party) {
            // Unnamed parties fall back to a numbered label built from pid.
            if (!string.IsNullOrEmpty (party.name)) {
                partyNo.text = party.name;
            } else {
                partyNo.text = Localization.Format ("BTL_PARTY_NO_FORMAT", party.pid);
            }
        }

        public void OnPressChange() {
            partySelector.OnTapSwitch ();
        }

        void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data) {
            // The skill panel shows while the press is held and hides on release.
            if (isDown) {
                skillPanel.Show (data.abilis, data.skills);
            } else {
                skillPanel.Hide ();
            }
        }

        void OnCloseSkillPanel() {
            partySelector.ResetSkillsSelected ();
        }

        void OnTapAccessory(int mid, string eid, int pid, int pos) {
            // An empty or "0" id means no accessory, so no detail scene opens.
            if (!string.IsNullOrEmpty (eid) && eid != "0") {
                var data = new AcceDetail.BootParam ();
                data.eid = eid;
                MonoSingleton<SceneManager>.instance.AddScene (SceneId.AcceDetail, data);
            }
        }

        void OnTapCharacter(int mid, string cid) {
            // An empty or "0" id means no character, so no detail scene opens.
            if (!string.IsNullOrEmpty (cid) && cid != "0") {
                var data = new CharacterDetailData.BootParam ();
                data.mid = mid;
                data.cid = cid;
                MonoSingleton<SceneManager>.instance.AddScene (SceneId.CharacterDetail, data);
            }
        }

        public void OnChangeCharacterAbility(object obj) {
            // Anything other than a character detail is ignored.
            var data = obj as CharacterDetailData.Detail;
            if (data != null) {
                partySelector.ChangeCharacterAbility (data);
            }
        }
    }
}
