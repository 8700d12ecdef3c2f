/*
 * Shows a list of users to pick for a free battle. Show requests "freebattle/userlist/" while
 * showing the connect loading indicator. OnReceiveProtocol rebuilds contents from the response's
 * "users" array and queues favorite icons. OnLoadAsset, run once assets are loaded, hides the
 * indicator and fills a scroll list of BattleUser rows. A tapped row closes the popup with that
 * user's uid as text, and OnPressClose closes it with null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// ユーザー選択
	/// </summary>
	public class SelectList : UIPopup
	{
		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader = null;

		/// <summary>
		/// スクロールビュー
		/// </summary>
		[SerializeField]
		private UIScrollView scrollView = null;

		/// <summary>
		/// アイテムプレハブ
		/// </summary>
		[SerializeField]
		private GameObject itemPrefab = null;

		/// <summary>
		/// スライダー
		/// </summary>
		[SerializeField]
		private UISlider slider = null;

		/// <summary>
		/// 選択コールバック
		/// </summary>
		private Callback callback;

		/// <summary>
		/// キャラクターアイコンアセット
		/// </summary>
		private CharacterIconAsset iconAsset;

		/// <summary>
		/// Created once and cleared on each response, so it holds only the latest user list.
		/// </summary>
		private List<UserData> contents = new List<UserData>();

		// 使用禁止
		[Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="callback"></param>
		public virtual void Show(string gname, Callback callback)
		{
			this.callback = callback;
		
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "freebattle/userlist/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			// ローディング開始
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		// 返答を受け取った
		public void OnReceiveProtocol( ProtocolService.ProtocolServiceBase service )
		{
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			contents.Clear();

			object param;
			// Without a "users" key the list stays empty; each entry is read as a dictionary into
			// a UserData.
			if( service.responseObject.param.TryGetValue("users", out param )) {
				foreach (var a in param as object[])
				{
					contents.Add( new UserData(a as IDictionary<string,object>));
				}
			}

			// ローダークリア
			loader.Clear();

			// データ内容を格納
			// 返り値のアバターをロードするように修正
			foreach (var data in contents)
			{
				// Users with no favorite, or with a favorite mid of 0, queue no icon.
				if (data.favorite != null)
				{
					if (data.favorite.mid != 0)
					{
						iconAsset.AddLoadMasterId(data.favorite.mid);
					}
				}
			}
			// ロード
			loader.Load(true);
		}
		
		/// <summary>
		/// アセットの読み込みが終わった時のコールバック
		/// </summary>
		public void OnLoadAsset()
		{
			// ローディング終了
			MonoSingleton<SceneManager>.instance.HideLoading();
			gameObject.SetActive(true);

			UpdateList();
		}

		private void UpdateList()
		{
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// With no users, maxIndex is -1 and the loop below creates no rows.
			content.maxIndex = contents.Count - 1;
			// Up to 16 BattleUser rows are created with the shared icon asset and tap handler;
			// each row is filled by real index through onInitializeItem.
			for (int i = 0, count = Math.Min(contents.Count, 16); i < count; ++i)
			{
				GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				BattleUser item = obj.GetComponent<BattleUser>();
				item.asset = iconAsset;
				item.onClick = OnPressItem;

				// data init.
				OnInitializeItem(obj, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0.0f;
			// 表示
			base.Show(callback);

		}


		/// <summary>
		/// クリップが入れ替わったときのコールバック
		/// </summary>
		/// <param name="obj">受け皿になるオブジェクト</param>
		/// <param name="realIdx">更新されるリストのインデックス</param>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// realIdx indexes contents directly, so it must stay within 0 to maxIndex.
			obj.GetComponent<BattleUser>().data = contents[realIdx];
		}

		/// <summary>
		/// アイテム選択時のコールバック
		/// </summary>
		/// <param name="item"></param>
		private void OnPressItem(BattleUser item)
		{
			// 選択したユーザーのユーザIDを渡す
			Close(item.data.uid.ToString());
		}

		/// <summary>
		/// 閉じるを選択
		/// </summary>
		public void OnPressClose()
		{
			// null signals that no user was chosen.
			Close(null);
		}

	}
}
