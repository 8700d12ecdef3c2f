/*
 * Shows one event's ranking detail. Show stores the scene param, type and subtype, and Reload
 * requests ranking/category/detail with them while the loading screen is up. From the response,
 * OnReceiveProtocol queues the player's own icon, each listed user's icon and, when there is no
 * banner URL, the banner bundle. Once loading ends, OnLoadAsset draws the banner, fills the
 * personal or guild footer with the player's entry, and builds a recycled list of at most 6 rows.
 * Return hides the popup and runs the stored callback; reward opens the event announcement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Commons;

namespace Ranking
{
    public class EventRankingDetail : MonoBehaviour
    {
        [SerializeField]
        AssetBundleLoader loader = null;

        [SerializeField]
        RankerData userData;
        [SerializeField]
        RankerData guildData;

        [SerializeField]
        UIScrollView scrollView = null;
        [SerializeField]
        GameObject userPrefab = null;
        [SerializeField]
        GameObject guildPrefab = null;
        [SerializeField]
        EventRankItem rankItem = null;

        [HideInInspector]
        ImageLoader imageLoader;

        /// <summary>
        /// Reading this also switches which footer is visible. EVENT_PERSONAL shows the user
        /// footer, and every other scene param shows the guild footer. The visible footer is the
        /// one returned.
        /// </summary>
        RankerData footerData
        {
            get
            {
                userData.SetActive(sceneParam == AddSceneParam.EVENT_PERSONAL);
                guildData.SetActive(sceneParam != AddSceneParam.EVENT_PERSONAL);
                return (sceneParam == AddSceneParam.EVENT_PERSONAL) ? userData : guildData;
            }
        }
        /// <summary>
        /// Uses the same rule as footerData: the user row for EVENT_PERSONAL, the guild row
        /// otherwise.
        /// </summary>
        GameObject useblePrefab
        {
            get
            {
                return (sceneParam == AddSceneParam.EVENT_PERSONAL) ? userPrefab : guildPrefab;
            }
        }

        Action callback;
        AddSceneParam sceneParam;
        int type;
        string subtype;

        List<RankingUserData> contents = new List<RankingUserData>();

        CharacterIconAsset iconAsset;
        CategoryDetailData detailData;
        /// <summary>
        /// The banner drawn later comes from the detail response, not from bannerUrl.
        /// </summary>
        public void Show(ImageLoader imageLoader, AddSceneParam sceneParam, int type, string subtype, string bannerUrl, Action callback)
        {
            this.imageLoader = imageLoader;
            this.callback = callback;
            this.sceneParam = sceneParam;
            this.type = type;
            this.subtype = subtype;

            Reload();
        }

        void Reload()
        {
            // isLoading is false and ShowLoading is called here instead. OnLoadAsset hides the
            // loading screen.
            var req = new ProtocolService.DefaultService();
            req.url = "ranking/category/detail/";
            req.onRecieveResponse += OnReceiveProtocol;
            // The scene param is mapped to its ranking category, which is sent as an integer.
            req.request.param.Add("category", ((int)RankingExtention.convertToRankCategoryFrom(sceneParam)).ToString());
            req.request.param.Add("type", type.ToString());
            req.request.param.Add("sub_type", subtype);
            req.isLoading = false;
            ProtocolManager.Request(req);

            MonoSingleton<SceneManager>.instance.ShowLoading();
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            detailData = new CategoryDetailData(service.responseObject.param);

            // Clearing first drops assets queued by an earlier reload. iconAsset is built on the
            // first response and reused after that.
            loader.Clear();
            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }
            iconAsset.AddLoadMasterId(detailData.my_data.favorite.mid);
            foreach (var elem in detailData.user_list)
            {
                iconAsset.AddLoadMasterId(elem.favorite.mid);
            }
            // The bundle is queued only when there is no banner URL. OnLoadAsset checks the same
            // condition to choose where the banner comes from.
            if (string.IsNullOrEmpty(detailData.banner.url))
            {
                loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(detailData.sub_type, 0));
            }
            // onLoad.Add appends rather than replaces. OnLoadAsset clears onLoad first, so each
            // reload triggers it only once.
            loader.onLoad.Add(new EventDelegate(OnLoadAsset));
            loader.Load(true);
        }

        public void OnLoadAsset()
        {
            loader.onLoad.Clear();
            MonoSingleton<SceneManager>.instance.HideLoading();
            bool active = gameObject.activeSelf;
            gameObject.SetActive(true);

            if (string.IsNullOrEmpty(detailData.banner.url))
            {
                var tex = rankItem.texture;
                string bundleName = Commons.AssetBundleNameUtility.GetEventLargeBanner(detailData.sub_type, 0);
                tex.mainTexture = loader.LoadObject(bundleName, detailData.sub_type.ToString()) as Texture2D;
                tex.MakePixelPerfect();
            }
            else
            {
                imageLoader.LoadTexture(rankItem.texture, detailData.banner.url);
            }

            // Reading footerData also shows the matching footer and hides the other.
            footerData.Init(iconAsset, detailData.my_data);

            contents.Clear();
            foreach (var elem in detailData.user_list)
            {
                contents.Add(elem);
            }

            var uiScrollContent = scrollView.GetComponent<UIScrollContent>();
            uiScrollContent.ResetAll();

            scrollView.restrictWithinPanel = true;
            uiScrollContent.onInitializeItem = OnInitializeItem;
            uiScrollContent.minIndex = 0;
            // An empty user list gives -1 here, and count below is 0, so no rows are built.
            uiScrollContent.maxIndex = detailData.user_list.Count - 1;

            // Up to 6 rows are created, and the scroll content rebinds them to later indices
            // through OnInitializeItem.
            int count = Math.Min(contents.Count, 6);

            for (int i = 0; i < count; i++)
            {
                GameObject itemObj = NGUITools.AddChild(scrollView.gameObject, useblePrefab);
                OnInitializeItem(itemObj, 0, i);
            }
            uiScrollContent.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
        }
        /// <summary>
        /// iconAsset is set again on every bind, because the same row objects are reused for other
        /// indices.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<RankingRankerUserPrefab>();
            item.asset = iconAsset;
            item.data = contents[realIdx];
        }

        /// <summary>
        /// Requests the announcement for this event's sub_type. When the response holds a url, the
        /// announce web view scene opens with it. The loading screen is hidden whenever a response
        /// arrives.
        /// </summary>
        public void OnPressReward()
        {
            //アナウンス取得 
            var req = new ProtocolService.DefaultService();
            req.url = "ranking/event/announce/";
            req.request.param.Add("evid", detailData.sub_type);
            req.onRecieveResponse += (response) =>
            {
                var response_param = response.responseObject.param;
                object url;
                if (response_param.TryGetValue("url", out url))
                {
                    AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
                    param.url = url.ToString();
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
                }
                MonoSingleton<SceneManager>.instance.HideLoading();
            };
            req.isLoading = false;
            ProtocolManager.Request(req);

            MonoSingleton<SceneManager>.instance.ShowLoading();
        }

        /// <summary>
        /// Hides this popup before running the callback. EventRankingTop passes a callback that
        /// shows its list again.
        /// </summary>
        public void OnClickReturn()
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Removes the whole ranking scene rather than going back to the list.
        /// </summary>
        public void OnClickCancel()
        {
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.RankingCommon);
        }

        /// <summary>
        /// Footer widgets for one entry. The title and every label are optional, but root and icon
        /// are always used.
        /// </summary>
        [Serializable]
        private class RankerData
        {
            [SerializeField]
            GameObject root = null;
            [SerializeField]
            CharacterIconBase icon = null;
            [SerializeField]
            Commons.UserTitlePrefab titlePrefab = null;
            [SerializeField]
            UILabel nameLabel = null;
            [SerializeField]
            UILabel pointLabel = null;
            [SerializeField]
            UILabel rankLabel = null;
            [SerializeField]
            UILabel guildLabel = null;

            public void SetActive(bool value)
            {
                root.SetActive(value);
            }

            /// <summary>
            /// Tapping the icon opens the profile of data.uid.
            /// </summary>
            public void Init(CharacterIconAsset iconAsset, RankingUserData data)
            {
                icon.Init(data.favorite, iconAsset);
                icon.userID = data.uid.ToString();
                icon.profile = CharacterIconBase.PROFILE.TAP;
                if (titlePrefab != null)
                {
                    titlePrefab.Init(data.title1, data.title2);
                }
                if (nameLabel != null)
                {
                    nameLabel.text = data.uname;
                }
                if (pointLabel != null)
                {
                    pointLabel.text = data.score;
                }
                if (rankLabel != null)
                {
                    // A rank of 0 shows the not-aggregated text. Rank 12 shows "12" followed by
                    // the localized rank unit.
                    rankLabel.text = ((data.rank != 0) ? (data.rank.ToString() + Localization.Get("CMN_RANK_UNIT")) : Localization.Get("RKG_NO_AGGREGATE"));
                }
                if (guildLabel != null)
                {
                    // An empty guild name falls back to the same not-aggregated text.
                    guildLabel.text = (string.IsNullOrEmpty(data.gname)) ? Localization.Get("RKG_NO_AGGREGATE") : data.gname;
                }
            }
        }
    }
}
