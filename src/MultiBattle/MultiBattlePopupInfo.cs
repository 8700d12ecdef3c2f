/*
 * The popup fetches one room NPC by room id and index through multibattle/room/npc/ and shows the
 * connect loading while the request runs. On reply it builds EnemyData and queues each character's
 * icon bundle on the loader, using the monster asset for monsters and the character asset
 * otherwise. When the bundles are loaded, OnLoadAsset hides the loading screen, rebuilds one
 * MultiBattleInfoItem row per character and opens the popup. Show must run first, because it
 * stores the onClose that both the final Show call and Close use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup showing one opponent of the room: each character with its stats, skills and multi
	/// skills.
	/// </summary>
	public class MultiBattlePopupInfo : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupInfo()
		{
			popupType = POPUPTYPE.INFO;
		}

		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private UIGrid				grid;
		[SerializeField] private GameObject			itemPrefab;

		public class Param
		{
			public long		roomid;
			public int		index;

			public Param(long roomid, int index)
			{
				this.roomid	= roomid;
				this.index	= index;
			}
		}

		private CharacterIconAsset	chAsset	= null;
		private MonsterIconAsset	mnAsset	= null;
		private EnemyData			enemy	= null;

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var bootParam = param as MultiBattlePopupInfo.Param;
			if (bootParam == null) {
				// Without a Param there is nothing to request, so the popup closes at once with
				// null; onClose has already been stored, so the caller still receives its
				// callback.
				Close(null);
				return;
			}

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/npc/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			service.request.param.Add("roomid", bootParam.roomid.ToString());
			service.request.param.Add("index", bootParam.index.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Both assets are created on the first reply and then kept for later shows, sharing
			// the one serialized loader.
			if (chAsset == null)
				chAsset = new CharacterIconAsset(loader);
			if (mnAsset == null)
				mnAsset = new MonsterIconAsset(loader);

			object obj;
			service.responseObject.param.TryGetValue("enemy", out obj);
			enemy = new EnemyData(obj as IDictionary<string, object>);

			loader.Clear();
			foreach (var c in enemy.chars) {
				// An NPC character may be a monster and needs the matching icon asset.
				if (c.chara != null && c.chara.mid != 0) {
					if (c.chara.isMonster)
						mnAsset.AddLoadMasterId(c.chara.mid);
					else
						chAsset.AddLoadMasterId(c.chara.mid);
				}
			}
			// NGUI's EventDelegate.Set replaces the handlers in the list rather than adding to
			// them, so showing the popup again does not stack OnLoadAsset calls.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			gameObject.SetActive(true);

			// Rows from an earlier show are removed first, and each new row's index is its
			// position in enemy.chars.
			NGUITools.DestroyChildren(grid.transform);
			for (int i = 0; i < enemy.chars.Count; i++) {
				var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MultiBattleInfoItem>();
				item.index	= i;
				item.chAsset	= chAsset;
				item.mnAsset	= mnAsset;
				item.data	= enemy.chars[i];
			}
			grid.Reposition();

			Show(onClose);
		}

		public void OnPressClose()
		{
			// Closing this way passes null, the same result as the missing-Param case in Show.
			Close(null);
		}
	}
}
