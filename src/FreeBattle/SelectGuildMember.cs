/*
 * Lists the members of a guild so one can be picked for a free battle. Show restores the saved
 * sort and requests "freebattle/guild/member/" while showing the connect loading indicator.
 * OnReceiveProtocol stores the members and queues their favorite-card icons. OnLoadAsset, run once
 * assets are loaded, hides the indicator and calls UpdateList, which sorts the members and fills a
 * scroll list of GuildMember rows. The sort type and order are kept in PlayerPrefs under keys
 * built from the scene id; they are read on every Show and written whenever SortMenu returns a
 * choice, and the list is then sorted again. A tapped row closes the popup with that member's uid
 * as text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// ギルドメンバー選択
	/// </summary>
	public class SelectGuildMember : UIPopup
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

		[SerializeField]
		private UILabel guildNameLabel;

		[SerializeField]
		private UILabel sortLabel;


		/// <summary>
		/// 選択コールバック
		/// </summary>
		private Callback callback;

		/// <summary>
		/// キャラクターアイコンアセット
		/// </summary>
		private CharacterIconAsset iconAsset;

		private List<GuildMemberData> contents;


		/// <summary>
		/// The key is the parent SceneRoot's sceneId followed by ":MemberSort", so each scene keeps
		/// its own saved sort; this component must sit under a SceneRoot.
		/// </summary>
		private string sortKey
		{
			get
			{
				return this.GetComponentInParent<SceneRoot>().sceneId + ":MemberSort";
			}
		}

		private string orderKey
		{
			get
			{
				return this.GetComponentInParent<SceneRoot>().sceneId + ":MemberOrder";
			}
		}
		
		/// <summary>
		/// Current sort type and order; created on the first Show and replaced by the SortMenu
		/// result.
		/// </summary>
		private SortMenu.Result sortStatus;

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
			guildNameLabel.text = gname;
//			ソート順の復元
			InitSortParam();

			// isLoading is turned off and the connect loading indicator is shown here instead;
			// OnLoadAsset hides it.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "freebattle/guild/member/";
			
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			// ローディング開始
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		// 返答を受け取った
		public void OnReceiveProtocol( ProtocolService.ProtocolServiceBase service )
		{
			GuildBattleData gdata = new GuildBattleData(service.responseObject.param);

			// Replaces any earlier list; the sort is applied later, in UpdateList.
			contents = gdata.members;

			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			// ローダークリア
			loader.Clear();

			// データ内容を格納
			foreach (GuildMemberData data in contents)
			{
				// Members whose favorite card has mid 0 queue no icon.
				if (data.favcard.mid != 0)
				{
					iconAsset.AddLoadMasterId(data.favcard.mid);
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
			// The popup object is activated before the list is built into it.
			gameObject.SetActive(true);

			UpdateList();
		}

		/// <summary>
		/// Sorts contents by sortStatus, then rebuilds the scroll content; a guild type not matched
		/// below leaves the members in the order received.
		/// </summary>
		private void UpdateList()
		{
			// ここでソートを行う
			switch (sortStatus.guildType)
			{
				// 参加日時
				case SortMenu.GUILD_TYPE.JOIN_DATE:
				{
					// 降順
					if (sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
					{
						// Each comparator orders by one field and breaks ties by ascending uid in
						// both directions: two members with the same joindt and uids 5 and 9 list
						// 5 before 9, whether the order is ascending or descending.
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(b.joindt - a.joindt);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
					// 昇順
					else
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(a.joindt - b.joindt);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
				}
					break;

				// 最終ログイン
				case SortMenu.GUILD_TYPE.LAST_LOGIN:
				{
					// 降順
					if (sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(b.lastlogin - a.lastlogin);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
					// 昇順
					else
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(a.lastlogin - b.lastlogin);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
				}
					break;

				// プレイヤーランク
				case SortMenu.GUILD_TYPE.USER_RANK:
				{
					if (sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(b.level - a.level);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
					else
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(a.level - b.level);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
				}
					break;

				// プレイヤー戦力
				case SortMenu.GUILD_TYPE.USER_POWER:
				{
					if (sortStatus.orderType == SortMenu.ORDER_TYPE.DESC)
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(b.bpt - a.bpt);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
					else
					{
						contents.Sort((a, b) =>
						{
							var ret = Math.Sign(a.bpt - b.bpt);

							return ret == 0 ? Math.Sign(a.uid - b.uid) : ret;
						});
					}
				}
					break;
			}
			

			sortLabel.text = string.Format("{0}/{1}", sortStatus.guildType.ToText(), sortStatus.orderType.ToText());
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// maxIndex is the last member index; with no members it is -1, and no rows are
			// created.
			content.maxIndex = contents.Count - 1;
			// At most 16 row objects are created, each with the shared icon asset and tap handler;
			// rows are filled from contents by real index through onInitializeItem.
			for (int i = 0, count = Math.Min(contents.Count, 16); i < count; ++i)
			{
				GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				GuildMember item = obj.GetComponent<GuildMember>();
				item.asset = iconAsset;
				item.onClick = OnPressItem;

				// data init.
				OnInitializeItem(obj, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			// The scroll position and slider are reset to the start before the popup is shown.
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
			var data = contents[realIdx];

			var member = obj.GetComponent<GuildMember>();
			// sortType is set before data because the data setter reads it to choose the
			// description text.
			member.sortType = sortStatus.guildType; 
			member.data = data;
		}

		/// <summary>
		/// アイテム選択時のコールバック
		/// </summary>
		/// <param name="item"></param>
		private void OnPressItem(GuildMember item)
		{
			// 選択したユーザーのユーザIDを渡す
			Close(item.data.uid.ToString());
		}

		/// <summary>
		/// 閉じるを選択
		/// </summary>
		public void OnPressClose()
		{
			// null tells the callback that no member was chosen; a selection passes the uid as
			// text.
			Close(null);
		}
		
		private void InitSortParam()
		{
			if (sortStatus == null)
			{
				sortStatus = new SortMenu.Result(SortMenu.MODE.GUILD);
			}

			// Saved values are cast straight to the enums; when nothing is saved, 1 is used for
			// either.
			sortStatus.guildType = (SortMenu.GUILD_TYPE) PlayerPrefs.GetInt(sortKey, 1);
			sortStatus.orderType = (SortMenu.ORDER_TYPE) PlayerPrefs.GetInt(orderKey, 1);
		}

		public void SaveSortParam()
		{
			// Nothing is saved before InitSortParam has created sortStatus.
			if (sortStatus != null)
			{
				PlayerPrefs.SetInt(sortKey, (int) sortStatus.guildType);
				PlayerPrefs.SetInt(orderKey, (int) sortStatus.orderType);
			}
		}
		
		/// <summary>
		/// ソートを選択
		/// </summary>
		public void OnPressSort()
		{
			var param = new SortMenu.BootParam();
			//ここでソートを渡す
			param.onSelected = OnSelectedSort;
			// The menu opens with the current sort, and OnSelectedSort receives the choice.
			param.initStatus = sortStatus;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
		}
		
		public void OnSelectedSort(SortMenu.Result result)
		{
			// A null result keeps the current sort and list; the SortMenu scene is removed in both
			// cases.
			if (result != null)
			{
				sortStatus = result;
				// Saved before the list is rebuilt, so the next Show restores this choice.
				SaveSortParam();
				// ボタンソート
				UpdateList();
			}
			// ソートの表示で遷移先がリストのままで出現していた
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
		}
	}
}
