/*
 * Lists the ranking types of one category and opens the subtype or detail popup for them. Show
 * sets the sprites and requests "ranking/category/top/" with the category id. OnReceiveProtocol
 * wraps the reply in CategoryData and queues top-ranker icons. OnLoadAsset builds one row per type
 * and shows the popup. When bootParam.type is non-zero, it then opens the matching type directly.
 * Child popups report back through OnPressClose.
 */
using System;
using SelectItemPageMenu;
using UnityEngine;
using System.Collections.Generic;

namespace Ranking
{
	public class CommonRankingTop : RankingPopup
	{
		[SerializeField] AssetBundleLoader loader;
		[SerializeField] UISprite titleSprite;
		[SerializeField] UISprite flagSprite;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] UIScrollBar slider;
		[SerializeField] GameObject itemPrefab;
		[SerializeField] CommonSubtype subtypePopup;
		[SerializeField] CommonRankingDetail detailPopup;
		
		private UIPopup.Callback callback;
		private CategoryData categoryData;
		private CharacterIconAsset iconAsset;
		private List<TypeListData> contents = new List<TypeListData>();
		private CommonRanking.Param bootParam;

		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
		{
			this.callback = callback;
			this.bootParam = param;

			var categoryID = param.category.convertToRankCategoryFrom();
			this.titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName(categoryID);
			this.titleSprite.MakePixelPerfect();
			this.flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName(categoryID);
			this.flagSprite.MakePixelPerfect();
			ProtocolService.DefaultService request = new ProtocolService.DefaultService();
			request.url = "ranking/category/top/";
			request.onRecieveResponse += this.OnReceiveProtocol;
			request.request.param.Add("category", ((int)categoryID).ToString());
			request.isLoading = false;
			ProtocolManager.Request(request);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			this.categoryData = new CategoryData(bootParam.category, service.responseObject.param);

			this.loader.Clear();
			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}
			foreach (var type in this.categoryData.type_list) {
				// Rankers with no favorite, or a mid of 0, queue no icon.
				if (type.top_ranker != null && type.top_ranker.favorite != null && type.top_ranker.favorite.mid != 0) {
					this.iconAsset.AddLoadMasterId(type.top_ranker.favorite.mid);
				}
			}
			EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			base.gameObject.SetActive(true);
			this.contents.Clear();
			foreach (var type in this.categoryData.type_list) {
				this.contents.Add(type);
			}

			var con = this.scrollView.GetComponent<UIScrollContent>();
			con.ResetAll();
			this.scrollView.restrictWithinPanel = true;
			con.onInitializeItem = this.OnInitializeItem;
			con.minIndex = 0;
			con.maxIndex = this.categoryData.type_list.Count-1;
			// Every type gets a row with no cap, and each row's tap is routed to OnPressItem.
			for (int i = 0; i < this.contents.Count; i++)
			{
				GameObject gameObject = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
				RankingSubCategoryPrefab rankingSubCategoryPrefab = gameObject.GetComponent<RankingSubCategoryPrefab>();
				rankingSubCategoryPrefab.onTap = this.OnPressItem;
				this.OnInitializeItem(gameObject, 0, i);
			}

			base.Show(this.callback);
			con.SortBasedOnScrollMovement();
			this.scrollView.ResetPosition();
			this.slider.value = 0f;


			// If bootParam names a type, the first matching type opens its subtype popup when it
			// has subtypes, or otherwise the detail popup with sub_type "0".
			if (bootParam != null && bootParam.type != 0) {

				foreach (var type in contents) {
					if (type.type == bootParam.type) {
						
						if ( type.sub_type_list.Count > 0) {
							subtypePopup.Show (this.categoryData.category, type, this.categoryData.term_list, this.OnPressClose);
						}else {
							detailPopup.Show (new CommonRanking.Param(this.categoryData.sceneParam, type.type, "0", this.categoryData.term_list), this.OnPressClose);
						}
						break;
					}
				}
			}
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// The ranking type is derived from the category on every call, and realIdx indexes
			// contents.
			var type = categoryData.category.ToRankingType();
			RankingSubCategoryPrefab rankingSubCategoryPrefab = obj.GetComponent<RankingSubCategoryPrefab>();
			rankingSubCategoryPrefab.Init(this.iconAsset, this.contents[realIdx], type, categoryData.category);
		}

		public void OnPressItem(RankingSubCategoryPrefab item)
		{
			// Types with subtypes open the subtype chooser. Others go straight to the detail popup
			// with sub_type "0" and the category's term list.
			if (item.data.sub_type_list.Count > 0) {
				this.subtypePopup.Show(this.categoryData.category, item.data, this.categoryData.term_list, this.OnPressClose);
			} else {
				this.detailPopup.Show (new CommonRanking.Param(this.categoryData.sceneParam, item.data.type, "0", this.categoryData.term_list), this.OnPressClose, false);
			}
		}

		public void OnPressClose(object obj)
		{
			// Only a "close" result closes this popup too. Any other result leaves the list open.
			if (obj != null && obj.ToString() == "close") {
				this.Close("close");
			}
		}
	}
}
