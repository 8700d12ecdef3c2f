/*
 * Top screen of the share event. It fetches event data from the server, loads the background
 * bundle, then shows one of several tabbed content panels with a countdown to the event end.
 * Control runs OnStartScene, the server request, OnReceiveProtocol, the asset load, then
 * OnLoadAsset, which opens the starting panel, while Update keeps the countdown label current.
 * Panels call SetContent to switch, and a mask panel blocks input while a panel's show animation
 * runs. It also provides a coroutine image download and routes to the ranking, quest and other
 * scenes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ranking;

namespace ShareEvent
{
    public class ShareEvent: MonoBehaviour{
        [SerializeField]
        AssetBundleLoader loader;
        [SerializeField]
        ImageLoader imageLoader;
        [SerializeField]
        GameObject mainPanel;
        [SerializeField]
        GameObject maskPanel;
        [SerializeField]
        List<ShareEventPanel> panels = new List<ShareEventPanel> ();
        [SerializeField]
        List<UIToggle> tabs = new List<UIToggle> ();
        [SerializeField]
        UITexture bgTextures;
        [SerializeField]
        UITexture  titleTextures;
        [SerializeField]
        UILabel titleLabel;
        [SerializeField]
        NoticeNumPrefab guildShareBadge;
        [SerializeField]
        UILabel remainLabel;
        [SerializeField]
        Commons.LongTap rankingBtn;
        [SerializeField]
        Commons.LongTap questButton;
        [SerializeField]
        GameObject hintPanel;

        EventDelegate.Callback onReload;
        ShareEventPanel currentPanel = null;
        /// <summary>
        /// Wraps the same asset loader and is handed to ShareEventData when the response is parsed.
        /// </summary>
        BonusData.Loaders loaders;
        /// <summary>
        /// Panel to open first; it keeps its default unless the scene was started with a CONTENT
        /// value.
        /// </summary>
        ShareEventPanel.CONTENT startContent;
        long lastUpdate;
        long startTime;
        long remainTime;

        [HideInInspector]
        public ShareEventData eventData;

        void Awake()
        {
            foreach (var panel in panels) {
                panel.Init (this);
            }
            mainPanel.gameObject.SetActive (false);
            maskPanel.gameObject.SetActive (false);
            loaders = new BonusData.Loaders (loader);
        }

        public void OnStartScene (object param) {
            // Only a boxed CONTENT value is accepted; any other param leaves startContent
            // unchanged.
            var startParam = param as System.Nullable<ShareEventPanel.CONTENT>;
            if (startParam.HasValue) {
                startContent = startParam.Value;
            }
            var service = new ProtocolService.DefaultService ();
            service.url = "share/";
            service.onRecieveResponse += OnReceiveProtocol;
            service.isLoading = false;
            MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
            ProtocolManager.Request (service);
        }

        void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
            loader.Clear ();
            eventData = new ShareEventData (service.responseObject.param, loaders);
            // Countdown origin: Update treats info.enddate as seconds counted from this moment.
            startTime = (long)Time.realtimeSinceStartup;
            loader.Add ("quest/evbg/1");
            // EventDelegate.Set replaces any earlier onLoad handler, so only OnLoadAsset fires for
            // this load.
            EventDelegate.Set (loader.onLoad, OnLoadAsset);
            loader.Load (true);
        }

        public void OnLoadAsset() {
            MonoSingleton<SceneManager>.instance.HideLoading (0, false);
            mainPanel.gameObject.SetActive (true);

            // タイトル
            if (!string.IsNullOrEmpty (eventData.info.imgurl)) {
                // A server-supplied image URL takes priority over the bundled large banner for
                // this event id.
                imageLoader.LoadTexture (titleTextures, eventData.info.imgurl, true);
            } else {
                titleTextures.mainTexture = loader.LoadObject
                    (Commons.AssetBundleNameUtility.GetEventLargeBanner (eventData.info.evid), eventData.info.evid.ToString ()) as Texture2D;
            }
            titleTextures.MakePixelPerfect ();

            // 協力バッチ
            guildShareBadge.Init (eventData.info.count);

            //背景画像
            bgTextures.mainTexture = loader.LoadObject ("quest/evbg/1", "bg") as Texture2D;

            //ボイス
            if (eventData.campaignVoice != null)
                eventData.campaignVoice.OnLoadAsset (loader, true);

            // The "reload" param makes SetContent show the panel even when it is already current.
            SetContent (null, startContent, "reload");
            remainTime = eventData.info.enddate;
            lastUpdate = 0;
            // Called directly so the label is correct on the first frame instead of waiting for
            // the next Update.
            Update ();
        }

        void Update(){
            var currtime = (long)Time.realtimeSinceStartup;
            if (lastUpdate == currtime)
                return;

            lastUpdate = currtime;
            currtime -= startTime;

            // Only the largest nonzero unit is shown, e.g. 3 days 5 hours left reads as 3 days. At
            // or past the end, the end text is written again each second.
            if (currtime < remainTime) {
                var ts = TimeSpan.FromSeconds (remainTime - currtime);
                if (ts.Days > 0) {
                    remainLabel.text = Localization.Format ("CMN_REMAIN_DAYS_FORMAT", ts.Days);
                } else if (ts.Hours > 0) {
                    remainLabel.text = Localization.Format ("CMN_REMAIN_HOURS_FORMAT", ts.Hours);
                } else if (ts.Minutes > 0) {
                    remainLabel.text = Localization.Format ("CMN_REMAIN_MINUTES_FORMAT", ts.Minutes);
                } else {
                    remainLabel.text = Localization.Format ("CMN_REMAIN_SECONDS_FORMAT", ts.Seconds);
                }
            } else {
                remainLabel.text = Localization.Get ("CMN_REMAIN_END");
            }
        }

        /// <summary>
        /// Linear search by content tag. It returns null when no panel matches, and SetContent then
        /// does nothing.
        /// </summary>
        ShareEventPanel GetPanel (ShareEventPanel.CONTENT cont) {
            foreach (var panel in panels) {
                if (panel.content == cont) {
                    return panel;
                }
            }
            return null;
        }

        public void SetContent(ShareEventPanel curr, ShareEventPanel.CONTENT next, object param)
        {
            SetContent (curr, GetPanel (next), param);
        }

        public void SetContent(ShareEventPanel curr, ShareEventPanel next, object param)
        {
            if (next == null) {
                return;
            }
            // The current panel is not shown again unless param is the string "reload".
            if (currentPanel != next || (!string.IsNullOrEmpty (param as string) && param.ToString () == "reload")) {
                for (int i = 0; i < tabs.Count; i++) {
                    // Tab order must match the CONTENT enum values, because tab i is selected when
                    // i equals the content's integer value.
                    tabs [i].value = (i == (int)next.content);
                }
                // The mask stays up until the panel reports through OnAnimationFinished that its
                // animation has ended.
                maskPanel.gameObject.SetActive (true);
                next.Show (curr, OnAnimationFinished, param);
                titleLabel.text = next.title;
                currentPanel = next;
            }
        }

        public void OnPressTab(GameObject go)
        {
            // Tab GameObject names must be the integer value of a CONTENT member.
            var next = (ShareEventPanel.CONTENT)int.Parse (go.name);

            SetContent (currentPanel, next, null);
        }

        public void OnPressRanking() {
            // Non-members get a hint panel instead of the guild ranking.
            if (eventData.info.isGuildMember) {
                var param = CommonRanking.CreateGuildInsideRankingParam (eventData.info.evid.ToString ());
                MonoSingleton<SceneManager>.instance.AddScene (SceneId.RankingCommon, param);
            } else {
                hintPanel.gameObject.SetActive (true);
            }
        }

        public void OnPressHint() {
            hintPanel.gameObject.SetActive (false);
        }

        public void OnPressQuest() {
            var param = new EventQuestBootParam ();
            param.isSpecialQuest = false;
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, param);
        }

        void OnAnimationFinished(ShareEventPanel panel) {
            maskPanel.gameObject.SetActive (false);
        }

        public void OnPressReturn()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop);
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.BATTLE);
        }

        public delegate void LoadImageCallback(Texture2D tex);

        public void LoadImage(string url, LoadImageCallback onLoad) {
            StartCoroutine (DownloadImage (url, onLoad));
        }

        IEnumerator DownloadImage(string url, LoadImageCallback onLoad) {
            Texture2D tex = null;
            // The relative url is filtered and then appended to the protocol domain.
            using(var www =  new WWW(MonoSingleton<ProtocolManager>.instance.GetDomain() + CommonURL.Filter(url))) {
                // Polls once per frame until the download is done or an error appears.
                while (!www.isDone && www.error == null) {
                    yield return 0;
                }
                if (string.IsNullOrEmpty(www.error)) {
                    tex = www.texture;
                } 
                else {
                    Debug.LogError("www Error:" + www.error);
                }
            }
            // The callback runs on failure as well, with a null texture.
            if (onLoad != null) {
                onLoad.Invoke (tex);
            }
        }

        public void OnBackKey() {
            MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage);
        }
    }
}
