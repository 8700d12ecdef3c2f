/*
 * Enemy list panel. IsReady groups eventData.slains into rows of three, queues each enemy's
 * thumbnail bundle, starts loading and returns false. Once loading ends, the base OnLoadAsset runs
 * OnShowReady and then OnActive. OnActive copies the thumbnails onto each EnemyDetailInfo and
 * builds up to eight pooled rows, each bound to one group of three. Tapping an enemy opens the
 * detail popup.
 */
using System.Collections.Generic;

namespace ShareEvent
{
	/// <summary>
	/// 暗躍リスト画面
	/// </summary>
	public class ShareEventList : ShareEventPanel
	{
		public override string title{ get{ return Localization.Get ("ESHARE_ENEMY_LIST"); } }
		
		[UnityEngine.SerializeField]
		private ShareEventEnemyDetail detailPopup;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject itemPrefab;
		
		/// <summary>
		/// 討伐対象敵データリスト
		/// </summary>
		private List<List<EnemyDetailInfo>> contents = new List<List<EnemyDetailInfo>>();
		
		public override bool IsReady ()
		{
			contents.Clear ();
			loader.Clear ();

			// 1リスト3個づつ生成.
			List<EnemyDetailInfo> rowList = null;
			// For example, seven enemies give the rows [0,1,2], [3,4,5] and [6]. The last-index
			// check flushes the short final row, and zero enemies give no rows.
			for(int i = 0; i < eventData.slains.Count; ++i) {
				loader.Add ("event/share/" + eventData.slains[i].eid);
				if (rowList == null) {
					rowList = new List<EnemyDetailInfo> ();
				}
				if (rowList.Count < 3) {
					rowList.Add (eventData.slains [i]);
				}
				if (rowList.Count >= 3 || i == eventData.slains.Count - 1) {
					contents.Add (rowList);
					rowList = null;
				}
			}
			EventDelegate.Set (loader.onLoad, OnLoadAsset);
			loader.Load (true);
			return false;
		}

		public override void OnActive ()
		{
			for(int i = 0; i < eventData.slains.Count; ++i) {
				var com = eventData.slains[i];
				// The thumbnail can only be read after the load started in IsReady has finished.
				// It is null when absent.
				com.texture = loader.LoadObject ("event/share/" + eventData.slains[i].eid, "thumb.png") as UnityEngine.Texture2D;
			}

			var content = scrollView.GetComponent<UIScrollContent>();

			content.ResetAll();
			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			// Counts rows of three, not enemies, so seven enemies give a maxIndex of 2.
			content.maxIndex = contents.Count - 1;
			for(int i = 0, max = System.Math.Min(contents.Count, 8); i < max; ++i) {
				var go = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var item = go.GetComponent<EnemyListItem>();
				item.noUnit = eventData.noUnit;
				item.onItemTap = OnTapItem;
				OnInitializeItem(go, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			scrollBar.value = 0;
		}
		
		public void OnInitializeItem(UnityEngine.GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<EnemyListItem>().data = contents[realIdx];
		}
		
		public override void OnHide ()
		{
			var content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
		}
		
		public void OnTapItem(EnemyListItem item, EnemyDetailInfo info)
		{
			// The popup fetches fresh details from the server using only the enemy id.
			detailPopup.Show(info.eid);
		}
	}
}
