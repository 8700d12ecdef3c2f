/*
 * Item list scene. On scene start it requests the item list from the server, sorts the entries by
 * their sort value and queues each item's illustration in the asset loader. When loading finishes
 * it builds one scroll row per item. Tapping a row opens the gift popup for giftable items, an
 * announcement web view when the item has a link, and otherwise the detail popup. Using an item
 * from the detail popup sends a one-unit use request and updates the matching entries and rows in
 * place, while a completed gift reloads the whole list.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// アイテム一覧
/// </summary>
public class ItemList : MonoBehaviour {

	//--inspector
	[SerializeField] AssetBundleLoader loader = null;
	[SerializeField] GameObject main = null;
	[SerializeField] GameObject itemPrefab = null;
	[SerializeField] GameObject listBase = null;
	[SerializeField] UIScrollView scrollView = null;
	[SerializeField] UIScrollBar scrollBar = null;
	[SerializeField] UILabel numLabel = null;

	[SerializeField] ItemListDetailPopup detailPopup = null;
	[SerializeField] ItemGiftDetailPopup giftPopup = null;

	//--work
	private ItemListData.Loaders loaders = null;
	private System.Collections.Generic.List<ItemListData.Item> items = new System.Collections.Generic.List<ItemListData.Item>();


	//--method
	private void Awake()
	{
		main.gameObject.SetActive (false);
		loaders = new ItemListData.Loaders (loader);

		detailPopup.onClickUseItem = OnClickUseItem;
		detailPopup.gameObject.SetActive (false);
		
		giftPopup.gameObject.SetActive (false);
	}

	public ItemListData.Loaders GetLoaders()
	{
		return loaders;
	}


	//>> シーン管理
	public void OnStartScene(System.Object param)
	{
		ReloadList ();
	}


	private void ReloadList()
	{
		// Runs on scene start and again after a finished gift, so the loader is cleared before the
		// response queues the illustrations again.
		loader.Clear ();
		
		var serv = new ProtocolService.DefaultService ();
		serv.url = "item/";
		
		listBase.SetActive(false);
		serv.onRecieveResponse += OnReceiveResponse;
		serv.isLoading = false;
		ProtocolManager.Request (serv);
		
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	//>> 通信
	public void OnReceiveResponse (ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;

		items.Clear ();
		
		object buf;
		// Without an items key the list stays empty, but the loader is still started below.
		if (param.TryGetValue ("items", out buf)) {
			//--ソートのため一度リスト化
			System.Collections.Generic.List<ItemListData.Item> temp = new System.Collections.Generic.List<ItemListData.Item>();
			
			var array = buf as object[];
			foreach (var obj in array) {
				temp.Add (new ItemListData.Item(loaders, obj as System.Collections.Generic.IDictionary<string, object>));
			}

			// OrderBy is stable, so items with equal sort values keep the order the server sent.
			foreach(var temp_item in System.Linq.Enumerable.OrderBy(temp, i => i.sort)) {
				items.Add (temp_item);
                
				loader.Add ("item_illust/" + temp_item.mid);
			}
		}
		
		// Set replaces any earlier handler rather than adding one, so repeated reloads do not
		// build the rows more than once per load.
		EventDelegate.Set (loader.onLoad, OnLoadItemAsset);
		loader.Load ();
	}


	public void OnLoadItemAsset()
	{
		main.gameObject.SetActive (true);
		
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll();
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		content.maxIndex = items.Count - 1;
		// Every item gets its own row here, with realIdx equal to its list index, so the content's
		// index range 0..Count-1 matches items.
		for (int i = 0; i < items.Count; ++i) {
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			OnInitializeItem (obj, 0, i);
		}
		
		listBase.SetActive (true);
		
		content.SortBasedOnScrollMovement ();
		
		scrollView.ResetPosition ();
		
		numLabel.text = items.Count.ToString ();
		
		MonoSingleton<SceneManager>.instance.HideLoading ();
	}
	
	public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
	{
		ItemListData.Item item = items [realIdx];

		ItemListPrefab comp = obj.GetComponent <ItemListPrefab> ();
		comp.Init (loaders, item);
		comp.onClick = OnClickPresent;
	}

	public void OnClickPresent(ItemListData.Item data)
	{
		// Gift handling takes priority over the announcement link. An item with neither goes to
		// the detail popup.
		if (data.is_gift) {
			giftPopup.onSendDone = OnSendDone;
			giftPopup.Show (loaders, data);
            return;
        }

        if (!string.IsNullOrEmpty(data.announceUrl))
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam() { url = data.announceUrl });
            return;
        }

        detailPopup.Init (loaders, data);
	}

	public void OnSendDone(object obj)
	{
		// Any other result leaves the list as it is.
		if (obj.ToString() == "ok")
		{
			//一度リストを作り直しする
			ReloadList();
		}
	}


	//--event
	//詳細ポップアップ
	public void OnClickDetailPopup() {
		detailPopup.gameObject.SetActive (false);
	}
	
	//キャンセル
	public void OnClickCancel() {
		var id = this.GetComponent <SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene (id);
	}

	public void OnClickReturn() {
		OnClickCancel ();
	}


	//--アイテム使用
	public void OnClickUseItem (ItemListData.Item data)
	{
		//通信
		var serv = new ProtocolService.DefaultService ();
		serv.url = "item/use/";
		serv.request.param.Add ("mid", data.mid);
		// Each use consumes exactly one unit, however many the player holds.
		serv.request.param.Add ("consume_num", 1);
		
		serv.onRecieveResponse += OnReceiveUsedResponse;
		serv.isLoading = false;
		ProtocolManager.Request (serv);
		
		MonoSingleton<SceneManager>.instance.ShowLoading (true,Loading.TYPE.CONNECT);
	}

	public void OnReceiveUsedResponse(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading ();
		
		var param = service.responseObject.param;

		object buf;
		bool isEnable = false;
		int remain = 0;
		
		if (param.TryGetValue ("is_enable", out buf)) {
			isEnable = int.Parse (buf.ToString ()) == 1;
		}
		
		if (param.TryGetValue ("remains", out buf)) {
			remain = int.Parse (buf.ToString ());
		}
		
		// The mid in the response, not the item that was requested, decides which entries are
		// updated. Without a mid the detail popup shows no result.
		if (param.TryGetValue ("mid", out buf)) {
			long mid = long.Parse (buf.ToString());

			//--info
			detailPopup.ShowResult (isEnable, remain);

			//--仮で情報変更
			var find_list = System.Linq.Enumerable.Where (items, target => target.mid == mid).ToList ();
			foreach(var data in find_list) {
				data.is_enable = isEnable;
				data.num = remain;

				// For each matching entry, only the first row whose EqualMid matches is
				// re-initialised with the new count and state.
				var list = scrollView.GetComponentsInChildren <ItemListPrefab> ();
				foreach(var prefab in list) {
					if(prefab.EqualMid(mid)) {
						prefab.Init (loaders, data);
						break;
					}
				}
			}
		}
	}
}
