/*
 * Shows the reward list for one area and level. Show requests the rewards, closing at once with
 * null if the parameter is not a Param. OnReceiveProtocol builds the RewardItem list and starts
 * the asset load. OnLoadAsset fills a recycling scroll list and only then shows the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MultiBattle
{
	public class MultiBattlePopupReward : MultiBattlePopupBase
	{
		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private UIScrollView		scrollView;
		[SerializeField] private GameObject			itemPrefab;
		[SerializeField] private UISlider			slider;

		public class Param
		{
			public int area;
			public int level;

			public Param(int area, int level)
			{
				this.area	= area;
				this.level	= level;
			}
		}


		private MultiBattlePopupReward.Param				bootParam	= null;
		private BonusData.Loaders							loaders		= null;
		private List<RewardItem>	contents	= null;

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			bootParam = param as MultiBattlePopupReward.Param;
			if (bootParam == null) {
				Close(null);
				return;
			}

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/reward/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			service.request.param.Add("area", bootParam.area.ToString());
			service.request.param.Add("level", bootParam.level.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			if (loaders == null) {
				loaders = new BonusData.Loaders(loader);
			}

			loader.Clear();
			// contents is rebuilt from each response, and loaders wraps the same loader that is
			// loaded next.
			contents = RewardItem.BuildList(loaders, service.responseObject.param);
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			gameObject.SetActive(true);

			UpdateList();
		}

		private void UpdateList()
		{
			var content = scrollView.GetComponent<UIScrollContent>();

			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem		= OnInitializeItem; //	各Itemの表示内容を更新するコールバック
			content.minIndex	= 0;
			content.maxIndex	= contents.Count - 1;
			// アイテムの表示
			var num	= Math.Min(contents.Count, 24);
			for (int i=0; i < num; i++)
			{
				GameObject	work	= NGUITools.AddChild(scrollView.gameObject, itemPrefab);

				var item		= work.GetComponent<MultiBattleRewardItem>();
				// loaders must be set before OnInitializeItem assigns data, because the row's data
				// setter passes it to the icon.
				item.loaders	= loaders;

				OnInitializeItem(work, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;

			// The popup is shown only after the list is built.
			Show(onClose);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var item	= obj.GetComponent<MultiBattleRewardItem>();

			// realIdx indexes contents directly, so it must stay within minIndex..maxIndex.
			item.data	= contents[realIdx];
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}

	}
}
