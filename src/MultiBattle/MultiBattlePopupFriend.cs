using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the friends that can be invited to the room; inviting one closes with that
	/// friend's uid, Close with an empty string.
	/// </summary>
	public class MultiBattlePopupFriend : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupFriend()
		{
			popupType = POPUPTYPE.FRIEND;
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
		private List<MemberData>	contents	= new List<MemberData>();

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/friend/";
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
			object obj;
			if (service.responseObject.param.TryGetValue("friends", out obj)) {
				foreach (var o in obj as object[]) {
					contents.Add(new MemberData(o as IDictionary<string, object>));
				}
			}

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

				var item		= work.GetComponent<MultiBattleFriendItem>();
				item.asset		= iconAsset;
				item.onCkickInvite	= OnClickInvite;

				OnInitializeItem(work, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;

			Show(onClose);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<MultiBattleFriendItem>().data = contents[realIdx];
		}

		private void OnClickInvite(MultiBattleFriendItem item)
		{
			if (item.data != null && item.data.isEnable)
				Close(item.data.uid);
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
