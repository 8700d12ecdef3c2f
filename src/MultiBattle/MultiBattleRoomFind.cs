/*
 * Implements the room search panel. IsReady sets the refresh interval and requests rooms of the
 * current roomType. Each response replaces roomData. Reload copies its rooms into contents and
 * queues favorite-character icons before loading. When the load finishes, the list is rebuilt if
 * the panel is active and OnShowReady is called if not. Tapping a room sends an entry request, and
 * success switches to battle-ready content.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	public class MultiBattleRoomFind : MultiBattlePanel
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private GameObject	itemPrefab;
		[SerializeField] private UISlider	slider;


		private CharacterIconAsset				iconAsset	= null;
		private float							checkTime	= 0.0f;

		private List<RoomData>	contents	= new List<RoomData>();		
		/// <summary>
		/// CHECKTIMEPERIOD acts both as the default and as the minimum interval.
		/// </summary>
		private float				checkInterval	= CHECKTIMEPERIOD;
		private static float CHECKTIMEPERIOD = 5.0f;

		public override bool IsReady()
		{
			checkTime		= 0.0f;
			checkInterval	= battleData.interval;
			// The server interval is clamped up to 5 seconds: 3 becomes 5, while 8 stays 8.
			if (checkInterval < CHECKTIMEPERIOD) {
				checkInterval = CHECKTIMEPERIOD;
			}
			RequestList();
			return false;
		}

		private void Update()
		{
		}

		public void RequestList()
		{
			checkTime = 0.0f;
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/";
			service.request.param.Add("type",	((int)roomType).ToString());
			service.onRecieveResponse += this.OnRecieveRoomList;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		private void OnRecieveRoomList(ProtocolService.ProtocolServiceBase service)
		{
			roomData = new RoomListData(service.responseObject.param);
			Reload();
		}

		private void Reload()
		{
			contents.Clear();
			foreach(var info in roomData.rooms)
			{
				contents.Add(info);
			}

			if (iconAsset == null)
				iconAsset = new CharacterIconAsset(loader);
			// The loader is cleared so each reload queues icons only for the current rooms.
			loader.Clear();
			foreach(var cnt in contents)
			{
				if (cnt.favorite.mid != 0)
					iconAsset.AddLoadMasterId(cnt.favorite.mid);
			}
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			// On the first load the panel is not yet active, because IsReady returned false, so
			// OnShowReady runs. A later reload while visible rebuilds the list directly.
			if (gameObject.activeSelf) {
				OnActive();
			}
			else {
				OnShowReady();
			}
		}

		public override void OnActive()
		{
			// checkTime is set to the time of the next refresh.
			checkTime = Time.time + checkInterval;

			var content = scrollView.GetComponent<UIScrollContent>();

			content.ResetAll();

			scrollView.restrictWithinPanel = true;
			content.onInitializeItem		= OnInitializeItem; //	各Itemの表示内容を更新するコールバック
			content.minIndex	= 0;
			content.maxIndex	= contents.Count - 1;
			// アイテムの表示
			var num	= System.Math.Min(contents.Count, 16);
			for (int i=0; i < num; i++)
			{
				GameObject	work = NGUITools.AddChild(scrollView.gameObject, itemPrefab);

				MultiBattleRoomItem	item = work.GetComponent<MultiBattleRoomItem>();
				// onClick and asset are set before data, because the row's data setter uses asset
				// to build the icon.
				item.onClick = OnClickItem;
				item.asset = iconAsset;

				OnInitializeItem(work, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			MultiBattleRoomItem item = obj.GetComponent<MultiBattleRoomItem>();

			item.data = contents[realIdx];
		}

		private void OnClickItem(MultiBattleRoomItem item)
		{
			// Rows with null data send no entry request.
			if (item.data != null)
			{
				var service = new ProtocolService.DefaultService();
				service.url = "multibattle/room/entry/";
				service.onRecieveResponse += this.OnReceiveProtocol;
				service.request.param.Add("roomid",	item.data.roomid.ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			}
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			var info = new RoomInfo(service.responseObject.param);

			if (info.rcode == RCODE.OK)
			{
				roomStatus = info.status;
				SetContent(CONTENT.BATTLEREADY);
			}
			else {
				MultiBattlePopup.ShowAlert(info.err_info);
			}
		}

		public void OnPressButton(GameObject go)
		{
			// Only "return" is handled here; room taps arrive through OnClickItem.
			if (go.name == "return")
			{
				SetContent(CONTENT.ROOMSELECT);
			}
		}

		public override void OnInActive()
		{
			var content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			contents.Clear();
			// iconAsset is dropped, so the next Reload builds a fresh one.
			iconAsset = null;
		}
	}
}
