using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the rooms the player is invited to; picking one opens the multi battle ready
	/// panel with that room id, which joins the room.
	/// </summary>
	public class MultiBattlePopupInvite : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupInvite()
		{
			popupType = POPUPTYPE.INVITE;
		}

		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private UIScrollView		scrollView;
		[SerializeField] private GameObject			itemPrefab;
		[SerializeField] private UISlider			slider;

		public class Param
		{
			public Param()
			{
			}
		}

		private CharacterIconAsset	iconAsset	= null;
		private List<RoomData>		contents	= new List<RoomData>();

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/invite/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}

			contents.Clear();
			contents.AddRange(new RoomListData(service.responseObject.param).rooms);

			loader.Clear();
			foreach (var data in contents) {
				if (data.favorite.mid != 0)
					iconAsset.AddLoadMasterId(data.favorite.mid);
			}
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			gameObject.SetActive(true);

			var content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem	= OnInitializeItem;
			content.minIndex	= 0;
			content.maxIndex	= contents.Count - 1;
			var num	= System.Math.Min(contents.Count, UIScrollContent.SHOW_MAX);
			for (int i=0; i < num; i++)
			{
				GameObject	work	= NGUITools.AddChild(scrollView.gameObject, itemPrefab);

				var item		= work.GetComponent<MultiBattleInviteRoomItem>();
				item.asset		= iconAsset;
				item.onClick	= OnClickItem;

				OnInitializeItem(work, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;

			Show(onClose);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<MultiBattleInviteRoomItem>().data = contents[realIdx];
		}

		private void OnClickItem(MultiBattleInviteRoomItem item)
		{
			if (item.data == null || item.data.roomid == 0)
				return;

			var roomid = item.data.roomid.ToString();
			Close(roomid);
			// The ready panel takes a room id string as an invitation and joins that room.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MultiBattle, new BootParam(MultiBattlePanel.CONTENT.BATTLEREADY, roomid));
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
