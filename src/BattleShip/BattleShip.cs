/*
 * Drives the battle ship top screen: it requests the top data from the server, builds one shared
 * TopData, and hands it and the shared asset loader to the entry, main, party and ranking views.
 * The screen is revealed only once the loader has finished. A player without user data sees the
 * entry view first; entering an area reloads the same TopData in place and switches to the main
 * view. Choosing a party sends a battle request whose response either raises an alert or boots the
 * battle scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BattleShip
{
    public class BattleShip : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader;

        [SerializeField]
        private GameObject main;
        [SerializeField]
        private UITexture bgTexture;
        [SerializeField]
        private BattleShipEntryView entryView;
        [SerializeField]
        private BattleShipMainView mainView;
        [SerializeField]
        private BattleShipPartyView partyView;
        [SerializeField]
        private BattleShipRankingView rankingView;

        /// <summary>
        /// Built from the top response in OnStartScene and later reloaded in place by OnEntry, so
        /// the views that were handed this object see the new values.
        /// </summary>
        TopData topData;

        void Awake()
        {
            // The root stays inactive until the first load completes, so no view is visible before
            // its assets are ready.
            main.SetActive(false);
        }

        void OnStartScene(object param)
        {
            var service = new ProtocolService.DefaultService();
            service.url = "battleship/top/";
            service.onRecieveResponse += (response) =>
            {
                // Constructing TopData queues the background bundle and icons on the loader, and
                // the views' Init calls may queue more; all of this runs before loader.Load below,
                // so one load covers everything they queued.
                topData = new TopData(loader, response.responseObject.param);

                // No user data means the player has not entered yet, so only the entry view is set
                // up, since the main and party views read userData in their Init.
                if (topData.userData == null)
                {
                    entryView.Init(loader, topData, OnEntry);
                }
                else
                {
                    mainView.Init(loader, topData);
                    partyView.Init(loader, topData, OnExecuteBattle);
                    rankingView.Init(loader);
                }
                loader.onLoad.Add(new EventDelegate(() =>
                {
                    // The loader is shared with the ranking view, which adds its own onLoad
                    // handler; clearing here makes this handler run for this load only.
                    loader.onLoad.Clear();

                    bgTexture.mainTexture = loader.LoadObject(topData.bgAssetBundleName, "bg.png") as Texture2D;
                    bgTexture.MakePixelPerfect();

                    main.SetActive(true);

                    // 一旦すべて非表示
                    entryView.Hide();
                    mainView.Hide();
                    partyView.Hide();
                    rankingView.Hide();

                    if (topData.userData == null)
                    {
                        entryView.Show();
                    }
                    else
                    {
                        SceneManager.instance.HideHeader(false);
                        SceneManager.instance.HideFooter(false);

                        mainView.Show();
                    }
                    SceneManager.instance.HideLoading(0, false);
                }));
                loader.Load();
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            // The loading overlay is shown after the request is sent and is hidden in the onLoad
            // handler, so it covers both the network call and the asset load.
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        void OnEntry(int areaid)
        {
            var service = new ProtocolService.DefaultService();
            service.url = "battleship/entry/";
            // The chosen area id is sent as aid; it is 0 when the entry view had no areas to
            // choose from.
            service.request.param.Add("aid", areaid);
            service.onRecieveResponse += (response) =>
            {
                topData.Reload(loader, response.responseObject.param);
                 mainView.Init(loader, topData);
                partyView.Init(loader, topData, OnExecuteBattle);
                rankingView.Init(loader);
                
                loader.onLoad.Add(new EventDelegate(() =>
                {
                    loader.onLoad.Clear();

                    entryView.Hide();
                    SceneManager.instance.HideHeader(true);
                    SceneManager.instance.HideFooter(true);

                    mainView.Show();
                    SceneManager.instance.HideLoading(0, false);
                }));
                loader.Load();
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnTapReturnButton()
        {
            SceneManager.instance.ChangeScene(SceneId.MyPage);
        }

        public void OnTapSelectPartyButton()
        {
            // Party selection opens only while the event is in session and at least one battle
            // remains. Otherwise an alert explains why, checked in order: entry-only period, then
            // no remaining count, then any other case as out of term.
            if (topData.state == BattleShipState.IN_SESSION && topData.userData.remain > 0)
            {
                entryView.Hide();
                mainView.Hide();
                partyView.Show();
            }
            else
            {
                if (topData.state == BattleShipState.ENTRY_ONLY)
                {
                    Alert.cautionDesc = Localization.Get("BTLSHP_DISABLE_BATTLE_ENTRY_ONLY_TERM");
                }
                else if (topData.userData != null && topData.userData.remain < 1)
                {
                    Alert.cautionDesc = Localization.Get("BTLSHP_DISABLE_BATTLE_NO_REMAIN_COUNT");
                }
                else
                {
                    Alert.cautionDesc = Localization.Get("BTLSHP_DISABLE_BATTLE_OUT_OF_TERM");
                }
                SceneManager.instance.AddScene(SceneId.Alert);
            }
        }

        void OnExecuteBattle(int pid)
        ///指定パーティーでバトル発行
        {
            var service = new ProtocolService.DefaultService();
            service.url = "battleship/battle/";
            service.request.param.Add("pid", pid);
            service.onRecieveResponse += (response) =>
            {
                Dictionary<string, object> responseData = response.responseObject.param;
                object obj;
                // A failure key in the response carries the alert text; any other response is
                // passed whole to the battle scene, whose BootParam reads its battle and result
                // parts.
                if (responseData.TryGetValue("failure", out obj))
                {
                    Alert.cautionDesc = obj.ToString();
                    SceneManager.instance.AddScene(SceneId.Alert);
                }
                else
                {
                    SceneManager.instance.ChangeScene(SceneId.BattleShipBattle, new BattleShipBattle.BootParam(responseData));
                }
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnTapHistoryButton()
        {
            Debug.LogError("TODO バトル履歴表示");
        }

        public void OnTapRankingButton()
        {
            rankingView.Show();
        }
    }
}
