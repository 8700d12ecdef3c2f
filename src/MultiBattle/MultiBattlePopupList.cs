using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Base of the multi battle popups that list what one request returns (the friends, the
	/// invitations): Show asks url, the favourites of the rows are loaded, then at most
	/// UIScrollContent.SHOW_MAX rows are made and the scroll content reuses them for the whole list.
	/// Close closes with an empty string.
	/// </summary>
	public abstract class MultiBattlePopupList<TData, TItem> : MultiBattlePopupBase where TItem : Component
	{
		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private UIScrollView		scrollView;
		[SerializeField] private GameObject			itemPrefab;
		[SerializeField] private UISlider			slider;

		private CharacterIconAsset	iconAsset	= null;
		private List<TData>			contents	= new List<TData>();

		protected abstract string url { get; }

		/// <summary>The rows of the reply.</summary>
		protected abstract IEnumerable<TData> ReadContents(IDictionary<string, object> param);

		/// <summary>The character whose icon the row shows.</summary>
		protected abstract CharaData Favorite(TData data);

		/// <summary>Hands the icon asset and the tap handler to a new row.</summary>
		protected abstract void InitItem(TItem item, CharacterIconAsset asset);

		protected abstract void SetData(TItem item, TData data);

		/// <summary>The players listed under key in a reply; none when the key is missing.</summary>
		protected static List<MemberData> ReadMembers(IDictionary<string, object> param, string key)
		{
			var members = new List<MemberData>();
			object obj;
			if (param.TryGetValue(key, out obj)) {
				foreach (var o in obj as object[]) {
					members.Add(new MemberData(o as IDictionary<string, object>));
				}
			}
			return members;
		}

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var service = new ProtocolService.DefaultService();
			service.url = url;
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
			contents.AddRange(ReadContents(service.responseObject.param));

			loader.Clear();
			foreach (var data in contents) {
				if (Favorite(data).mid != 0)
					iconAsset.AddLoadMasterId(Favorite(data).mid);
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

				InitItem(work.GetComponent<TItem>(), iconAsset);

				OnInitializeItem(work, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;

			Show(onClose);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			SetData(obj.GetComponent<TItem>(), contents[realIdx]);
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
