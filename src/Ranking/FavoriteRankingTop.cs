/*
 * Shows the favourite-character ranking under three tabs, each of which sets the requested term.
 * Tabs 0 and 2 request a month taken from firstDay and currentDay, and tab 1 requests the total.
 * Reload builds termInfo from the active tab and requests ranking/category/detail. In the
 * response, the rank-1 user fills the winner panel with a cut-in image, and the other users fill a
 * recycled list of at most 6 rows. The first response's term list initialises the pager, and every
 * load updates it. base.Show runs only when the popup was inactive, so tab switches refresh in
 * place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Commons;

namespace Ranking
{
    public class FavoriteRankingTop : RankingPopup
    {

        [SerializeField]
        AssetBundleLoader loader = null;
        [SerializeField]
        UIScrollView scrollView = null;
        [SerializeField]
        GameObject itemPrefab = null;
        [SerializeField]
        List<UIToggle> toggles = new List<UIToggle>();
        [SerializeField]
        UISlider slider = null;
        [SerializeField]
        GameObject historyPanel = null;

        [SerializeField]
        GameObject winnerPanel = null;
        [SerializeField]
        UITexture kingTexture = null;
        [SerializeField]
        UILabel kingBywordLabel = null;
        [SerializeField]
        UILabel kingNameLabel = null;
        [SerializeField]
        UILabel kingScoreLabel = null;

        UIPopup.Callback callback;

       /// <summary>
       /// Every user except those with rank 1.
       /// </summary>
       List<RankingUserData> contents = new List<RankingUserData>();

        CharacterIconAsset iconAsset;

        CategoryDetailData detailData;
        int activeToggle = 0;
        /// <summary>
        /// The tab that was active before the last switch. OnLoadAsset compares it with
        /// activeToggle to decide whether to redraw the winner panel.
        /// </summary>
        int beforeToggle = 0;
        /// <summary>
        /// The request term shared across reloads, overwritten by UpdateTermInfo before each
        /// request.
        /// </summary>
        TermInfoData termInfo =
            new TermInfoData(
                                TERMTYPE.TOTAL,
                                0,
                                0,
                                0
                            );

        /// <summary>
        /// The pager is initialised from the first response's term_list only.
        /// </summary>
        bool pagerInited = false;

        /// <summary>
        /// Records the previous tab before switching. As in the other tabs, the toggle's name must
        /// parse as its index.
        /// </summary>
        public void OnValueChange(UIToggle toggle)
        {
            if (toggle.value)
            {
                int active = int.Parse(toggle.name);
                if (activeToggle != active)
                {
                    beforeToggle = activeToggle;
                    activeToggle = active;
                    Reload();
                }
            }
        }

        [Obsolete("cannot use this function.", true)]
        public override void Show(UIPopup.Callback callback)
        {
        }

        /// <summary>
        /// Resets to tab 0 on every call and reloads.
        /// </summary>
        public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
        {
            this.callback = callback;
            activeToggle = 0;

            Reload();
        }

        /// <summary>
        /// Only applies when some toggle's name matches activeToggle; otherwise termInfo keeps its
        /// earlier values. When no date is available, year and month are sent as 0.
        /// </summary>
        void UpdateTermInfo()
        {
            foreach (var toggle in toggles)
            {
                if (activeToggle == int.Parse(toggle.name))
                {
                    //ボタンに合わせて取得日付を指定する
                    switch (activeToggle)
                    {
                        case 0:
                            termInfo.term = TERMTYPE.MONTH;
                            if (firstDay != null)
                            {
                                termInfo.year = firstDay.year;
                                termInfo.month = firstDay.month;
                            }
                            else
                            {
                                termInfo.year = 0;
                                termInfo.month = 0;
                            }
                            break;

                        case 1:
                            termInfo.term = TERMTYPE.TOTAL;
                            termInfo.year = 0;
                            termInfo.month = 0;
                            break;

                        case 2:
                            termInfo.term = TERMTYPE.MONTH;
                            if (currentDay != null)
                            {
                                termInfo.year = currentDay.year;
                                termInfo.month = currentDay.month;
                            }
                            else
                            {
                                termInfo.year = 0;
                                termInfo.month = 0;
                            }
                            break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// day is always sent as 1, so a MONTH request is keyed by year and month. For example, tab
        /// 1 sends term TOTAL, year 0 and month 0.
        /// </summary>
        protected override void Reload()
        {
            UpdateTermInfo();

            //ランク取得
            var req = new ProtocolService.DefaultService();
            req.url = "ranking/category/detail/";
            req.onRecieveResponse += OnReceiveProtocol;
            req.request.param.Add("category", 5.ToString());
            req.request.param.Add("type", "0");
            req.request.param.Add("subtype", "0");
            req.request.param.Add("term", ((int)termInfo.term).ToString());
            req.request.param.Add("year", termInfo.year.ToString());
            req.request.param.Add("month", termInfo.month.ToString());
            req.request.param.Add("day", "1");
            req.isLoading = false;
            ProtocolManager.Request(req);

            MonoSingleton<SceneManager>.instance.ShowLoading();
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            detailData = new CategoryDetailData(service.responseObject.param);

            if (pagerInited == false)
            {
                InitPager(detailData.term_list);
                pagerInited = true;
            }

            // Clearing before queueing drops assets from the previous tab. iconAsset is created
            // once and reused.
            loader.Clear();
            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }
            foreach (var elem in detailData.user_list)
            {
                iconAsset.AddLoadMasterId(elem.favorite.mid);
                // Only the rank-1 user's cut-in bundle is queued. OnLoadAsset loads char.png from
                // it for the winner panel.
                if (elem.rank == 1)
                {
                    loader.Add("cutin_char/" + elem.favorite.mid);
                }
            }
            // Set replaces earlier handlers, so each reload triggers OnLoadAsset once.
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load(true);
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();
            // Whether the popup was already showing decides below if base.Show is needed.
            bool active = gameObject.activeSelf;
            gameObject.SetActive(true);

            // The history panel is shown only on tab 2.
            historyPanel.SetActive(activeToggle == 2);

            contents.Clear();
            // If several users have rank 1, the last one becomes the king, and the others are
            // neither king nor listed.
            RankingUserData king = null;
            foreach (var elem in detailData.user_list)
            {
                if (elem.rank == 1)
                {
                    king = elem;
                }
                else
                {
                    contents.Add(elem);
                }
            }
            var uiScrollContent = scrollView.GetComponent<UIScrollContent>();
            uiScrollContent.ResetAll();
            scrollView.restrictWithinPanel = true;
            uiScrollContent.onInitializeItem = OnInitializeItem;
            uiScrollContent.minIndex = 0;
            // An empty remaining list gives -1 here, and count below is 0.
            uiScrollContent.maxIndex = contents.Count - 1;

            int count = Math.Min(contents.Count, 6);

            //殿堂
            winnerPanel.gameObject.SetActive(king != null);
            if (king != null)
            {
                // The panel is redrawn when it has no texture yet or when beforeToggle differs
                // from activeToggle.
                if (kingTexture.mainTexture == null || beforeToggle != activeToggle)
                {
                    kingTexture.mainTexture = loader.LoadObject("cutin_char/" + king.favorite.mid, "char.png") as Texture2D;
                    kingNameLabel.text = king.uname;
                    kingBywordLabel.text = king.gname;
                    kingScoreLabel.text = king.score;
                }
            }

            for (int i = 0; i < count; i++)
            {
                GameObject itemObj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
                var item = itemObj.GetComponent<RankingRankerCharacterPrefab>();
                item.asset = iconAsset;
                OnInitializeItem(itemObj, 0, i);
            }

            uiScrollContent.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
            slider.value = 0f;

            // Reselects the active tab's toggle, or toggle 0 if none matches. Setting it can fire
            // OnValueChange, which does nothing when the index already matches.
            bool init = false;
            foreach (var elem in toggles)
            {
                if (int.Parse(elem.name) == activeToggle)
                {
                    elem.value = true;
                    init = true;
                    break;
                }
            }
            if (!init)
            {
                toggles[0].value = true;
            }

            // A popup that was already visible is only refreshed, not shown again.
            if (!active)
            {
                base.Show(callback);
            }

            UpdatePager();
        }

        /// <summary>
        /// wrapIdx is not used. realIdx must lie in 0..contents.Count-1.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<RankingRankerCharacterPrefab>();
            item.data = contents[realIdx];
        }
    }
}
