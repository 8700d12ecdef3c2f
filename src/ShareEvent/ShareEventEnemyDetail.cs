/*
 * Popup showing one enemy's details. Show sends a share/detail request with the enemy id.
 * OnReceiveProtocol parses the response, queues that enemy's cut-in bundle and starts loading.
 * OnLoadAsset then fills the texture, labels, condition and quest lists and drop grid, and
 * activates the popup. enemyData and loaders carry state between these callbacks, and the scroll
 * item callbacks index into enemyData.
 */
namespace ShareEvent
{
	public class ShareEventEnemyDetail : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private AssetBundleLoader loader;
		
		[UnityEngine.SerializeField]
		private UITexture texture;
		
		[UnityEngine.SerializeField]
		private UILabel titleLabel;
		
		[UnityEngine.SerializeField]
		private UILabel battleCount;
		
		[UnityEngine.SerializeField]
		private UILabel winCount;
		
		[UnityEngine.SerializeField]
		private UILabel shareCount;
		
		[UnityEngine.SerializeField]
		private UIScrollView scrollView;
		
		[UnityEngine.SerializeField]
		private UIGrid grid;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject itemPrefab;
		
		[UnityEngine.SerializeField]
		private UIScrollView conditionScrollView;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject conditionItemPrefab;
		
		[UnityEngine.SerializeField]
		private UIScrollView questScrollView;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject questItemPrefab;
		
		private EnemyDetailInfo enemyData;
		
		private BonusData.Loaders loaders;
		
		internal void Show(int id)
		{
			// Created once and reused on later calls, since it always wraps the same serialized
			// loader.
			if(loaders == null) {
				loaders = new BonusData.Loaders(loader);
			}
			
			ProtocolService.DefaultService protocol = new ProtocolService.DefaultService();
			protocol.url = "share/detail/";
			protocol.onRecieveResponse += OnReceiveProtocol;
			protocol.request.param.Add("seid", id.ToString());
			protocol.isLoading = false;
			// The indicator shown here stays up until OnLoadAsset hides it once the assets have
			// loaded.
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			ProtocolManager.Request(protocol);
		}
		
		private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Clearing happens before parsing, so anything queued during parsing through loaders,
			// which wraps this same loader, is kept for this load.
			loader.Clear();
			ShareDetailData shareData = new ShareDetailData(service.responseObject.param, loaders);
			enemyData = shareData.detail;
			
			loader.Add("cutin_char/" + enemyData.eid);
			// OnLoadAsset clears onLoad first, so this handler runs once per load, and repeated
			// Show calls do not stack handlers.
			loader.onLoad.Add(new EventDelegate(OnLoadAsset));
			loader.Load(true);
		}
		
		private void OnInitializeShareEventQuestItem(UnityEngine.GameObject obj, int wrapIdx, int realIdx)
		{
			var item = obj.GetComponent<ShareEventEnemyDetailQuestItem>();
			// realIdx indexes the quest list directly, so it must stay below
			// enemyData.quest.Count.
			item.Init(enemyData.quest[realIdx].name);
		}

		private void OnInitializeEnemyConditionItem(UnityEngine.GameObject obj, int wrapIdx, int realIdx)
		{
			var item = obj.GetComponent<ShareEventEnemyDetailConditionItem>();
			// realIdx indexes the condition list directly, so it must stay below
			// enemyData.cond.Count.
			item.Init(enemyData.cond[realIdx]);
		}
		
		public void OnClickClose()
		{
			gameObject.SetActive(false);
		}
		
		private void OnLoadAsset()
		{
			loader.onLoad.Clear();
			SceneManager.instance.HideLoading(0, false);
			texture.mainTexture = loader.LoadObject("cutin_char/" + enemyData.eid, "char.png") as UnityEngine.Texture2D;
			// The texture may be missing from the bundle. Only a loaded one is sized:
			// MakePixelPerfect matches the texture size, then the 0.5 scale shows a 512x512 image
			// at 256x256.
			if (texture.mainTexture != null)
			{
				texture.MakePixelPerfect();
				texture.transform.localScale = new UnityEngine.Vector3(0.5f, 0.5f, 1);
			}

			titleLabel.text = enemyData.byword;

			// Counts personal and shared results together. For example, win 3, lose 2, s_win 10
			// and s_lose 5 give 20. The "#,0" format groups thousands, so 12345 shows as 12,345
			// under a culture that uses commas.
			battleCount.text = (enemyData.s_win + enemyData.s_lose + enemyData.win + enemyData.lose).ToString("#,0");
			winCount.text = (enemyData.s_win + enemyData.win).ToString("#,0");
			shareCount.text = enemyData.s_count.ToString("#,0");
			
			gameObject.SetActive(true);
			
			Commons.ScrollViewUtility.SetScrollView<EnemyCondInfo>(conditionScrollView, conditionItemPrefab, 
			                                                enemyData.cond, OnInitializeEnemyConditionItem, 6);
			Commons.ScrollViewUtility.SetScrollView<EnemyQuestInfo>(questScrollView, questItemPrefab, 
			                                                enemyData.quest, OnInitializeShareEventQuestItem, 8);
			
			// スクロール初期化&リポジション.
			NGUITools.DestroyChildren(grid.transform);
			// The grid's old children were destroyed just above, so each Show rebuilds the drop
			// rows in the order EnemyDetailInfo already sorted.
			foreach(var drop in enemyData.rewards) {
				var go = NGUITools.AddChild(grid.gameObject, itemPrefab);
				var item = go.GetComponent<ShareEventEnemyDetailDropItem>();
				item.Init(loaders, drop);
			}
			// Lays out the new children first, then scrolls the view back to its start.
			grid.Reposition();
			scrollView.ResetPosition();
		}
	}
}
