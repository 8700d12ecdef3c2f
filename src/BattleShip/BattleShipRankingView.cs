/*
 * Shows the ranking for a chosen day. Show requests the ranking, and the response fills the day
 * popup, the ranker list and the player's own past rank, score and icon. Once the shared loader
 * finishes, the view appears with a scroll list built from the rankers. Picking another day in the
 * popup requests that day's ranking the same way, and each response replaces the list and the
 * labels.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

namespace BattleShip
{
    internal class BattleShipRankingView : MonoBehaviour
    {
        [SerializeField]
        private UIScrollablePopupList dayList;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private CharacterIconBase icon = null;
        [SerializeField]
        private UILabel myOldRankLabel = null;
        [SerializeField]
        private UILabel myOldScoreLabel = null;
        [SerializeField]
        private UILabel scoreUnitLabel = null;

        List<BattleShipRankingPrefab.Data> rankerData = new List<BattleShipRankingPrefab.Data>();

        CharacterIconBase.Data iconData;
        AssetBundleLoader loader;
        CharacterIconAsset iconAsset;
        EventDelegate onChangeCallback;

        internal void Init(AssetBundleLoader loader)
        {
            this.loader = loader;

            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }

            // Created on each Init and re-attached to the popup only after each load completes.
            onChangeCallback = new EventDelegate(OnValueChangePopupList);
        }

        internal void Show()
        {
            GetRankingData();
        }

        /// <summary>
        /// day is 1-based; the default 0 omits the day parameter from the request.
        /// </summary>
        private void GetRankingData(int day = 0)
        {
            var service = new ProtocolService.DefaultService();
            service.url = "battleship/ranking/";
            if (0 < day)
            {
                service.requestObject.param.Add("day", day);
            }
            service.onRecieveResponse += (response) =>
            {
                // Handlers are removed while the items and value are set from the response, and
                // restored only after the load. This way, any change event raised in the meantime
                // cannot start another request.
                dayList.onChange.Clear();

                Dictionary<string, object> data = response.responseObject.param;
                object temp;
                if (data.TryGetValue("lastday", out temp))
                {
                    // Example: lastday 3 gives three items formatted for days 1, 2 and 3, and
                    // shownday 2 then selects items[1], the second one.
                    dayList.items = Enumerable.Range(1, int.Parse(temp.ToString()))
                        .Select((i) => Localization.Format("CMN_DAYS_FORMAT", i)).ToList();
                }
                if (data.TryGetValue("shownday", out temp))
                {
                    dayList.value = dayList.items[int.Parse(temp.ToString()) - 1];
                }
                // Cleared before refilling, so a new day's rankers replace the previous day's
                // instead of being appended.
                rankerData.Clear();
                if (data.TryGetValue("rankers", out temp))
                {
                    rankerData.AddRange((temp as object[])
                                        .Select((o) => new global::BattleShip.BattleShipRankingPrefab.Data(iconAsset, o as IDictionary<string, object>)));
                }

                if (data.TryGetValue("mid", out temp))
                {
                    iconData = new CharacterIconBase.Data(long.Parse(temp.ToString()));
                    if (data.TryGetValue("rarity", out temp))
                    {
                        iconData.rare = int.Parse(temp.ToString());
                    }
                    if (data.TryGetValue("awake", out temp))
                    {
                        iconData.awake = int.Parse(temp.ToString());
                    }
                    iconAsset.AddLoadMasterId(iconData.mid);
                }

                if (data.TryGetValue("rank", out temp))
                {
                    myOldRankLabel.text = temp.ToString();
                }
                if (data.TryGetValue("score", out temp))
                {
                    myOldScoreLabel.text = temp.ToString();
                }
                if (data.TryGetValue("unit", out temp))
                {
                    scoreUnitLabel.text = temp.ToString();
                }

                this.loader.onLoad.Add(new global::EventDelegate(() =>
                {
                    // The loader is shared with the top screen; clearing here makes this handler
                    // run for this load only.
                    this.loader.onLoad.Clear();
                    gameObject.SetActive(true);
                    this.icon.Init(iconData, this.iconAsset);
                    this.icon.enbableCollider = false;
                    Commons.ScrollViewUtility.SetScrollView(
                        scrollView,
                        prefab,
                        rankerData,
                        OnInitializeItem,
                        9);
                    dayList.onChange.Add(onChangeCallback);
                    SceneManager.instance.HideLoading();
                }));

                this.loader.Load();
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);

        }

        /// <summary>
        /// Called by the scroll view for an item; realIdx is the item's position in rankerData, and
        /// the row is initialised from that entry.
        /// </summary>
        void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            obj.GetComponent<BattleShipRankingPrefab>().Init(this.iconAsset, rankerData[realIdx],
                (uid) =>
                {
                    SceneManager.instance.AddScene(SceneId.CharacterProfile, uid);
                }
            );
        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnTapReturnButton()
        {
            Hide();
        }

        void OnValueChangePopupList()
        {
            // Maps the selected item back to a 1-based day: selecting the fourth item gives
            // IndexOf 3 and requests day 4.
            GetRankingData(this.dayList.items.IndexOf(this.dayList.value) + 1);
        }
    }
}
