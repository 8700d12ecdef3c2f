/*
 * Shows a scrollable list of one ranking type's subtypes. Show stores the category, type data and
 * term list, queues character icons for the colosseum PRIEST type, and starts an asset load. When
 * that load finishes, OnLoadAsset runs: it fills the title, ribbon and subcategory label, copies
 * sub_type_list into contents, picks the row prefab from the category and type, and creates at
 * most 16 rows, which the scroll content rebinds through OnInitializeItem. Tapping a row opens the
 * detail popup. If that popup returns "close", this popup closes too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Commons;

namespace Ranking
{
    public class CommonSubtype : RankingPopup
    {

        /// <summary>
        /// Shared with the icon asset created in Show. It is cleared at the start of each Show,
        /// before new icons are queued.
        /// </summary>
        [SerializeField]
        AssetBundleLoader loader = null;
        [SerializeField]
        ImageLoader imageLoader = null;

        [SerializeField]
        UISprite titleSprite = null;
        [SerializeField]
        UISprite flagSprite = null;
        [SerializeField]
        UILabel subCategoryLabel = null;
        [SerializeField]
        GameObject subCategoryObject = null;
        [SerializeField]
        UIScrollView scrollView = null;
        [SerializeField]
        GameObject groupPrefab = null;
        [SerializeField]
        GameObject attrPrefab = null;
        [SerializeField]
        GameObject mikoPrefab = null;
        [SerializeField]
        GameObject eventPrefab = null;
        [SerializeField]
        UISlider slider = null;

        [SerializeField]
        CommonRankingDetail detailPopup = null;

        /// <summary>
        /// Kept from Show and passed to base.Show only after the assets have loaded.
        /// </summary>
        UIPopup.Callback callback;

        RANKCATEGORY category;

        TypeListData list_data;

        /// <summary>
        /// A copy of list_data.sub_type_list that rows read by real index. It must be filled before
        /// any row is initialised.
        /// </summary>
        List<SubTypeListData> contents = new List<SubTypeListData>();

        List<DayInfoData> term_list;

        /// <summary>
        /// Created on the first Show and reused on later calls. It is handed to every row, so all
        /// rows draw icons from the same loader.
        /// </summary>
        CharacterIconAsset iconAsset;

        /// <summary>
        /// Obsolete as an error, so any call to this overload fails to compile. Callers must use
        /// the overload that supplies the category and list data.
        /// </summary>
        [Obsolete("cannot use this function.", true)]
        public override void Show(UIPopup.Callback callback)
        {
        }

        public virtual void Show(RANKCATEGORY category, TypeListData data, List<DayInfoData> term_list, UIPopup.Callback callback)
        {
            this.callback = callback;
            this.category = category;
            this.list_data = data;
            this.term_list = term_list;

            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }
            // Clearing before queueing drops icons queued for an earlier list.
            loader.Clear();

            var rankType = category.ToRankingType();
            // Only the colosseum PRIEST type queues icons. Each sub_type is parsed as an int
            // master id, so a non-numeric sub_type throws, and an id of 0 is not queued.
            if (rankType == typeof(COLRANKTYPE))
            {
                COLRANKTYPE type = (COLRANKTYPE)list_data.type;
                switch (type)
                {
                    case COLRANKTYPE.PRIEST:

                        foreach (var elem in list_data.sub_type_list)
                        {
                            var mid = int.Parse(elem.sub_type);
                            if (mid != 0)
                            {
                                iconAsset.AddLoadMasterId(mid);
                            }
                        }
                        break;
                }
            }

            // EventDelegate.Set replaces any earlier onLoad handlers, so repeated Show calls do
            // not stack OnLoadAsset calls.
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load(true);
        }

        public void OnLoadAsset()
        {
            titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName(category);
            titleSprite.MakePixelPerfect();
            flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName(category);
            flagSprite.MakePixelPerfect();
            subCategoryLabel.text = RankingUtil.ToEnumString(category, list_data.type);
            subCategoryLabel.gradientBottom = RankingUtil.GetBottomColor(category);

            gameObject.SetActive(true);

            contents.Clear();
            foreach (var elem in list_data.sub_type_list)
            {
                contents.Add(elem);
            }

            var uiScrollContent = scrollView.GetComponent<UIScrollContent>();
            uiScrollContent.ResetAll();
            scrollView.restrictWithinPanel = true;
            uiScrollContent.onInitializeItem = OnInitializeItem;
            uiScrollContent.minIndex = 0;
            // For an empty list this is -1 and count below is 0, so no rows are created.
            uiScrollContent.maxIndex = contents.Count - 1;

            int size = 0;
            // No more than 16 rows are instantiated. With 40 subtypes, 16 rows are created and
            // bound to indices 0..15, and the scroll content reuses them for later indices through
            // OnInitializeItem.
            int count = Math.Min(contents.Count, 16);
            // groupPrefab is the default. The colosseum ATTR and PRIEST types and the guild EVENT
            // type use their own prefabs, and the guild EVENT type also hides the subcategory
            // object.
            GameObject obj = groupPrefab;
            bool isActiveSubCategoryObj = true;
            var rankType = category.ToRankingType();
            if (rankType == typeof(COLRANKTYPE))
            {
                switch ((COLRANKTYPE)list_data.type)
                {
                    case COLRANKTYPE.ATTR: obj = attrPrefab; break;
                    case COLRANKTYPE.PRIEST: obj = mikoPrefab; break;
                }
            }
            else if (rankType == typeof(GUILDRANKTYPE))
            {
                switch ((GUILDRANKTYPE)list_data.type)
                {
                    case GUILDRANKTYPE.EVENT:
                        isActiveSubCategoryObj = false;
                        obj = eventPrefab;
                        break;
                }
            }
            subCategoryObject.SetActive(isActiveSubCategoryObj);

            for (int i = 0; i < count; i++)
            {
                GameObject itemObj = NGUITools.AddChild(scrollView.gameObject, obj);
                // The first row's UIWidget height becomes the item spacing. If the first row has
                // no widget, a later row's height is tried. If none has one, size stays 0 and
                // itemSize is left unchanged.
                if (size == 0)
                {
                    var widget = itemObj.GetComponent<UIWidget>();
                    if (widget != null)
                    {
                        size = widget.height;
                    }
                }
                var item = itemObj.GetComponent<RankingSubtypeItem>();
                item.iconAsset = iconAsset;
                item.imageLoader = imageLoader;
                item.onTap = OnPressItem;
                // Rows start bound to indices 0..count-1.
                OnInitializeItem(itemObj, 0, i);
            }

            if (size != 0)
            {
                uiScrollContent.itemSize = size;
            }

            uiScrollContent.SortBasedOnScrollMovement();
            scrollView.ResetPosition();
            slider.value = 0f;

            // base.Show runs only after the list, scroll position and slider have been reset.
            base.Show(callback);
        }

        /// <summary>
        /// wrapIdx is not used. realIdx indexes contents directly, so it must lie in 0..Count-1.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<RankingSubtypeItem>();
            item.data = contents[realIdx];
        }

        /// <summary>
        /// Passes AddSceneParam.COLOSSEUM_MANIAC together with this list's type, the tapped row's
        /// sub_type and the stored term list. The popup's result goes to OnPressClose.
        /// </summary>
        public void OnPressItem(RankingSubtypeItem item)
        {
            detailPopup.Show(
                                new CommonRanking.Param(AddSceneParam.COLOSSEUM_MANIAC, list_data.type, item.data.sub_type, term_list),     //param
                                OnPressClose,                                                                                           //cb
                                false
                            );
        }

        /// <summary>
        /// Only a result whose ToString is "close" closes this popup, and it passes the same result
        /// on. A null or any other result leaves the popup open.
        /// </summary>
        public void OnPressClose(object obj)
        {
            if (obj != null && obj.ToString() == "close")
            {
                Close("close");
            }
        }
    }
}
