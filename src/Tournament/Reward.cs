/*
 * Shows the reward table for the viewer's current area. Show requests the rewards for that area.
 * OnReceiveProtocol builds the reply with a loader set tied to the popup's asset loader and starts
 * loading. OnLoadAsset flattens every reward into one row per bonus in a recycled scroll list,
 * then shows the popup. The loader set is passed to each row so its icons can draw from the loaded
 * assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class Reward : TournamentPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;
		[SerializeField]
		private UISlider slider;
		private UIPopup.Callback callback;
		private ItemIconAsset itemAsset;
		private RewardInfoData rewardInfo;
		private BonusData.Loaders loaders;
		private List<RewardItem.ItemInfo> contents = new List<RewardItem.ItemInfo>();

		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			tdata = data;
			this.callback = callback;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "tournament/reward/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("aid", tdata.my_status.area.aid.ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// A fresh loader set is made for each reply, and RewardInfoData is built with it
			// before Load starts.
			loaders = new BonusData.Loaders(loader);
			rewardInfo = new RewardInfoData(loaders, service.responseObject.param);
			// Set replaces earlier onLoad handlers, so repeated Show calls don't stack them.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			gameObject.SetActive(true);
			titleLabel.text = tdata.my_status.area.GetTitle();
			contents.Clear();
			for (int i = 0; i < rewardInfo.reward_list.Count; i++)
			{
				RewardData rewardData = rewardInfo.reward_list[i];
				for (int j = 0; j < rewardData.bonus_list.Count; j++)
				{
					// Only a reward's first row carries its name, and only its last row is marked
					// as the end of the group. Three bonuses give titles name, "", "" and end
					// flags false, false, true. A single bonus gets both on one row, and a reward
					// with no bonuses adds no rows.
					contents.Add(new RewardItem.ItemInfo((j == 0) ? rewardData.name : string.Empty, rewardData.bonus_list[j], j == rewardData.bonus_list.Count - 1, rewardData.fontsize));
				}
			}
			UIScrollContent component = scrollView.GetComponent<UIScrollContent>();
			component.ResetAll();
			scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			component.maxIndex = contents.Count - 1;
			// Up to 16 row objects are created, and UIScrollContent recycles them through
			// OnInitializeItem.
			int num = Math.Min(contents.Count, 16);
			for (int k = 0; k < num; k++)
			{
				GameObject gameObject = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				RewardItem component2 = gameObject.GetComponent<RewardItem>();
				OnInitializeItem(gameObject, 0, k);
			}
			component.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0f;
			base.Show(tdata, callback);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			RewardItem.ItemInfo info = contents[realIdx];
			RewardItem component = obj.GetComponent<RewardItem>();
			// Loaders are assigned before info because the info setter builds the icons with them.
			component.loaders = loaders;
			component.info = info;
		}
	}
}
