/*
 * Lists event banners under two tabs, with tab 0 cached in p_categoryData and tab 1 in
 * g_categoryData. Show picks the tab from the boot param. Reload then either reuses that tab's
 * cached data or requests ranking/category/top for it. ExecuteLoad queues each banner by URL or by
 * bundle. After the bundle loader and then the image loader finish, the list is built. Tapping a
 * row, or the first response for the active tab when the boot param names a matching event, opens
 * EventRankingDetail; closing it calls Show again with the same boot param.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;

namespace Ranking
{
    public class EventRankingTop : MonoBehaviour
    {
        [SerializeField]
        AssetBundleLoader loader = null;
        [SerializeField]
        ImageLoader imageloader = null;

        //event
        [SerializeField]
        UIScrollView scrollView = null;
        [SerializeField]
        GameObject itemPrefab = null;

        [SerializeField]
        EventRankingDetail detailPopup = null;

        CategoryData p_categoryData;
        CategoryData g_categoryData;

        /// <summary>
        /// Data for the active tab. It is null until a request for that tab has returned.
        /// </summary>
        CategoryData execData
        {
            get
            {
                return activeToggle == 0 ? p_categoryData : g_categoryData;
            }
        }

        [SerializeField]
        List<UIToggle> toggles = new List<UIToggle>();

        CommonRanking.Param bootParam;
        int activeToggle = 0;
        /// <summary>
        /// The toggle's GameObject name must parse as the tab index. Deselect events and
        /// reselecting the current tab do nothing.
        /// </summary>
        public void OnValueChange(UIToggle toggle)
        {
            if (toggle.value)
            {
                int active = int.Parse(toggle.name);
                if (activeToggle != active)
                {
                    activeToggle = active;
                    Reload();
                }
            }
        }

        public void Show(CommonRanking.Param param)
        {
            MonoSingleton<SceneManager>.instance.ShowLoading();
            this.bootParam = param;
            // Any category other than EVENT_PERSONAL selects tab 1.
            activeToggle = (param.category == AddSceneParam.EVENT_PERSONAL) ? 0 : 1;
            // activeToggle is set first, so if this fires OnValueChange the index already matches
            // and no second Reload starts.
            toggles[activeToggle].value = true;
            Reload();
        }

        void Reload()
        {
            // Once a tab's data has arrived, it is reused without a new request.
            if (execData != null)
            {
                ExecuteLoad();
                return;
            }

            var req = new ProtocolService.DefaultService();
            req.url = "ranking/category/top/";
            int requestedToggle = activeToggle;
            // Tab 0 sends category 6 and tab 1 sends 4. The response is stored as EVENT_PERSONAL
            // or EVENT_GUILD data to match.
            req.request.param.Add("category", (requestedToggle == 0 ? 6 : 4).ToString());
            req.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
            {
                // The tab is captured when the request is sent, so switching tabs mid-request
                // stores the data under the tab it was fetched for.
                if (requestedToggle == 0)
                {
                    p_categoryData = new CategoryData(AddSceneParam.EVENT_PERSONAL, response.responseObject.param);
                }
                else
                {
                    g_categoryData = new CategoryData(AddSceneParam.EVENT_GUILD, response.responseObject.param);
                }

                // The tab changed while waiting; the newer tab's own reload builds the view.
                if (requestedToggle != activeToggle)
                {
                    return;
                }

                // On the first fitting response, a boot param that names a listed event opens the
                // detail directly, and the list is not built.
                if (DirectShowDetail())
                {
                    return;
                }

                ExecuteLoad();
            };
            req.isLoading = false;
            ProtocolManager.Request(req);
        }

        /// <summary>
        /// URL banners go to imageloader. The others go to the bundle loader by sub_type, which
        /// must parse as an int. Image loading starts only after the bundles finish, in
        /// OnLoadAsset.
        /// </summary>
        private void ExecuteLoad()
        {
            foreach (var elem in execData.event_list)
            {
                if (!string.IsNullOrEmpty(elem.banner.url))
                {
                    imageloader.Add(elem.banner.url);
                }
                else
                {
                    loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(int.Parse(elem.sub_type), 0));
                }
            }
            loader.onLoad.Add(new EventDelegate(OnLoadAsset));
            loader.Load(true);
        }

        /// <summary>
        /// Both onLoad lists are cleared before the new handler is added, so repeated loads do not
        /// stack handlers. The list is built with at most 8 rows once the images have loaded.
        /// </summary>
        void OnLoadAsset()
        {
            loader.onLoad.Clear();
            imageloader.onLoad.Clear();
            imageloader.onLoad.Add(new EventDelegate(() =>
            {
                MonoSingleton<SceneManager>.instance.HideLoading();
                gameObject.SetActive(true);
                Commons.ScrollViewUtility.SetScrollView<EventTypeListData>(scrollView, itemPrefab, execData.event_list, OnInitializeItem, 8);
                MonoSingleton<SceneManager>.instance.HideLoading();
            }));
            imageloader.Load();
        }

        /// <summary>
        /// The loaders are set before data, because EventRankItem's data setter loads the banner
        /// with them. The tap handler reads execData when the tap happens, so it uses whichever tab
        /// is active then.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<EventRankItem>();
            item.loader = loader;
            item.imageLoader = this.imageloader;
            item.data = execData.event_list[realIdx];
            item.onTap = (EventRankItem listItem) =>
            {
                detailPopup.Show(
                                    imageloader,
                                    execData.sceneParam,
                                    listItem.data.type,
                                    listItem.data.sub_type,
                                    listItem.data.banner.url,
                                    OnReturnDetailPopup
                                );
            };
        }

        /// <summary>
        /// With cached data, Show goes straight to ExecuteLoad, so the detail does not reopen.
        /// </summary>
        void OnReturnDetailPopup()
        {
            Show(bootParam);
        }

        /// <summary>
        /// Set on the first call, so a boot param can open its detail at most once.
        /// </summary>
        private bool isExecutedDirectShowDetail = false;
        private bool DirectShowDetail()
        {
            if (isExecutedDirectShowDetail)
            {
                return false;
            }
            isExecutedDirectShowDetail = true;
            // Requires a nonzero type and a non-empty sub_type. The list comes from the boot
            // param's category, which is the active tab after Show.
            if ((bootParam != null) && (bootParam.type != 0) && !string.IsNullOrEmpty(bootParam.sub_type))
            {
                List<EventTypeListData> list = null;
                if (bootParam.category == AddSceneParam.EVENT_PERSONAL)
                {
                    list = p_categoryData.event_list;
                }
                else
                {
                    list = g_categoryData.event_list;
                }
                foreach (var item in list)
                {
                    if (item.type == bootParam.type && item.sub_type == bootParam.sub_type)
                    {
                        detailPopup.Show(
                                        imageloader,
                                        execData.sceneParam,
                                        item.type,
                                        item.sub_type,
                                        item.banner.url,
                                        OnReturnDetailPopup
                                     );
                        return true;
                    }
                }
            }
            return false;
        }

        public void OnClickCancel()
        {
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.RankingCommon);
        }
    }
}
