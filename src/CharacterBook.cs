/*
 * Shows a character catalogue. On scene start it restores the saved sort choice and asks the
 * server for owned and hidden character ids. It then builds a list from the master characters that
 * are not hidden, marks unowned ones as disabled and queues their icons on the loader. When
 * loading ends, the main view is shown and the list is sorted, filtered by the rarity toggles and
 * filled into the icon scroll. Sort changes come back through OnSelectedSort, which saves the
 * choice per scene and closes the sort menu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャラ図鑑.
/// </summary>
public class CharacterBook : PopupParentInterface {

	// アセットロード.
	[SerializeField] private AssetBundleLoader loader;
	// メイン.
	[SerializeField] private GameObject main;
	// アイコンスクロール.
	[SerializeField] private UIScrollCharacterIcon scrollIcon;
	// ソートメニューボタンのテキスト.
	[SerializeField] private UILabel sortButtonLabel;

	// 所持数.
	[SerializeField] private UILabel numCount;

	// レアリティフィルター.
	[SerializeField] private List<UIToggle> toggles = new List<UIToggle>();

	//-----------------

	// キャラアイコンアセット.
	private CharacterIconAsset iconAsset;
	// キャラリストデータ.
	private CharacterListData.CharList listData;
	// 親になるポップアップ.
	private PopupParentInterface popupParent = null;
	// アイコン数(スクロールのキャッシュ数).
	private int numCacheItem = 14;

	// 現在のソート状態を保持.
	private SortMenu.Result sortStatus = null;
	// 一つ前のソート状態を保持.
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	/// <summary>
	/// Fallback pair used by OnSelectedSort when a result arrives with sort type NONE.
	/// </summary>
	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;
	// レアリティフィルター一覧.
	private List<int> filters = new List<int>();

	//-----------------

	// ソート状態のセーブキー.
	private string sortKey {get{ return GetComponentInParent<SceneRoot>().sceneId + ":CharBookSort";}}
	// 順番のセーブキー.
	private string orderKey {get{ return GetComponentInParent<SceneRoot>().sceneId + ":CharBookOrder";}}
	
	// ------------------------------------------------
	// MonoBehaviour

	void Awake()
	{
		// Kept hidden until OnLoadAsset, so the list never appears before its icons are loaded.
		this.main.gameObject.SetActive(false);
		this.iconAsset = new CharacterIconAsset(loader);
	}

	// ------------------------------------------------

	/// <summary>
	/// シーンがスタートした.
	/// </summary>
	public void OnStartScene(object param = null)
	{
		// A parent that is not a PopupParentInterface becomes null, and every parent callback
		// below is then skipped.
		this.popupParent = param as PopupParentInterface;

		// ソート状態のロード.
		this.LoadSortParam();

		// The reply is handled in OnReceiveResponse, and the connect loading indicator shown here
		// is hidden again in OnLoadAsset.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "book/character/";
		service.onRecieveResponse += this.OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	/// <summary>
	/// 通信完了.
	/// </summary>
	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		// アセットローダーの準備.
		this.loader.Clear();

		// 取得しているキャラ.
		Dictionary<long, int> dicGetCharacter = new Dictionary<long, int>();
		object mstCharId;
		// own_ids is read as an object array and each element is parsed from its string form; a
		// repeated id makes Dictionary.Add throw.
		if( param.TryGetValue("own_ids", out mstCharId) )
		{
			foreach( object objMstCharId in (object[])mstCharId )
			{
				long masterId = long.Parse( objMstCharId.ToString() );
				dicGetCharacter.Add( masterId, 1 );
			}
		}

		// 不要データ.
		List<long> hideIds = new List<long>();
		object ids;
		// Ids in hide_ids are left out of the catalogue entirely, neither shown nor counted in the
		// total.
		if( param.TryGetValue("hide_ids", out ids) )
		{
			foreach( object objId in (object[])ids )
			{
				long id = long.Parse( objId.ToString() );
				hideIds.Add(id);
			}
		}

		// キャラ一覧の準備.
		listData = new CharacterListData.CharList();
		foreach( MasterData.Character character in MonoSingleton<DataManager>.instance.AllCharacterList() )
		{
			if( hideIds.Where(m=>m==character.id).Count() != 0 ) { continue; }	

			CharacterListData.Char charData = new CharacterListData.Char(character);
			
			// 未取得の設定.
			charData.disable = ! dicGetCharacter.ContainsKey(charData.mid);

			// キャラ一覧に登録.
			listData.charList.Add(charData);
			
			// 登録したキャラをリソースからロードするように.
			iconAsset.AddLoadMasterId( charData.mid );
		}

		// Shows owned/listed: 3 owned ids among 10 listed characters gives "3/10". The owned part
		// counts every id in own_ids, including hidden ones.
		numCount.text = string.Format("{0}/{1}", dicGetCharacter.Count, listData.charList.Count);

		// アセットのロード開始.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		// Set replaces earlier handlers, so OnLoadAsset runs once when the queued icons finish
		// loading.
		this.loader.Load(true);
	}

	/// <summary>
	/// ロードするアセットの読み込みが終了した.
	/// </summary>
	public void OnLoadAsset()
	{
		this.main.gameObject.SetActive(true);

		// フィルターをクリア.
		filters.Clear();

		// Toggles are cleared together with filters, so the first sort shows every character.
		foreach(var toggle in toggles) {
			toggle.value = false;
		}


		// ソートしてアイコンを表示する.
		this.OnSelectedSort(sortStatus);
		MonoSingleton<SceneManager>.instance.HideLoading();

		// 親になるポップアップをオープン.
		if( this.popupParent != null )
		{
			// The parent popup is opened only after the list is ready.
			this.popupParent.OnOpenPopup();
		}
	}
	// ソート状態のロード.
	public void LoadSortParam() {
		if (sortStatus == null) {
			sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
		}
		// Missing keys fall back to 1 for both the sort type and the order.
		sortStatus.sortType  = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, 1);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, 1);

		sortStatus.isBookSort = true;
	}
	// ソート状態のセーブ.
	public void SaveSortParam() {
		// Does nothing before LoadSortParam has created sortStatus.
		if( sortStatus != null ) {
			PlayerPrefs.SetInt( sortKey, (int)sortStatus.sortType );
			PlayerPrefs.SetInt( orderKey, (int)sortStatus.orderType );
		}
	}

	/// <summary>
	/// キャラ図鑑でキャラ選択.
	/// </summary>
	public void OnSelect(CharacterIcon icon)
	{
		CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
		bootParam.parent = this;
		bootParam.mid = icon.data.mid;
		bootParam.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
	}

	/// <summary>
	/// オープンポップアップ.
	/// </summary>
	public override void OnOpenPopup()
	{
	}

	/// <summary>
	/// クローズポップアップ.
	/// </summary>
	public override void OnClosePopup()
	{
	}

	/// <summary>
	/// とじるボタンクリック.
	/// </summary>
	public void OnClickCancel()
	{
		// 親になるポップアップをクローズする.
		if( this.popupParent != null )
		{
			// Cancel notifies the parent through OnCancelPopup, while the return button uses
			// OnClosePopup; both then remove this scene by its own id.
			this.popupParent.OnCancelPopup();
		}
		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	/// <summary>
	/// 戻るボタンクリック.
	/// </summary>
	public void OnClickReturn()
	{
		// 親になるポップアップをクローズする.
		if( this.popupParent != null )
		{
			this.popupParent.OnClosePopup();
		}
		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	/// <summary>
	/// ソートメニューの発動.
	/// </summary>
	public void OnClickSortMenu(){
		SortMenu.BootParam bootParam = new SortMenu.BootParam();
		// The sort menu reports back through OnSelectedSort, which also removes the sort menu
		// scene.
		bootParam.onSelected = OnSelectedSort;
		bootParam.initStatus = sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, bootParam);
	}

	/// <summary>
	/// レアリティフィルターでの値変更.
	/// </summary>
	public void OnValueChange() {
		bool change = false;
		foreach(var toggle in toggles) {
			// Each toggle's GameObject name must parse as an integer, which is matched against
			// each character's attr.
			int key = int.Parse(toggle.name);
			if( toggle.value ) {
				if( !filters.Contains(key) ) {
					filters.Add(key);
					change = true;
				}
			}  else {
				if( filters.Contains(key) ) {
					filters.Remove(key);
					change = true;
				}
			}
		}
		// Re-sorts only when the toggle states differ from the stored filter list.
		if( change ){
			OnSelectedSort(sortStatus);
		}
	}

	/// <summary>
	/// ソートメニュー設定完了時のコールバック.
	/// </summary>
	/// <param name="result">ソートメニュー設定情報.</param>
	public void OnSelectedSort(SortMenu.Result result){
		// A null result only closes the sort menu and leaves the list unchanged.
		if( result != null )
		{
			// ソート種別が未指定なら前回のソート状態を使う.
			if (result.sortType == SortMenu.TYPE.NONE)
			{
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}
			
			this.listData.SortCharacter( result );

			this.scrollIcon.ClearAll();
			
			// Rebuilt from the current toggle values; an empty set means no filtering, so every
			// character is shown.
			List<int> filters = new List<int>();
			foreach(var toggle in toggles) {
				if( toggle.value ) {
					filters.Add(int.Parse(toggle.name));
				}
			}

			// ソート結果をスクロールに設定.
			foreach( CharacterListData.Char charData in this.listData.charList )
			{
				if( filters.Count == 0 || filters.Contains(charData.attr) ) {
					// The secondary text under each icon follows the current sort type.
					charData.sortDispParam = charData.getSecondName( result.sortType );
					this.scrollIcon.AddIconData( charData );
				}
			}

			// The scroll is reset and set up with numCacheItem cached icons that share the icon
			// asset.
			this.scrollIcon.scrollContent.ResetAll();
			this.scrollIcon.Setup( this.numCacheItem, this.iconAsset, 0 );
			this.scrollIcon.onSelect = this.OnSelect;
			this.scrollIcon.ResetPosition();

			// ソート状態を保持.
			this.sortStatus = result;
			
			// 一つ前のソート状態を保持.
            this.beforeSortType	= result.sortType;
			
			this.sortButtonLabel.text = SortMenu.Utility.getSortString( result );
			
			// Saved after each applied sort under scene-specific keys, so the next LoadSortParam
			// restores it.
			this.SaveSortParam();
		}

		// ソートメニューのウィンドウを閉じる
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
