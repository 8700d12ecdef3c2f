/*
 * Shows the current tournament ranking in a popup. Show requests the ranking from the server, the
 * reply queues favorite-character icons for the player and each listed user, and display waits
 * until those icons load. The list uses a scroll content that creates only a limited number of
 * item objects and rebinds them to entries by index as they scroll.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MiniJSON;

namespace Tournament
{
	public class TournamentRanking : TournamentPopup
	{
		[SerializeField] private AssetBundleLoader loader;

		[SerializeField] private UIScrollView			scrollView;
		[SerializeField] private GameObject				itemPrefab;
		[SerializeField] private UISlider				slider;
		[SerializeField] private UILabel				titleLabel;
		
		[SerializeField] private RankCharaIcon			myChara;

		private UIPopup.Callback			callback;
		
		private CurrentRankingData		rankingData;
		private CharacterIconAsset		iconAsset;
		
		private List<RankingUserData>	contents		= new List<RankingUserData>();
		
		/// <summary>
		/// Unlike the base popup, this override does not display anything yet; the popup appears
		/// only in OnLoadAsset after the reply and the icons arrive.
		/// </summary>
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			tdata					= data;
			this.callback					= callback;
			
			// 通信を行いランキングの情報を取ってくる。。
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url					= "tournament/battle/ranking/";
			service.onRecieveResponse		+= OnReceiveProtocol;
			service.request.param.Add("tid",	Tournament.tournamentID);
			service.isLoading				= false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			rankingData				= new CurrentRankingData(service.responseObject.param);
			
			// Created once and reused; the loader is cleared so earlier icon requests are not
			// loaded again.
			if(iconAsset == null)
				iconAsset					= new CharacterIconAsset(loader);
			loader.Clear();

			if(rankingData.my_data != null)
				iconAsset.AddLoadMasterId(rankingData.my_data.favorite.mid);
			
			foreach(RankingUserData data in rankingData.user_list)
				iconAsset.AddLoadMasterId(data.favorite.mid);
			
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}
		
		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			gameObject.SetActive(true);
			
			titleLabel.text			= tdata.my_status.area.GetTitle();
			
			contents.Clear();
			foreach(RankingUserData data in rankingData.user_list)
				contents.Add(data);
			
			if(rankingData.my_data != null)
			{
				myChara.gameObject.SetActive(true);
				myChara.asset			= iconAsset;
				myChara.data			= rankingData.my_data;
			}
			else
			{
				myChara.gameObject.SetActive(false);
			}
			
			// Reset before configuring, so the indices and handler below fully describe the new
			// list; an empty list gives a maxIndex of -1.
			UIScrollContent cont		= scrollView.GetComponent<UIScrollContent>();
			
			cont.ResetAll();
			
			scrollView.restrictWithinPanel	= true;
			cont.onInitializeItem			= OnInitializeItem;
			cont.minIndex					= 0;
			cont.maxIndex					= contents.Count - 1;
			
			// At most SHOW_MAX item objects are created. With 50 users and a SHOW_MAX of 10, only
			// 10 exist, and OnInitializeItem rebinds them as the view scrolls.
			int cnt						= Math.Min(contents.Count, UIScrollContent.SHOW_MAX);
			for(int i = 0; i < cnt; i++) {
				GameObject obj			= NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				RankCharaIcon icon		= obj.GetComponent<RankCharaIcon>();
				icon.asset				= iconAsset;
				OnInitializeItem(obj, 0, i);
			}
			
			cont.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			
			slider.value			= 0;
			
			// The base Show is called last, once the contents are ready.
			base.Show(tdata, callback);
		}
		
		/// <summary>
		/// Only the real index is used, mapping the item directly to that position in contents.
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			RankCharaIcon item			= obj.GetComponent<RankCharaIcon>();
			item.data					= contents[realIdx];
		}
	}
}
