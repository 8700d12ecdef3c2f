/*
 * Shows a past tournament ranking for one area. Show sends the ranking request with the area and
 * its counts. OnReceiveProtocol parses the reply, queues the favourite-character icons of the
 * viewer and of each listed user on the shared loader, and starts loading. OnLoadAsset runs once
 * those assets arrive: it puts ranks 1 to 3 into the winner panels, sends other ranks to a
 * recycled scroll list, and shows the viewer's own icon and rank. The loading indicator stays up
 * from the request until the assets arrive, and the popup itself is only shown at the end of
 * OnLoadAsset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class PastRanking : TournamentPopup
	{
		/// <summary>
		/// Inspector-wired widgets for one podium panel. OnLoadAsset hides each panel first, and
		/// SetWinner shows and fills it.
		/// </summary>
		[Serializable]
		public class WinnerInfo
		{
			public GameObject panel;
			public CharacterIconBase icon;
			[SerializeField]
			internal Commons.UserTitlePrefab titlePrefab;
			public UILabel name;
			public UILabel point;
		}

		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private GameObject itemPrefab;
		[SerializeField]
		private CharacterIconBase charIcon;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private List<WinnerInfo> winners = new List<WinnerInfo>();
		private UIPopup.Callback callback;
		private PastRankingData rankingData;
		/// <summary>
		/// Users ranked below the podium, in reply order. The scroll list reads its rows from here
		/// by index.
		/// </summary>
		private List<RankingUserData> contents = new List<RankingUserData>();
		/// <summary>
		/// Created on the first reply and then kept, so later Show calls reuse it with the same
		/// loader.
		/// </summary>
		private CharacterIconAsset iconAsset;

		/// <summary>
		/// Marked as a compile error, so callers must use the overload that passes the area and the
		/// counts.
		/// </summary>
		[Obsolete("cannot use this function.", true)]
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
		}

		public virtual void Show(string title, int aid, int total, int local, TournamentData data, UIPopup.Callback callback)
		{
			tdata = data;
			this.callback = callback;
			titleLabel.text = title;
			var service = new ProtocolService.DefaultService();
			service.url = "tournament/legend/ranking/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("aid", aid.ToString());
			service.request.param.Add("total_count", total.ToString());
			service.request.param.Add("local_count", local.ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			rankingData = new PastRankingData(service.responseObject.param);
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			// Clearing drops assets queued by an earlier Show before the new icons are queued.
			loader.Clear();
			if (rankingData.my_data.favorite != null)
			{
				iconAsset.AddLoadMasterId(rankingData.my_data.favorite.mid);
			}
			rankingData.user_list.ForEach(delegate(RankingUserData ee)
			{
				iconAsset.AddLoadMasterId(ee.favorite.mid);
			});
			// EventDelegate.Set replaces any earlier onLoad handlers, so each load calls
			// OnLoadAsset once instead of stacking handlers.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}

		private void SetWinner(WinnerInfo info, RankingUserData data)
		{
			info.panel.SetActive(true);
			info.icon.Init(data.favorite, iconAsset);
			info.icon.profile = CharacterIconBase.PROFILE.TAP;
			info.icon.userID = data.favorite.uid;
			info.titlePrefab.Init(data.title1, data.title2);
			info.name.text = data.uname;
			// Podium panels show lasttype whenever it is present. List rows also need
			// enableLastType set.
			if (!string.IsNullOrEmpty(data.lasttype))
			{
				info.point.text = string.Format("{0} {1}BP", data.lasttype, data.score);
				return;
			}
			info.point.text = string.Format("{0}BP", data.score);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			gameObject.SetActive(true);
			contents.Clear();
			winners.ForEach(delegate(WinnerInfo ee)
			{
				ee.panel.SetActive(false);
			});
			rankingData.user_list.ForEach(delegate(RankingUserData ee)
			{
				// Rank 0 users are dropped and ranks 1 to 3 fill the winner panels. Every other
				// rank, negative ones included, becomes a list row with its lasttype enabled.
				switch (ee.rank)
				{
				case 0:
					break;
				case 1:
					SetWinner(winners[0], ee);
					break;
				case 2:
					SetWinner(winners[1], ee);
					break;
				case 3:
					SetWinner(winners[2], ee);
					break;
				default:
					ee.enableLastType = true;
					contents.Add(ee);
					break;
				}
			});
			if (rankingData.my_data.favorite != null)
			{
				charIcon.gameObject.SetActive(true);
				charIcon.Init(rankingData.my_data.favorite, iconAsset);
			}
			else
			{
				charIcon.gameObject.SetActive(false);
			}
			// A rank of zero or less means the viewer has no rank, which is shown as a dash.
			rankLabel.text = ((rankingData.my_data.rank <= 0) ? "-" : Localization.Format("CMN_RANK_UNIT_FORMAT", rankingData.my_data.rank));
			UIScrollContent component = scrollView.GetComponent<UIScrollContent>();
			component.ResetAll();
			scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			// With no contents, maxIndex is -1 and the loop below creates no rows.
			component.maxIndex = contents.Count - 1;
			// At most 16 row objects are created. UIScrollContent recycles them through
			// OnInitializeItem as the list scrolls, so 40 users still use only 16 objects.
			int num = Math.Min(contents.Count, 16);
			for (int i = 0; i < num; i++)
			{
				GameObject gameObject = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				RankCharaIcon component2 = gameObject.GetComponent<RankCharaIcon>();
				component2.asset = iconAsset;
				OnInitializeItem(gameObject, 0, i);
			}
			component.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0f;
			base.Show(tdata, callback);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// realIdx indexes contents and stays within the minIndex to maxIndex range set in
			// OnLoadAsset.
			obj.GetComponent<RankCharaIcon>().data = contents[realIdx];
		}
	}
}
