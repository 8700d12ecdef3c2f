/*
 * Shows the ranking detail popup for one category and type. Show picks one of four views by
 * category, selects the starting term toggle and sets the title and ribbon sprites, then Reload
 * builds a "ranking/category/detail/" request from bootParam and termInfo. OnReceiveProtocol
 * parses the reply into detailData, builds the pager from the first reply only, and queues icon
 * and banner assets. When loading ends, OnLoadAsset fills the player's own row, fills the scroll
 * list, re-syncs the toggles and shows the popup if it was hidden. OnValueChange re-runs Reload,
 * so activeToggle, currentView and rookie_week must be set before each request.
 */
using System;
using SelectItemPageMenu;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Ranking
{
	public class CommonRankingDetail : RankingPopup
	{
		/// <summary>
		/// One layout variant. Its toggles are named with integer strings, which OnValueChange,
		/// UpdateTermInfo and OnLoadAsset read with int.Parse.
		/// </summary>
		[Serializable]
		class View
		{
			public GameObject root;
			public UILabel typeLabel;
			public UITexture banner;
			public UIScrollView scrollView;
			public List<UIToggle> toggles = new List<UIToggle>();
		}
		/// <summary>
		/// Fills the player's own row. Every widget is optional and is skipped when unassigned, and
		/// a null data leaves the row unchanged.
		/// </summary>
		[Serializable]
		class UserData {
			[SerializeField] GameObject panel;
			[SerializeField] CharacterIconBase icon;
			[SerializeField] Commons.UserTitlePrefab titlePrefab;
			[SerializeField] UILabel nameLabel;
			[SerializeField] UILabel pointLabel;
			[SerializeField] UILabel rankLabel;
			[SerializeField] UILabel guildLabel;

			public void Init(CharacterIconAsset iconAsset, RankingUserData data) {
				if (data == null) {
					return;
				}

				if (icon != null) {
					icon.Init(data.favorite, iconAsset);
					icon.userID = data.uid.ToString();
					icon.profile = CharacterIconBase.PROFILE.TAP;
				}

				if (titlePrefab != null) {
					titlePrefab.Init(data.title1, data.title2);
				}

				if (nameLabel != null) {
					nameLabel.text = data.uname;
				}

				if (pointLabel != null) {
					pointLabel.text = data.score;
				}

				if (rankLabel != null) {
					// A rank of 0 means not aggregated. For example, rank 12 shows "12" followed
					// by the localized unit text.
					rankLabel.text = data.rank != 0 ? data.rank + Localization.Get("CMN_RANK_UNIT") : Localization.Get("RKG_NO_AGGREGATE");
				}

				if (guildLabel != null) {
					// An empty or null guild name shows the same not-aggregated text as a zero
					// rank.
					guildLabel.text = string.IsNullOrEmpty(data.gname) ? Localization.Get("RKG_NO_AGGREGATE") : data.gname;
				}
			}

			public void SetActive(bool active) {
				if (panel != null) {
					panel.SetActive(active);
				}
			}
		}

		[SerializeField] AssetBundleLoader loader;
		[SerializeField] ImageLoader imageLoader;
		[SerializeField] UISprite titleSprite;
		[SerializeField] UISprite flagSprite;
		[SerializeField] View colosseumView;
		[SerializeField] View rookieView;
		[SerializeField] View rookieHistoryView;
		[SerializeField] View maniacView;
		[SerializeField] UserData userData;
		[SerializeField] GameObject userPrefab;
		[SerializeField] GameObject historyPanel;

		private UIPopup.Callback callback;
		private CharacterIconAsset iconAsset;
		private TermInfoData termInfo = new TermInfoData(TERMTYPE.TOTAL, 0, 0, 0);
		private CategoryDetailData detailData;
		/// <summary>
		/// Term index read from the selected toggle's name: 0 month, 1 week, 2 day, 3 total, 4
		/// month of currentDay.
		/// </summary>
		private int activeToggle;
		/// <summary>
		/// Zero-based week read from the selected rookie-history toggle. Reload sends it plus one
		/// as "weekday".
		/// </summary>
		private int rookie_week;
		private View currentView;
		private CommonRanking.Param bootParam;
		/// <summary>
		/// Set after the first reply, so the pager is built once per instance from that reply's
		/// term_list.
		/// </summary>
		private bool isInitedPager;

		/// <summary>
		/// The toggle fires on both check and uncheck. Only a newly checked toggle with a different
		/// index reloads. The name must parse as an int, or int.Parse throws.
		/// </summary>
		public void OnValueChange(UIToggle toggle)
		{
			if (toggle.value)
			{
				var selectedToggle = int.Parse(toggle.name);
				if (this.activeToggle != selectedToggle) {
					this.activeToggle = selectedToggle;
					this.Reload();
				}
			}
		}

		/// <summary>
		/// Marked obsolete as an error, so any call to the base overload fails to compile and
		/// callers must pass a CommonRanking.Param.
		/// </summary>
		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback, bool isGuild = false )
		{
			this.colosseumView.root.SetActive(false);
			this.rookieView.root.SetActive(false);
			this.rookieHistoryView.root.SetActive(false);
			this.maniacView.root.SetActive(false);

			this.callback = callback;
			this.bootParam = param;

			// Categories other than monthly, weekly and daily start on toggle 0.
			activeToggle = 0;
			switch( bootParam.category ) {
			case AddSceneParam.COLOSSEUM_MONTHLY:
				activeToggle = 0;
				break;
			case AddSceneParam.COLOSSEUM_WEEKLY:
				activeToggle = 1;
				break;
			case AddSceneParam.COLOSSEUM_DAILY:
				activeToggle = 2;
				break;
			}

			// Unlisted categories fall through to the colosseum view. The rookie views hide the
			// player's own row.
			switch(bootParam.category)
			{
			case AddSceneParam.COLOSSEUM_REALTIME:
			case AddSceneParam.COLOSSEUM_MONTHLY:
			case AddSceneParam.COLOSSEUM_WEEKLY:
			case AddSceneParam.COLOSSEUM_DAILY:
			default:
				this.currentView = colosseumView;
				userData.SetActive(true);
				break;
			case AddSceneParam.COLOSSEUM_MANIAC:
				this.currentView = maniacView;
				userData.SetActive(true);
				break;
			case AddSceneParam.ROOKIE_REALTIME:
				this.currentView = rookieView;
				userData.SetActive(false);
				break;
			case AddSceneParam.ROOKIE_HISTORY:
				this.currentView = rookieHistoryView;
				userData.SetActive(false);
				break;
			}
			this.currentView.root.SetActive(true);


			// Here the toggle is picked by list position, while UpdateTermInfo and OnLoadAsset
			// match it by name. The count check keeps the index inside the list.
			if( this.currentView.toggles != null && this.currentView.toggles.Count > this.activeToggle )
			{
				this.currentView.toggles[this.activeToggle].value = true;
			}

			this.titleSprite.spriteName = "ranking_text_" + RankingUtil.GetTitleName(bootParam.category.convertToRankCategoryFrom());
			this.titleSprite.MakePixelPerfect();
			this.flagSprite.spriteName = "ranking_title_ribbon_" + RankingUtil.GetFlagName(bootParam.category.convertToRankCategoryFrom());
			this.flagSprite.MakePixelPerfect();

			// Sends the first request. Later requests come from OnValueChange.
			this.Reload();
		}

		/// <summary>
		/// For rookie realtime, requests the total term. For rookie history, requests the total
		/// term and reads the week from the checked toggle's name. For all other categories, finds
		/// the toggle whose name equals activeToggle and maps it to a term. If no toggle matches,
		/// termInfo keeps its previous values.
		/// </summary>
		private void UpdateTermInfo()
		{
			if( bootParam.category == AddSceneParam.ROOKIE_REALTIME ) {
				SetTermInfo( TERMTYPE.TOTAL, null );
			} else if( bootParam.category == AddSceneParam.ROOKIE_HISTORY ) {
				SetTermInfo( TERMTYPE.TOTAL, null );
				var toggle = this.currentView.toggles.FirstOrDefault(s=>s.value);
				this.rookie_week = 0;
				// On a failed parse TryParse leaves rookie_week at 0. The return only ends the
				// method early.
				if( toggle != null && int.TryParse( toggle.name, out rookie_week ) ) {
					return;
				}
			} else {

				foreach (var toggle in this.currentView.toggles)
				{
					if (this.activeToggle == int.Parse(toggle.name))
					{
						switch (this.activeToggle)
						{
						case 0:
							SetTermInfo( TERMTYPE.MONTH, null );
							break;
						case 1:
							SetTermInfo( TERMTYPE.WEEKLY, null );
							break;
						case 2:
							SetTermInfo( TERMTYPE.TODAY, null );
							break;
						case 3:
							SetTermInfo( TERMTYPE.TOTAL, null );
							break;
						case 4:
							// Only index 4 passes a day, so only it sends a non-zero year and
							// month.
							SetTermInfo( TERMTYPE.MONTH, this.currentDay );
							break;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// A null info resets year and month to 0.
		/// </summary>
		private void SetTermInfo(TERMTYPE type, DayInfoData info) {
			termInfo.term = type;

			if (info != null) {
				termInfo.year = info.year;
				termInfo.month = info.month;
			} else {
				termInfo.year = 0;
				termInfo.month = 0;
			}
		}

		/// <summary>
		/// The "term" field carries termInfo.term only when bootParam.type is 13. Any other type
		/// sends MONTH. An unparsable sub_type is sent as 0, and "day" is always "1".
		/// </summary>
		override protected void Reload()
		{
			this.UpdateTermInfo();
			ProtocolService.DefaultService request = new ProtocolService.DefaultService();

			var sub_type = 0;
			int.TryParse( bootParam.sub_type, out sub_type );

			request.url = "ranking/category/detail/";
			request.onRecieveResponse += this.OnReceiveProtocol;
			request.request.param.Add("category", ((int)bootParam.category.convertToRankCategoryFrom()).ToString());
			request.request.param.Add("type", bootParam.type.ToString());
			request.request.param.Add("sub_type", sub_type.ToString());
			request.request.param.Add("term", ((int)(bootParam.type == 13 ? termInfo.term : TERMTYPE.MONTH)).ToString());
			request.request.param.Add("year", termInfo.year.ToString());
			request.request.param.Add("month", termInfo.month.ToString());
			request.request.param.Add("day", "1");

			// "weekday" is sent only for rookie categories. History sends rookie_week + 1, so a
			// toggle named "2" sends 3. Realtime sends 0.
			if (bootParam.category == AddSceneParam.ROOKIE_HISTORY) {
				request.request.param.Add("weekday", (rookie_week+1).ToString());
			} else if (bootParam.category == AddSceneParam.ROOKIE_REALTIME) {
				request.request.param.Add("weekday", 0.ToString());
			}
				
			request.isLoading = false;
			ProtocolManager.Request(request);

			// The connect indicator stays up until OnLoadAsset hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			this.detailData = new CategoryDetailData(service.responseObject.param);

			if (!this.isInitedPager) {
				InitPager(this.detailData.term_list);
				this.isInitedPager = true;
			}

			// The loader is cleared before queuing again. iconAsset is created once and keeps that
			// same loader.
			this.loader.Clear();
			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}
			if (this.detailData.my_data.favorite != null) {
				this.iconAsset.AddLoadMasterId(this.detailData.my_data.favorite.mid);
			}
			// A banner URL goes to imageLoader. Rookie realtime without a URL queues the bundled
			// banner, which OnLoadAsset assigns. Otherwise the banner is hidden.
			if (this.currentView.banner != null) {
				var is_rookie = bootParam.category == AddSceneParam.ROOKIE_REALTIME;
				if (!string.IsNullOrEmpty(this.detailData.banner.url)) {
					this.imageLoader.LoadTexture(this.currentView.banner, this.detailData.banner.url, true);
				} else if( is_rookie ) {
					this.loader.Add("common/notice/rookie_ranking_banner");
				}
				this.currentView.banner.gameObject.SetActive(!string.IsNullOrEmpty(this.detailData.banner.url) || is_rookie);
			}

			foreach (var user in this.detailData.user_list) {
				this.iconAsset.AddLoadMasterId(user.favorite.mid);
			}

			// EventDelegate.Set replaces any earlier handlers, so repeated reloads trigger
			// OnLoadAsset once each instead of stacking.
			EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			// activeSelf is captured before the forced activation, so base.Show runs only on the
			// first display and not after each reload.
			bool activeSelf = base.gameObject.activeSelf;
			base.gameObject.SetActive(true);
			// The history panel appears only for colosseum categories with toggle 4 selected.
			this.historyPanel.SetActive( bootParam.category.convertToRankCategoryFrom() == RANKCATEGORY.COLOSSEUM && this.activeToggle == 4 );
			var is_rookie = bootParam.category == AddSceneParam.ROOKIE_REALTIME;

			if (this.currentView != null) {
				if (this.currentView.typeLabel != null) {
					if (is_rookie) {
						// An empty rookieTerm leaves the label's previous text in place.
						if (!string.IsNullOrEmpty(this.detailData.rookieTerm)) {
							this.currentView.typeLabel.text = this.detailData.rookieTerm;
						}
					} else {
						this.currentView.typeLabel.text = string.Format("{0}{1}", this.detailData.sub_name, RankingUtil.ToEnumString(this.detailData.category, this.detailData.type));
					}
				}
				if (this.currentView.banner != null && is_rookie) {
					this.currentView.banner.mainTexture = this.loader.LoadObject("common/notice/rookie_ranking_banner", "rookie_ranking_banner.png") as Texture2D;
					this.currentView.banner.MakePixelPerfect();
				}

				this.userData.Init(this.iconAsset, this.detailData.my_data);

				// maxIndex is Count - 1, which is -1 for an empty list. At most 6 rows are
				// created, and UIScrollContent reuses them through OnInitializeItem. For example,
				// 50 users gives 6 children for indices 0 to 5 and a maxIndex of 49.
				var con = this.currentView.scrollView.GetComponent<UIScrollContent>();
				con.ResetAll();
				this.currentView.scrollView.restrictWithinPanel = true;
				con.onInitializeItem = this.OnInitializeItem;
				con.minIndex = 0;
				con.maxIndex = this.detailData.user_list.Count-1;
				var num = Math.Min(this.detailData.user_list.Count, 6);
				for (int i = 0; i < num; i++)
				{
					GameObject gameObject = NGUITools.AddChild(this.currentView.scrollView.gameObject, this.userPrefab);
					this.OnInitializeItem(gameObject, 0, i);
				}

				con.SortBasedOnScrollMovement();
				this.currentView.scrollView.ResetPosition();
				UpdatePager();
			}

			// Re-checks the toggle whose name equals activeToggle. If none matches, the first
			// toggle is checked.
			var is_active = false;
			foreach (var toggle in this.currentView.toggles)
			{
				if (int.Parse(toggle.name) == activeToggle)
				{
					toggle.value = true;
					is_active = true;
					break;
				}
			}

			if (!is_active && this.currentView.toggles.Count > 0)
			{
				this.currentView.toggles[0].value = true;
			}


			if (!activeSelf) {
				base.Show(this.callback);
			}
		}

		/// <summary>
		/// realIdx indexes user_list directly, and wrapIdx is not read.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			RankingRankerUserPrefab rankingRankerUserPrefab = obj.GetComponent<RankingRankerUserPrefab>();
			rankingRankerUserPrefab.asset = this.iconAsset;
			rankingRankerUserPrefab.data = this.detailData.user_list[realIdx];
		}

		public void OnClickRookieBanner()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.ROOKIE_RANKING, null, false));
		}
	}
}
