/*
 * Shows the ranking inside a guild for one event. Show stores the event id, builds the pager from
 * the given term_list and sets the toggle sprites, then Reload posts "ranking/guild/inside/" with
 * only "evid". OnReceiveProtocol either shows the error popup on a non-zero status or queues icons
 * and a fallback event banner. OnLoadAsset then hides the toggle table and type label, fills the
 * banner and own row, copies user_list into contents and fills the scroll list. Closing the error
 * popup passes this popup to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelectItemPageMenu;
using UnityEngine;
using Commons;

namespace Ranking
{
	public class CommonRankingGuildInside : RankingPopup
	{
		/// <summary>
		/// Same own-row filler as the detail popup but without a guild label. A rank of 0 shows the
		/// not-aggregated text.
		/// </summary>
		[Serializable]
		class UserData {
			[SerializeField] GameObject panel;
			[SerializeField] CharacterIconBase icon;
			[SerializeField] Commons.UserTitlePrefab titlePrefab;
			[SerializeField] UILabel nameLabel;
			[SerializeField] UILabel pointLabel;
			[SerializeField] UILabel rankLabel;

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
					rankLabel.text = data.rank != 0 ? data.rank + Localization.Get("CMN_RANK_UNIT") : Localization.Get("RKG_NO_AGGREGATE");
				}
				
			}

			public void SetActive(bool active) {
				if (panel != null) {
					panel.SetActive(active);
				}
			}
		}

		[Serializable]
		class ToggleInfo {
			public UIToggle toggle;
			public UISprite back;
			public UISprite check;
		}

		[SerializeField] AssetBundleLoader loader;
		[SerializeField] ImageLoader imageLoader;
		[SerializeField] UISprite titleSprite;
		[SerializeField] UISprite flagSprite;
		[SerializeField] List<ToggleInfo> toggles = new List<ToggleInfo>();
		[SerializeField] UILabel typeLabel;
		[SerializeField] GameObject typeLabelContainer;
		[SerializeField] UITexture bannerTexture;
		[SerializeField] UserData userData;  //このデータだけは条件によらずサーバーに依存して載せるかどうかが変化する
		[SerializeField] GameObject myRankPanel;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] UIScrollBar slider;
		[SerializeField] GameObject userPrefab;
		[SerializeField] UITable toggleTable;
		[SerializeField] GameObject rewardPanel;
		[SerializeField] HelpButton rewardBtn;
		[SerializeField] GameObject historyPanel;
		[SerializeField] GameObject errorPop;
		[SerializeField] UILabel errorPopMsg;

		private UIPopup.Callback callback;
		private CharacterIconAsset iconAsset;
		private TermInfoData termInfo = new TermInfoData(TERMTYPE.TOTAL, 0, 0, 0);
		private GuildInsideData detailData;
		private int activeToggle;
		/// <summary>
		/// Copy of user_list that OnInitializeItem reads by realIdx.
		/// </summary>
		private List<RankingUserData> contents = new List<RankingUserData>();
		private string eventId;

		/// <summary>
		/// Reloads only when a newly checked toggle's integer name differs from activeToggle.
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

		[Obsolete("cannot use this function.", true)]
		public override void Show(UIPopup.Callback callback)
		{
		}

		public virtual void Show(string evId, List<DayInfoData> term_list, UIPopup.Callback callback)
		{
			this.callback = callback;
			this.eventId = evId;

			this.activeToggle = 0;


			this.InitPager(term_list);

			// Toggle names "0" to "2" choose a sprite pair, and other names keep their sprites. A
			// name that is not an integer makes int.Parse throw.
			foreach (var toggle in this.toggles)
			{
				switch (int.Parse(toggle.toggle.name))
				{
				case 0:
					toggle.back.spriteName = "ranking_btn_main_01_off";
					toggle.check.spriteName = "ranking_btn_main_01_on";
					break;
				case 1:
					toggle.back.spriteName = "ranking_btn_main_02_off";
					toggle.check.spriteName = "ranking_btn_main_02_on";
					break;
				case 2:
					toggle.back.spriteName = "ranking_btn_main_03_off";
					toggle.check.spriteName = "ranking_btn_main_03_on";
					break;
				}
				toggle.back.MakePixelPerfect();
				toggle.check.MakePixelPerfect();
			}
			this.toggleTable.Reposition();

			this.Reload();
		}
	

		/// <summary>
		/// Maps toggle 0 to the month of firstDay, 1 to the total term and 2 to the month of
		/// currentDay. If no toggle name matches, termInfo is unchanged.
		/// </summary>
		private void UpdateTermInfo()
		{
			foreach (var toggle in this.toggles)
			{
				if (this.activeToggle == int.Parse(toggle.toggle.name))
				{
					switch (activeToggle)
					{
					case 0:
						SetTermInfo(TERMTYPE.MONTH, this.firstDay);
						break;
					case 1:
						SetTermInfo(TERMTYPE.TOTAL, null);
						break;
					case 2:
						SetTermInfo(TERMTYPE.MONTH, this.currentDay);
						break;
					}
					break;
				}
			}
		}

		private void SetTermInfo(TERMTYPE type, DayInfoData info) {
			termInfo.term = type;
			termInfo.year = (info != null ? info.year : 0);
			termInfo.month = (info != null ? info.month : 0);
		}

		/// <summary>
		/// The request carries only the event id. The loading indicator is hidden either in the
		/// error branch or in OnLoadAsset.
		/// </summary>
		override protected void Reload()
		{
			this.UpdateTermInfo();
			ProtocolService.DefaultService request = new ProtocolService.DefaultService();
			request.url = "ranking/guild/inside/";
			request.onRecieveResponse += this.OnReceiveProtocol;
			request.request.param.Add("evid", eventId);
			request.isLoading = false;
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnCloseErrorPopup()
		{
			this.callback.Invoke(this);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			this.detailData = new GuildInsideData(service.responseObject.param);

			// On a non-zero status no assets load and base.Show is not called. An empty statusMsg
			// keeps the label's existing text.
			if (detailData.status != 0) {
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				if (!string.IsNullOrEmpty(this.detailData.statusMsg)) {
					this.errorPopMsg.text = this.detailData.statusMsg;
				}
				this.errorPop.SetActive(true);
				return;
			}

			this.loader.Clear();
			if (this.iconAsset == null)
			{
				this.iconAsset = new CharacterIconAsset(this.loader);
			}
			// my_data may be null, in which case OnLoadAsset hides the own row.
			if (this.detailData.my_data != null) {
				this.iconAsset.AddLoadMasterId(this.detailData.my_data.favorite.mid);
			}
			// Without a banner URL, the event's large banner bundle is queued here and read back
			// in OnLoadAsset under the same name. A non-numeric eventId makes int.Parse throw.
			if( string.IsNullOrEmpty(detailData.banner.url)) {
				this.loader.Add(AssetBundleNameUtility.GetEventLargeBanner( int.Parse(detailData.eventId), 0 ));
			}
			foreach (var user in this.detailData.user_list) {
				this.iconAsset.AddLoadMasterId(user.favorite.mid);
			}

			EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			bool activeSelf = base.gameObject.activeSelf;

			// Clearing the texture first keeps the previous event's banner from showing while
			// imageLoader fetches the new one.
			bannerTexture.mainTexture = null;
			base.gameObject.SetActive(true);
			this.toggleTable.gameObject.SetActive(false);
			this.typeLabelContainer.SetActive(false);
			this.bannerTexture.gameObject.SetActive(true);
			if (string.IsNullOrEmpty(detailData.banner.url)) {
				this.bannerTexture.mainTexture = this.loader.LoadObject(AssetBundleNameUtility.GetEventLargeBanner( int.Parse(detailData.eventId), 0 ), detailData.eventId) as Texture2D;
				this.bannerTexture.MakePixelPerfect();
			} else {
				this.imageLoader.LoadTexture(this.bannerTexture, this.detailData.banner.url, false);
			}
			this.rewardPanel.SetActive(false);

			this.titleSprite.MakePixelPerfect();
			this.flagSprite.MakePixelPerfect();

			if (detailData.my_data != null) {
				this.userData.SetActive(true);
				this.userData.Init(this.iconAsset, this.detailData.my_data);
				// The rank panel shows for any rank of 0 or more.
				this.myRankPanel.SetActive(0 <= detailData.my_data.rank);
			} else {
				this.userData.SetActive(false);
			}

			contents.Clear();
			foreach (var user in this.detailData.user_list) {
				contents.Add(user);
			}

			var con = this.scrollView.GetComponent<UIScrollContent>();
			con.ResetAll();
			this.scrollView.restrictWithinPanel = true;
			con.onInitializeItem = this.OnInitializeItem;
			con.minIndex = 0;
			con.maxIndex = this.detailData.user_list.Count-1;
			// At most 8 rows are created. maxIndex comes from user_list, which has the same count
			// as contents.
			var num = Math.Min(this.contents.Count, 8);
			for (int i = 0; i < num; i++)
			{
				GameObject gameObject = NGUITools.AddChild(this.scrollView.gameObject, this.userPrefab);
				this.OnInitializeItem(gameObject, 0, i);
			}

			bool isActive = false;
			foreach (var toggle in this.toggles) {
				if (int.Parse(toggle.toggle.name) == activeToggle) {
					toggle.toggle.value = true;
					isActive = true;
					break;
				}
			}
			if (!isActive) {
				this.toggles[0].toggle.value = true;
			}

			// Here base.Show runs before the list is sorted and repositioned.
			if (!activeSelf) {
				base.Show(this.callback);
			}

			con.SortBasedOnScrollMovement();
			this.scrollView.ResetPosition();
			this.slider.value = 0f;

			UpdatePager();
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			RankingGuildInsideUserPrefab rankingUserPrefab = obj.GetComponent<RankingGuildInsideUserPrefab>();
			rankingUserPrefab.asset = this.iconAsset;
			rankingUserPrefab.data = this.contents[realIdx];
		}

		public void OnPressReward()
		{
		}
	}
}
