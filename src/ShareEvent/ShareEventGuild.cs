/*
 * Guild share panel. IsReady requests share/ and returns false. The response replaces
 * eventData.shares on the parent's shared data and queues monster icons. After loading, the base
 * OnLoadAsset runs OnShowReady, which leads to OnActive. OnActive builds at most eight pooled
 * rows, and UIScrollContent rebinds them through OnInitializeItem as the list scrolls.
 */
using System;
using System.Collections.Generic;

namespace ShareEvent
{
	public class ShareEventGuild : ShareEventPanel
	{
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject itemPrefab;

		[UnityEngine.SerializeField]
		private UILabel noShare;

		public override string title{ get{ return Localization.Get ("ESHARE_GUILD_SHARE"); } }
		
		private MonsterIconAsset iconAsset;
		
		/// <summary>
		/// 共有対象敵データリスト
		/// </summary>
		private List<EnemyDetailInfo> contents = new List<EnemyDetailInfo>();
		
		public override bool IsReady ()
		{
			ProtocolService.DefaultService protocol = new ProtocolService.DefaultService();
			protocol.url = "share/";
			protocol.onRecieveResponse += OnReceiveProtocol;
			protocol.isLoading = false;
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			ProtocolManager.Request(protocol);
			// Returning false keeps Show from going on at once; the panel opens only after the
			// response and the asset load.
			return false;
		}
		
		private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Cleared before parsing, because ShareEventData can queue a banner on this loader
			// when the image url is empty.
			loader.Clear();
			
			ShareEventData shareData = new ShareEventData(service.responseObject.param, new BonusData.Loaders(loader));
			eventData.shares = shareData.shares;
			
			if(iconAsset == null) {
				// Created once and reused, since it wraps the same loader.
				iconAsset = new MonsterIconAsset(loader);
			}
			
			contents.Clear();
			for(int i = 0; i < eventData.shares.Count; ++i) {
				var com = eventData.shares[i];
				// An entry with eid 0 gets no icon queued but is still listed.
				if(com.eid != 0) {
					iconAsset.AddLoadMasterId(com.eid);
				}
				contents.Add(com);
			}
			// Set replaces any handler already present, so repeated requests do not stack
			// callbacks.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}
		
		public override void OnActive ()
		{
			var content = scrollView.GetComponent<UIScrollContent>();

			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// For example, 20 entries give indices 0 to 19 over eight rows. With none, maxIndex is
			// -1, no rows are made and the noShare label shows.
			content.maxIndex = contents.Count - 1;
			for(int i = 0, max = Math.Min(contents.Count, 8); i < max; ++i) {
				var go = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var item = go.GetComponent<GuildShareItem>();
				item.asset = iconAsset;
				item.onItemTap = OnTapItem;
				// OnInitializeItem only reads realIdx, so 0 is passed for wrapIdx.
				OnInitializeItem(go, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			scrollBar.value = 0;

			this.noShare.gameObject.SetActive (contents.Count <= 0);
		}
		
		public void OnInitializeItem(UnityEngine.GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<GuildShareItem>().data = contents[realIdx];
		}

		public void OnTapItem(GuildShareItem item)
		{
			// Opens the battle scene for the tapped entry.
			SceneManager.instance.ChangeScene(SceneId.ShareEventBattle, new ShareEventBattle.BootParam(item.data, false));
		}
		
		public override void OnHide ()
		{
			var content = scrollView.GetComponent<UIScrollContent>();
			// Clears the pooled rows so the next OnActive starts from nothing.
			content.ResetAll();
		}
	}
}
