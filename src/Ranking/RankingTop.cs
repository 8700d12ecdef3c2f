/*
 * Top ranking popup. Show requests the ranking endpoint. The response is parsed into RankingData,
 * and icon, banner and tutorial assets are queued on one loader. Only after that load finishes is
 * the popup shown, with the colosseum tab. Two tab methods switch between the colosseum and event
 * panels using the same parsed data and loader. The popup closes itself when a removed ranking
 * scene reports close.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingTop : RankingPopup, IRankingScene {
		[SerializeField] AssetBundleLoader loader;
		[SerializeField] ImageLoader imageLoader;

		[SerializeField] GameObject colosseumListPanel;
		[SerializeField] UIScrollView c_scrollView;

		[SerializeField] GameObject eventListPanel;
		[SerializeField] UIScrollView e_scrollView;
		[SerializeField] UITable e_table;

		[SerializeField] RankingTopColosseumList colosseumList;
		[SerializeField] RankingTopEventList eventList;
		[SerializeField] RankingTopFavoriteList favoriteList;

		[SerializeField] TutorialGuide tutorialGuide;

		UIPopup.Callback callback;
		RankingData rankingData;
		
		CharacterIconAsset iconAsset;
		
		public override void Show(UIPopup.Callback callback) {
			this.callback = callback;
			
			var protocol = new ProtocolService.DefaultService ();
			protocol.url = "ranking/";
			protocol.onRecieveResponse += OnReceiveProtocol;
			protocol.isLoading = false;
			ProtocolManager.Request (protocol);
			// The loading overlay shown here is hidden in OnLoadAsset once the assets are ready.
			SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			rankingData = new RankingData(service.responseObject.param);

			// The loader is cleared before each response's assets are queued. The icon asset is
			// built on it, so the character ids added below go to the same loader.
			loader.Clear ();
			this.iconAsset = new CharacterIconAsset (loader);
			
			foreach (var data in rankingData.monthlyRankerList) { //コロシアムランキング月間TOP10に出てくるアイコンのキャラ
				this.iconAsset.AddLoadMasterId (data.favorite.mid);
			}
			
			// The four single top rankers are read directly, so the response must contain wcpuser,
			// dcpuser, mtopuser and ruser.
			this.iconAsset.AddLoadMasterId (rankingData.weeklyTopRanker.favorite.mid); //コロシアムランキング週間一位
			this.iconAsset.AddLoadMasterId (rankingData.dailyTopRanker.favorite.mid); //コロシアムランキングデイリー一位
			this.iconAsset.AddLoadMasterId (rankingData.maniacTopRanker.rankdata.favorite.mid); //コロシアムランキングマニア一位
			this.iconAsset.AddLoadMasterId (rankingData.rookieTopRanker.favorite.mid); //コロシアムランキングルーキー一位
			
			foreach (var evt in rankingData.eventList) { //バナー
				// An event without a banner url queues a large banner asset chosen by its sub_type
				// number, which must be integer text.
				if (string.IsNullOrEmpty (evt.banner.url)) {
					loader.Add (Commons.AssetBundleNameUtility.GetEventLargeBanner (int.Parse (evt.sub_type)));
				}
			}

			foreach (var evt in rankingData.eventGuildList) { //バナー
				if (string.IsNullOrEmpty (evt.banner.url)) {
					loader.Add (Commons.AssetBundleNameUtility.GetEventLargeBanner (int.Parse (evt.sub_type)));
				}
			}

			//チュートリアル
			tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);
			
			// Set replaces earlier onLoad handlers, so OnLoadAsset is registered only once before
			// Load starts.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}
		
		public void OnLoadAsset() {
			tutorialGuide.OnLoadFirstGuide(loader, false);

			SceneManager.instance.HideLoading ();
			ShowColloseumRanking ();
			// base.Show runs after the colosseum list is filled. The first tutorial guide, when
			// flagged, starts only after the popup is shown.
			base.Show (callback);

			if ( tutorialGuide.isFirstGuide ) tutorialGuide.StartFirstGuide( 0 );
		}

		public void ShowColloseumRanking() {
			eventListPanel.SetActive (false);
			colosseumListPanel.SetActive (true);
			colosseumList.Init (loader, rankingData);
			c_scrollView.ResetPosition ();
		}

		/// <summary>
		/// The event lists are initialised each time this tab opens. The table and scroll view are
		/// repositioned afterwards so the rows are laid out again from the top.
		/// </summary>
		public void ShowEventRanking() {
			colosseumListPanel.SetActive (false);
			eventListPanel.SetActive (true);
			eventList.Init (loader, imageLoader, rankingData);
			favoriteList.Init (rankingData.flgShowSkill, rankingData.flgShowAbility);

			e_table.Reposition ();
			e_scrollView.ResetPosition ();
		}

		/// <summary>
		/// Only a param whose text is close closes this popup, passing close on.
		/// </summary>
		public void OnRemoveRankingScene(object param) {
			if (param != null && param.ToString() == "close") {
				this.Close("close");
			}
		}

		[System.Serializable]
		class RankingTopFavoriteList {
			[SerializeField] UITable table;
			[SerializeField] GameObject eventList;
			[SerializeField] GameObject headerBorder;
			[SerializeField] GameObject skillButton;
			[SerializeField] GameObject abilityButton;

			/// <summary>
			/// The header border follows whether the event list object is currently active. The
			/// skill and ability buttons follow the response flags, and the table is then
			/// repositioned.
			/// </summary>
			public void Init(bool isSkill, bool isAbility) {
				this.headerBorder.SetActive( this.eventList.activeSelf );

				this.skillButton.SetActive( isSkill );
				this.abilityButton.SetActive( isAbility );
				this.table.Reposition();
			}
		}
	}
}
