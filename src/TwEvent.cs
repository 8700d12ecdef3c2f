/*
 * Shows a scene of time-limited events: a horizontal row of tabs, one per event, and a page area
 * whose contents depend on each event's category. On scene start it requests the event list and
 * the shop lineup, parses them into dictionaries, queues one asset bundle per event on the shared
 * loader, and builds the tabs only once loading completes. Choosing a tab stores the event in
 * m_CurrEventID, clears the page grid and runs the builder picked by category; every later page
 * method reads the event through that field. Claiming a reward, a daily stamina or a shop item
 * sends a server request whose response updates the event's claim table, writes the struct back
 * into m_Events and refreshes the affected row or page, with a loading overlay shown meanwhile.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class TwEvent : MonoBehaviour {
	#region Nested
	/// <summary>
	/// Category codes as sent by the server in 'category'; numbering starts at 1, so a code minus
	/// one is its slot in m_PageInitMethod and m_PageUpdateMethod, e.g. EVT_SHOP_TOTAL (3) uses
	/// slot 2.
	/// </summary>
	private enum TwEventCategory : int
	{
		// なんでもできます
		EVT_PAGE_ONLY = 1,
		// Event before: ストーン累計比較型
		// Event after: スタミナ累計比較型
		EVT_STAMINA_TOTAL,
		// Event before: 期間中ショップ購入累計型
		// Event after: 期間中ショップ購入累計型
		EVT_SHOP_TOTAL,
		// 期間中ドロップ累計コイン型
		EVT_COIN_DROP_TOTAL,
		// Event before: 期間中ショップ購入指定型
		// Event after: 期間中ショップ購入指定アイテム型
		EVT_SPECIFIED_SHOP_ITEM,
		// 初回購入記念型
		EVT_FIRST_PURCHASE,
		// デイリーログインスタミナ型
		EVT_DAILY_STAMINA,
		// アイテムショップ型
		EVT_ITEM_SHOP,
	}

	// イベント
	private struct TwEventData
	{
		/// <summary>
		/// Server key of the event; also the suffix of its asset bundle path 'tw_event/&lt;id&gt;'
		/// and the value stored in m_SortedEvent.
		/// </summary>
		public int					m_ID;				// ID
		public string				m_Title;			// タイトル
		/// <summary>
		/// Raw category code compared against TwEventCategory values; it decides which parsing
		/// branch fills the rewards and which page builder runs.
		/// </summary>
		public int					m_Category;			// 報酬カテゴリ
		/// <summary>
		/// Stays at DateTime.MinValue when the server sends an empty string.
		/// </summary>
		public DateTime				m_StartDate;		// 開催日時
		public DateTime				m_EndDate;			// 終了日時
		/// <summary>
		/// Ascending key for tab order; List.Sort is unstable, so equal values have no fixed order.
		/// </summary>
		public int					m_Sort;				// タブの並び順
		/// <summary>
		/// Keys of m_Records in ascending numeric order; in the progress pages each key is also the
		/// threshold compared with m_CurrRecord.
		/// </summary>
		public List<int>			m_SortedRecord;		// Recordの並び順
		public Dictionary<int, TwEventItemData>		m_Records;		// 項目リスト
		/// <summary>
		/// Filled only for EVT_DAILY_STAMINA events, in which case m_Records and m_SortedRecord
		/// stay empty.
		/// </summary>
		public Dictionary<int, TwStaminaData>		m_Staminas;		// スタミナイベントの項目リスト
		/// <summary>
		/// Progress value from 'record'; rows show it as 'progress/threshold' with progress capped
		/// at the threshold.
		/// </summary>
		public int					m_CurrRecord;		// イベント進行度
		/// <summary>
		/// Per record key: true when the server sent "0" in record_get, meaning the reward can be
		/// claimed now; set to false after a successful claim. A missing key is read differently
		/// per page: threshold not reached, or a prompt to visit the shop.
		/// </summary>
		public Dictionary<int, bool>m_CurrValid;		// 有効なRecordのリスト
	}

	// イベント項目構造
	private struct TwEventItemData
	{
		public string				m_Name;				// 項目名
		public string				m_Info;				// 項目情報（～ストーンくれるイベント みたいなラベル）
		/// <summary>
		/// Passed to setAnnounce together with the icon's announce flag.
		/// </summary>
		public string				m_SetID;			// アイテムセットID
		/// <summary>
		/// Built from the reward's 'icon' dictionary with the shared icon loader.
		/// </summary>
		public BonusData.Item		m_IconData;			// アイコン情報
	}

	// スタミナを回復する項目情報
	private struct TwStaminaData
	{
		/// <summary>
		/// Key from the rewards dictionary; also the key into m_CurrValid and the value sent as
		/// record_id.
		/// </summary>
		public int				m_ID;				// Record
		/// <summary>
		/// Only hour and minute are used; the date part is replaced by today's date when the window
		/// is checked.
		/// </summary>
		public DateTime			m_StartTime;		// 開始時間
		public DateTime			m_EndTime;			// 終了時間
		/// <summary>
		/// Stone cost shown and compared with the player's coin when the window has passed and the
		/// stamina is bought instead.
		/// </summary>
		public int				m_StoneIfRequired;	// スタミナ回復に必要なストーン
		public int				m_Stamina;			// スタミナ回復量
	}
	#endregion
	#region Fields
	/// <summary>
	/// Page builders indexed by category code minus one; each reads m_CurrEventID and fills
	/// m_PageScrollGrid.
	/// </summary>
	private System.Action[]						m_PageInitMethod;
	/// <summary>
	/// Post-claim refreshers indexed the same way, receiving the record key and the row object;
	/// slots 0, 6 and 7 stay null and pageEventGetReward skips them.
	/// </summary>
	private System.Action<int, GameObject>[]	m_PageUpdateMethod;

	// 公開プレハブ
	[SerializeField] private GameObject			m_UIRoot;				// UIルートプレハブ
	/// <summary>
	/// Shows the selected event's title, set each time a page is built.
	/// </summary>
	[SerializeField] private UILabel			m_Title;				// イベントタイトル
	/// <summary>
	/// Shared bundle loader: event pages are queued under 'tw_event/&lt;id&gt;', and its onLoad
	/// callback is swapped between the first build and the shop reload.
	/// </summary>
	[SerializeField] private AssetBundleLoader	m_Loader;				// イベント解禁画像
	/// <summary>
	/// Wraps m_Loader for the icon images used by reward rows and shop items.
	/// </summary>
	private BonusData.Loaders					m_IconLoader;			// アイコンロード
	[SerializeField] private TwEventDailyStaminaPurchase	m_StaminaPurchasePopup;	// スタミナ購入ポップアップ

	// 公開プレハブ：アイコン行
	[SerializeField] private GameObject			m_IconPrefab;			// イベントアイコンのプレハブ
	[SerializeField] private UIScrollView		m_IconScrollView;		// アイコン側のスクロールビュー
	[SerializeField] private UIGrid				m_IconScrollGrid;		// アイコン側のグリッド

	// 公開プレハブ：ページ行（フリック動作）
	[SerializeField] private UIScrollView		m_PageScrollView;		// ページ側のスクロールビュー
	[SerializeField] private UIGrid				m_PageScrollGrid;		// ページ側のグリッド

	// 公開prefab：ページ内容
	[SerializeField] private GameObject			m_EventRewardPrefab;	// ページに積み上がるイベント報酬画像
	[SerializeField] private GameObject			m_ShopTotalPrefab;		// ごちゃ系イベントで使われるShopItemリスト
	[SerializeField] private GameObject			m_DailyStaminaPrefab;	// ログインストーンイベントスタミナアイテム

	// ユーザー情報
	private NoticeNumPrefab						m_PresentCountNotice;	// プレゼントボックス通知

	#region ItemShop
	/// <summary>
	/// アイテムショップデータ
	/// </summary>
	private List<ShopData.LineupItem>			m_LineupData;
	/// <summary>
	/// Description text from 'desc_label', handed to every item shop row.
	/// </summary>
	private string								m_ItemShopDescLabel;
	[SerializeField] private GameObject			m_ItemShopPrefab;
	#endregion
	[SerializeField] private ImageLoader	m_ImageLoader;

	#region ShopCommon
	/// <summary>
	/// アイテム購入共通
	/// </summary>
	[SerializeField] private GameObject			m_PopupRoot;
	/// <summary>
	/// The popup currently shown under m_PopupRoot, or null; showPopup hides it before showing
	/// another, so only one is active.
	/// </summary>
	private GameObject							m_CurrentPopup;

	/// <summary>
	/// 購入確認ダイアログ
	/// </summary>
	[SerializeField] private ShopConfirmPopup	m_ConfirmPopup;

	/// <summary>
	/// 組み合わせアイテム購入確認ダイアログ
	/// </summary>
	[SerializeField] private ShopConfirmPopup	m_ConfirmSetPopup;

	/// <summary>
	/// 購入結果ダイアログ
	/// </summary>
	[SerializeField] private ShopResultPopup	m_ResultPopup;
	#endregion

	// イベント情報
	private Dictionary<int, TwEventData>		m_Events			= new Dictionary<int, TwEventData>();	// イベントリスト
	/// <summary>
	/// Event ids in tab order; an index into this list is also the child index of the matching icon
	/// in m_IconScrollGrid, because the tabs are added in this order.
	/// </summary>
	private List<int>							m_SortedEvent		= new List<int>();						// イベントの並び順

	#endregion

	#region UnityMethod
	/// <summary>
	/// Hides the UI until assets are loaded, then builds the category dispatch tables.
	/// </summary>
	private void Awake()
	{
		m_UIRoot.gameObject.SetActive	(false);
		m_IconLoader					= new BonusData.Loaders(m_Loader);

		// Both arrays get one slot per enum member (eight), so a server code from 1 to 8 minus one
		// is in range.
		int totalPageCount				= Enum.GetValues(	typeof(TwEventCategory)).Length;
		int totalPageUpdate				= Enum.GetValues(	typeof(TwEventCategory)).Length;
		m_PageInitMethod				= new System.Action[	totalPageCount];
		m_PageUpdateMethod				= new System.Action<int, GameObject>[	totalPageUpdate];

		// Slot order must follow the enum: slot n serves category n+1.
		m_PageInitMethod[0]				= initPageOnlyEvent;
		m_PageInitMethod[1]				= initStaminaTotalEvent;
		m_PageInitMethod[2]				= initShopTotalEvent;
		m_PageInitMethod[3]				= initTotalCoinDropEvent;
		m_PageInitMethod[4]				= initSpecifiedPurchaseEvent;
		m_PageInitMethod[5]				= initFirstPurchaseEvent;
		m_PageInitMethod[6]				= initDailyStamina;
		m_PageInitMethod[7]				= initItemShop;

		// Page-only, daily stamina and item shop leave their slots null: daily stamina updates its
		// row inside getDailyStaminReward and the item shop reloads through onReceiveShopTrade.
		m_PageUpdateMethod[1]			= updateStaminaTotalEvent;
		m_PageUpdateMethod[2]			= updateShopTotalEvent;
		m_PageUpdateMethod[3]			= updateTotalCoinDropEvent;
		m_PageUpdateMethod[4]			= updateSpecifiedPurchaseEvent;
		m_PageUpdateMethod[5]			= updateFirstPurchaseEvent;
	}

	// Use this for initialization
	private void Start () {

	}

	/// <summary>
	/// 起動時 from SceneManager
	/// </summary>
	/// <param name="param"></param>
	private void OnStartScene( object param ) {
		// Present box badge; pageEventGetReward adds each claimed count to it. The 'as' cast
		// yields null for any other parameter type.
		m_PresentCountNotice		= param as NoticeNumPrefab;

		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		// Fetches all events and the shop lineup in one call; the response continues in
		// onRecieveTwEvent.
		request.url						= "copsmelled/top/";
		request.onRecieveResponse		+= onRecieveTwEvent;
		request.isLoading				= false;
		// The overlay shown next stays up until onLoadAsset hides it after the bundles finish.
		ProtocolManager.RawRequest( request );

		// ローディングを表示
		MonoSingleton< SceneManager >.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	// Update is called once per frame
	private void Update () {
	}
	#endregion

	#region PublicMethod
	public void onCloseButtonClicked() {
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.TwEvent );
	}
	#endregion PublicMethod

	#region PrivateMethod
	// 共通情報；イベント情報と抽選候補アイテム情報の取得
	private void onRecieveTwEvent( ProtocolService.ProtocolServiceBase a_Response ) {
		// Parses events and shop lineup from the same response before any asset load starts.
		IDictionary<string, object> param = a_Response.responseObject.param;

		// リソース読み込みクリア
		m_Loader.Clear();
		// Jsonを用意
		parseTwEventJson( param["events"] as Dictionary<string, object> );
		// Lineup icon URLs are rewritten with the format string sent alongside.
		parseLineupJson( param["shopdata"] as object[], param["icon_url_format"].ToString() );
		m_ItemShopDescLabel			= param["desc_label"].ToString();

		// リソース読み込み開始
		EventDelegate.Set( m_Loader.onLoad, onLoadAsset );
		m_Loader.Load( true );
	}

	// 共通情報；リソース読み込み完了処理
	private void onLoadAsset() {
		// Tabs are built only now, after every event bundle is loaded, because opening the first
		// tab may read its page asset from m_Loader.
		initIconScrollView();

		// The first tab in sort order opens by default; with no events, no tab is opened.
		if( m_SortedEvent.Count > 0 ) { doEventPageRequest( 0 ); }

		m_UIRoot.SetActive( true );
		MonoSingleton< SceneManager >.instance.HideLoading( 0.0f, false );
	}

	// Jsonを用意（イベント）
	private void parseTwEventJson( Dictionary<string, object> a_Src ) {
		// One bundle path per event is queued on m_Loader; keys must parse as int or int.Parse
		// throws.
		foreach( KeyValuePair<string, object> evtEntry in a_Src ) {
			m_Loader.Add( "tw_event/" + evtEntry.Key );

			Dictionary<string, object> evt			= evtEntry.Value as Dictionary<string, object>;

			TwEventData evtData						= new TwEventData();
			int eventID								= int.Parse( evtEntry.Key );
			evtData.m_ID							= eventID;
			evtData.m_Title							= evt["title"].ToString();
			evtData.m_Category						= int.Parse( evt["category"].ToString() );
			// Dates are optional: an empty string leaves the field at its default.
			if( evt["start_date"].ToString().Length != 0 ) { evtData.m_StartDate = DateTime.Parse( evt["start_date"].ToString() ); }
			if( evt["end_date"].ToString().Length != 0 ) { evtData.m_EndDate = DateTime.Parse( evt["end_date"].ToString() ); }
			evtData.m_Sort							= int.Parse( evt["sort"].ToString() );
			evtData.m_Records						= new Dictionary<int, TwEventItemData>();
			evtData.m_Staminas						= new Dictionary<int, TwStaminaData>();
			evtData.m_SortedRecord					= new List<int>();

			// 有効イベントカウント
			evtData.m_CurrRecord					= int.Parse( evt["record"].ToString() );
			evtData.m_CurrValid						= new Dictionary<int, bool>();
			IDictionary<string, object> validRecord = evt["record_get"] as IDictionary<string, object>;
			foreach( KeyValuePair<string, object> curEntry in validRecord ) {
				// Only the string "0" maps to true (claimable); any other value is stored as
				// false.
				evtData.m_CurrValid.Add( int.Parse( curEntry.Key ), curEntry.Value.ToString() == "0" );
			}

			// 報酬カテゴリによって取得できる変数が違う WARNING:気をつけて！！
			Dictionary<string, object> rewards		= evt["rewards"] as Dictionary<string, object>;
			// Daily stamina events keep time windows in m_Staminas; every other category keeps
			// reward rows in m_Records.
			if( evtData.m_Category == (int)TwEventCategory.EVT_DAILY_STAMINA ) {
				foreach( KeyValuePair<string, object> stamEntry in rewards ) {
					Dictionary<string, object> stamina	= stamEntry.Value as Dictionary<string, object>;

					TwStaminaData staData				= new TwStaminaData();
					staData.m_ID						= int.Parse( stamEntry.Key );
					staData.m_StartTime					= DateTime.Parse( stamina["start_time"].ToString() );
					staData.m_EndTime					= DateTime.Parse( stamina["end_time"].ToString() );
					staData.m_StoneIfRequired			= int.Parse( stamina["stone_if_req"].ToString() );
					staData.m_Stamina					= int.Parse( stamina["stamina"].ToString() );

					evtData.m_Staminas.Add( staData.m_ID, staData );
				}
			} else {
				foreach( KeyValuePair<string, object> recEntry in rewards ) {
					Dictionary<string, object> reward	= recEntry.Value as Dictionary<string, object>;

					int recordID						= int.Parse( recEntry.Key );
					TwEventItemData recData				= new TwEventItemData();
					recData.m_Name						= reward["name"].ToString();
					recData.m_Info						= reward["info"].ToString();
					recData.m_SetID						= reward["set_id"].ToString();
					recData.m_IconData					= new BonusData.Item( m_IconLoader, reward["icon"] as IDictionary<string, object> );

					// 並び替え
					evtData.m_Records.Add( recordID, recData );
					evtData.m_SortedRecord.Add( recordID );
					// Re-sorted after each insert so the list stays ascending; keys arriving as
					// 500, 100, 300 end as 100, 300, 500.
					evtData.m_SortedRecord.Sort(( int a_First, int a_Second )=> {
						return a_First - a_Second;
					} );
				}
			}

			m_SortedEvent.Add( eventID );
			m_Events.Add( eventID, evtData );
		}

		// Orders tabs by m_Sort ascending: sort values 3, 1, 2 for events A, B, C give tabs B, C,
		// A.
		m_SortedEvent.Sort(( int a_First, int a_Second )=> {
			return m_Events[a_First].m_Sort - m_Events[a_Second].m_Sort;
		} );
	}

	// Jsonを用意（有償アイテム、組み合わせアイテム）
	private void parseLineupJson(object[] a_Items, string a_IconUrl) {
		// Rebuilt from scratch on each call, so a trade response replaces the whole lineup.
		m_LineupData = new List<ShopData.LineupItem>();
		foreach( object item in a_Items ) {
			m_LineupData.Add( new ShopData.LineupItem( m_IconLoader, item as IDictionary<string, object>, ShopData.SHOPTYPE.ITEM ) );
		}

		// アイコンのURLセットを更新する
		m_LineupData			= m_LineupData.Select( s => {
			s.ResetIconUrl( a_IconUrl );
			return s;
		} ).ToList();
	}
	#endregion Private

	#region Icon
	private void initIconScrollView() {
		for( int i = 0; i < m_SortedEvent.Count; i++ ) {
			// The loop index becomes the tab's real index, later used both to find the event and
			// to find this icon child.
			GameObject instance		= NGUITools.AddChild( m_IconScrollGrid.gameObject, m_IconPrefab );
			initIconScrollViewItem( instance, 0, i );
		}

		// これが無いと最初の項目が左端にこない
		m_IconScrollView.ResetPosition();
		// Asks the grid to lay out the new children on its next update.
		m_IconScrollGrid.repositionNow	= true;
	}

	private void initIconScrollViewItem( GameObject a_Obj, int a_WarpID, int a_RealIdx ) {
		// Negative indexes are ignored.
		if( a_RealIdx < 0 ) { return; }

		int evtID										= m_SortedEvent[a_RealIdx];
		TwEventData evtData								= m_Events[evtID];

		TwEventIcon iconUI								= a_Obj.GetComponent<TwEventIcon>();
		// Every tab starts unselected; doEventPageRequest highlights the chosen one.
		iconUI.setupIcon(	a_RealIdx, false	);
		iconUI.setupText(	evtData.m_Title		);

		// Badge count is the number of records still claimable, e.g. record_get {100:"0", 200:"1",
		// 300:"0"} gives 2.
		int validCount									= 0;
		foreach( KeyValuePair<int, bool> subItem in evtData.m_CurrValid ) {
			if( subItem.Value ) { validCount++; }
		}
		iconUI.setupNoticeNum( validCount );

		// 決定ボタンの実装
		Commons.LongTap tapObserver						= a_Obj.GetComponent<Commons.LongTap>();
		// Bound by method name with a_RealIdx as the single argument, so doEventPageRequest must
		// keep exactly one int parameter.
		EventDelegate eventSwitch						= new EventDelegate( this, "doEventPageRequest" );
		eventSwitch.parameters[0].value					= a_RealIdx;
		// Clearing first keeps a single handler per icon if the object is set up again.
		tapObserver.onTap.Clear();
		tapObserver.onTap.Add( eventSwitch );

		// 実際に動かす裏面を持ってくる -> cs_もう1つの勝手に作られたやつ
		UIDragScrollView dragProxy			= a_Obj.GetComponent<UIDragScrollView>();
		// Drags that start on the icon scroll the icon row.
		dragProxy.scrollView				= m_IconScrollView;
	}

	// Eventタブの表示領域を決定した時に呼ばれる
	private void doEventPageRequest( int a_EventIdx ) {
		// Tapping the tab that is already open does nothing.
		int evtID				= m_SortedEvent[a_EventIdx];
		if( evtID == m_CurrEventID ) { return; }

		// 以前の表示を解除する
		if( m_CurrEventID != -1 ) {
			// 過去の表示解除を探す
			for( int i = 0; i < m_SortedEvent.Count; i++ ) {
				// Linear search for the previous event's tab index, which is also the child index
				// whose highlight is removed.
				if( m_SortedEvent[i] == m_CurrEventID ) {
					TwEventIcon prevIcon	= m_IconScrollGrid.transform.GetChild(i).GetComponent<TwEventIcon>();
					prevIcon.setupIcon(		i, false	);
					break;
				}
			}
		}

		// 今回の表示を更新する
		TwEventIcon iconUI							= m_IconScrollGrid.transform.GetChild( a_EventIdx ).GetComponent<TwEventIcon>();
		iconUI.setupIcon(							a_EventIdx, true	);
		// Must be set before initEventPageView, which reads the event through m_CurrEventID rather
		// than the index.
		m_CurrEventID								= evtID;


		initEventPageView( a_EventIdx );
	}

	private int m_CurrEventID					= -1;
	#endregion Icon

	#region Page
	private void initEventPageView( int a_EventIdx ) {
		// Old rows are destroyed first, so each call rebuilds the page completely.
		NGUITools.DestroyChildren( m_PageScrollGrid.transform );

		TwEventData evtData				= m_Events[m_CurrEventID];
		m_Title.text					= evtData.m_Title;

		// Category code minus one picks the builder, e.g. category 7 runs initDailyStamina; a code
		// outside 1 to 8 throws IndexOutOfRangeException.
		m_PageInitMethod[evtData.m_Category - 1].Invoke();

		m_PageScrollView.ResetPosition();
		m_PageScrollGrid.repositionNow	= true;
	}

	// Page1:ページ内容だけのイベント
	private void initPageOnlyEvent() {
		// Page asset named 'page' from this event's bundle; the grid's cell height is taken from
		// its sprite so the single cell fits it.
		string evtPageKey			= "tw_event/" + m_CurrEventID.ToString();
		GameObject asset			= m_Loader.LoadObject( evtPageKey, "page" ) as GameObject;
		m_PageScrollGrid.cellHeight	= asset.GetComponent<UISprite>().localSize.y;

		GameObject instance			= NGUITools.AddChild( m_PageScrollGrid.gameObject, asset );
		UIDragScrollView dragProxy	= instance.GetComponent<UIDragScrollView>();
		// A drag proxy and collider are added when the asset lacks them, so the page can be
		// flicked.
		if( null == dragProxy ) { dragProxy = instance.AddComponent<UIDragScrollView>(); }
		dragProxy.scrollView		= m_PageScrollView;

		BoxCollider boxCol			= instance.GetComponent<BoxCollider>();
		if( null == boxCol ) { boxCol = instance.AddComponent<BoxCollider>(); }
		// The collider spans exactly one grid cell.
		boxCol.size					= new Vector3( m_PageScrollGrid.cellWidth, m_PageScrollGrid.cellHeight, 0 );
	}

	// Page2:スタミナ累計比較型
	private void initStaminaTotalEvent() {
		TwEventData evtData				= m_Events[m_CurrEventID];
		// Rows use the reward prefab's height as the cell height.
		m_PageScrollGrid.cellHeight		= m_EventRewardPrefab.GetComponent<UIWidget>().localSize.y;

		for( int i = 0; i < evtData.m_SortedRecord.Count; i++ ) {
			int recID					= evtData.m_SortedRecord[i];
			bool recEnabled				= false;
			// Rows are skipped only when the record is listed and already claimed; unlisted
			// records still appear, disabled while below their threshold.
			if( !evtData.m_CurrValid.TryGetValue( recID, out recEnabled ) || recEnabled ) {
				GameObject instance			= NGUITools.AddChild( m_PageScrollGrid.gameObject, m_EventRewardPrefab );
				// Passes the index into m_SortedRecord, not the record key.
				initStaminaTotalEventItem( instance, 0, i );
			}
		}
	}

	// Page2:スタミナ累計比較型 １行
	// WARNING: a_RealIdxはm_SortedRecordに対してのインデックス
	private void initStaminaTotalEventItem( GameObject a_Obj, int a_WarpID, int a_RealIdx ) {
		TwEventData evtData						= m_Events[m_CurrEventID];

		EventDelegate earnEvent					= new EventDelegate( this, "pageEventGetReward" );
		// The record key and the row object become pageEventGetReward's two arguments, so a
		// successful claim can destroy this row.
		earnEvent.parameters[0].value			= m_Events[m_CurrEventID].m_SortedRecord[a_RealIdx];
		earnEvent.parameters[1].obj				= a_Obj;	// プレファブを渡しておく

		TwEventGeneralReward rewardPanel		= a_Obj.GetComponent<TwEventGeneralReward>();
		int recID								= evtData.m_SortedRecord[a_RealIdx];
		// With m_CurrRecord 350, record 500 shows '350/500' and record 300 shows '300/300'.
		int curVal								= Math.Min( evtData.m_CurrRecord, recID );
		string counts							= String.Format( "{0}/{1}", curVal, recID );
		TwEventItemData recData					= evtData.m_Records[recID];

		rewardPanel.setEarnEvent(						earnEvent					);
		rewardPanel.setLabels(							recData.m_Name, recData.m_Info, counts	);
		rewardPanel.setIcon(							m_IconLoader, recData.m_IconData, 0		);
		rewardPanel.setAnnounce(						recData.m_IconData.announce_flg, recData.m_SetID	);

		bool validCur						= false;
		// Listed records use their claimable flag directly; unlisted ones are enabled once
		// progress reaches the threshold, so 350 enables 300 but not 500.
		if( !evtData.m_CurrValid.TryGetValue( recID, out validCur ) ) {
			validCur						= evtData.m_CurrRecord >= recID;	// 取りなよ
		}
		rewardPanel.setRewardEnable(					validCur					? TwEventGeneralReward.EarnBtnState.ENABLE : TwEventGeneralReward.EarnBtnState.DISABLE	);
	}

	// Page2or4:報酬受け取り後、情報を更新する
	private void updateStaminaTotalEvent( int a_Record, GameObject a_Obj ) {
		// After a claim the row is removed and the grid closes the gap.
		Destroy( a_Obj );
		m_PageScrollGrid.Reposition();
	}

	// Page3:期間中ショップ購入累計型
	private void initShopTotalEvent() {
		TwEventData evtData				= m_Events[m_CurrEventID];

		// 格子状領域元
		string evtPageKey				= "tw_event/" + m_CurrEventID.ToString();
		GameObject asset				= m_Loader.LoadObject( evtPageKey, "page" ) as GameObject;
		m_PageScrollGrid.cellHeight		= asset.GetComponent<UISprite>().localSize.y;
		// The page asset becomes the single grid cell; the shop total panel is placed inside it.
		GameObject metaPage				= NGUITools.AddChild( m_PageScrollGrid.gameObject, asset );

		// 格子状領域：格子状項目
		GameObject instance				= (GameObject)Instantiate( m_ShopTotalPrefab );
		// Parented by hand rather than with AddChild, so scale and position are set explicitly.
		instance.transform.parent		= metaPage.transform;
		instance.transform.localScale	= Vector3.one;
		// Offset half a cell below the page's origin.
		instance.transform.localPosition = new Vector3( 0, -0.5f * m_PageScrollGrid.cellHeight, 0 );

		TwEventTotalShop totalList		= instance.GetComponent<TwEventTotalShop>();
		// Receives progress and all thresholds; refreshShopTotalPanel then picks the one reward
		// shown.
		totalList.setProgress(			evtData.m_CurrRecord, evtData.m_SortedRecord	);
		refreshShopTotalPanel(			instance														);
	}

	// Event2or4:期間中ショップ購入累計型
	private void updateShopTotalEvent( int a_Record, GameObject a_Obj ) {
		TwEventData evtData				= m_Events[m_CurrEventID];
		// TwEventData is a struct, so the edited copy has to be stored back into m_Events.
		evtData.m_CurrValid[a_Record]	= false;		// 禁止してあげる
		m_Events[m_CurrEventID]			= evtData;

		// a_Obj is the panel built in initShopTotalEvent, passed through pageEventGetReward.
		refreshShopTotalPanel( a_Obj );
	}

	// 最上部にシリーズ累計報酬を吶喊で切り替える
	private void refreshShopTotalPanel( GameObject a_Obj ) {
		TwEventTotalShop totalPanel		= a_Obj.GetComponent<TwEventTotalShop>();
		TwEventData evtData				= m_Events[m_CurrEventID];
		EventDelegate setEvent			= null;
		int getableRecord				= 0;

		// Walks thresholds ascending and stops at the first record not yet claimed: a claimable
		// one offers the claim, an unlisted one sends the player to the shop.
		for( int i = 0; i < evtData.m_SortedRecord.Count; i++ ) {
			int recID							= evtData.m_SortedRecord[i];
			bool usedThisTime					= false;
			if( evtData.m_CurrValid.TryGetValue( recID, out usedThisTime ) ) {
				// Already-claimed records are skipped.
				if( !usedThisTime ) { continue; }

				// Thresholds 1000, 3000, 5000 with record_get {1000:"1", 3000:"0"} stop here at
				// 3000 with a claim button.
				getableRecord					= recID;
				setEvent						= new EventDelegate( this, "pageEventGetReward" );
				setEvent.parameters[0].value	= recID;
				setEvent.parameters[1].obj		= a_Obj;
				totalPanel.setRewardEnable(		TwEventGeneralReward.EarnBtnState.ENABLE );
				break;
			} else {
				// Reaching an unlisted threshold points the button at the shop scene; the labels
				// still describe that reward.
				getableRecord					= recID;
				setEvent						= new EventDelegate( this, "pageEventSwitchToPurchasePage" );
				totalPanel.setRewardEnable(		TwEventGeneralReward.EarnBtnState.GOTO_SHOP	);
				break;
			}
		}

		// 使える報酬が無くなった時は非表示にしてしまうUI
		if( null == setEvent ) {
			// Reached when every listed record is claimed or there are no records: the panel is
			// blanked and disabled.
			totalPanel.setLabels(			string.Empty, string.Empty, string.Empty	);
			totalPanel.setRewardEnable(		TwEventGeneralReward.EarnBtnState.DISABLE	);
		} else {
			TwEventItemData recData			= evtData.m_Records[getableRecord];
			totalPanel.setEarnEvent(		setEvent															);
			// Progress is capped at the chosen threshold, as in the list pages.
			totalPanel.setLabels(			recData.m_Name, recData.m_Info, String.Format( "{0}/{1}", Math.Min( evtData.m_CurrRecord, getableRecord ), getableRecord ) );
			totalPanel.setIcon(				m_IconLoader, recData.m_IconData, 0									);
			totalPanel.setAnnounce(			recData.m_IconData.announce_flg, recData.m_SetID					);
		}
	}

	// Page4:期間中ドロップ累計コイン型
	private void initTotalCoinDropEvent() {
		TwEventData evtData				= m_Events[m_CurrEventID];
		// Same row layout and filtering as the stamina total page.
		m_PageScrollGrid.cellHeight		= m_EventRewardPrefab.GetComponent<UIWidget>().localSize.y;

		// Page2とレイアウトは同じで、使い回し
		for( int i = 0; i < evtData.m_SortedRecord.Count; i++ ) {
			int recID					= evtData.m_SortedRecord[i];
			bool recEnabled				= false;
			if( !evtData.m_CurrValid.TryGetValue( recID, out recEnabled ) || recEnabled ) {
				GameObject instance			= NGUITools.AddChild( m_PageScrollGrid.gameObject, m_EventRewardPrefab );
				// Again the index into m_SortedRecord is passed, not the key.
				initTotalCoinDropEventItem( instance, 0, i );
			}
		}
	}

	// Page2:スタミナ累計比較型 １行
	// WARNING: データとの対応付けに使う変数 a_RealIdx は判定配列m_SortedRecordに対してのインデックス
	private void initTotalCoinDropEventItem( GameObject a_Obj, int a_WarpID, int a_RealIdx ) {
		TwEventData evtData						= m_Events[m_CurrEventID];

		EventDelegate earnEvent					= new EventDelegate( this, "pageEventGetReward" );
		earnEvent.parameters[0].value			= m_Events[m_CurrEventID].m_SortedRecord[a_RealIdx];
		earnEvent.parameters[1].obj				= a_Obj;	// プレファブを渡しておく

		TwEventGeneralReward rewardPanel		= a_Obj.GetComponent<TwEventGeneralReward>();
		int recID								= evtData.m_SortedRecord[a_RealIdx];
		int curVal								= Math.Min( evtData.m_CurrRecord, recID );
		string counts							= String.Format( "{0}/{1}", curVal, recID );
		TwEventItemData recData					= evtData.m_Records[recID];

		rewardPanel.setEarnEvent(						earnEvent					);
		rewardPanel.setLabels(							recData.m_Name, recData.m_Info, counts	);
		rewardPanel.setIcon(							m_IconLoader, recData.m_IconData, 0		);
		rewardPanel.setAnnounce(						recData.m_IconData.announce_flg, recData.m_SetID	);

		bool validCur						= false;
		if( !evtData.m_CurrValid.TryGetValue( recID, out validCur ) ) {
			// Unlisted records fall back to comparing progress with the threshold.
			validCur						= evtData.m_CurrRecord >= recID;	// 取りなよ
		}
		rewardPanel.setRewardEnable(					validCur					? TwEventGeneralReward.EarnBtnState.ENABLE : TwEventGeneralReward.EarnBtnState.DISABLE	);
	}

	// Page2or4:報酬受け取り後、情報を更新する
	private void updateTotalCoinDropEvent( int a_Record, GameObject a_Obj ) {
		// The claimed row is removed and the grid closes the gap.
		Destroy( a_Obj );
		m_PageScrollGrid.Reposition();
	}

	// Page4:期間中指定ショップ購入
	private void initSpecifiedPurchaseEvent() {
		TwEventData evtData				= m_Events[m_CurrEventID];
		m_PageScrollGrid.cellHeight		= m_EventRewardPrefab.GetComponent<UIWidget>().localSize.y;

		// Page2とレイアウトは同じで、使い回し
		for( int i = 0; i < evtData.m_SortedRecord.Count; i++ ) {
			int recID					= evtData.m_SortedRecord[i];
			bool recEnabled				= false;
			// Claimed records get no row; the remaining ones are sorted ascending by key.
			if( !evtData.m_CurrValid.TryGetValue( recID, out recEnabled ) || recEnabled ) {
				GameObject instance			= NGUITools.AddChild( m_PageScrollGrid.gameObject, m_EventRewardPrefab );
				initSpecifiedPurchaseEventItem( instance, 0, i );
			}
		}
	}

	// Page4:期間中指定ショップ購入時、１行
	private void initSpecifiedPurchaseEventItem( GameObject a_Obj, int a_WarpID, int a_RealIdx ) {
		TwEventData evtData						= m_Events[m_CurrEventID];

		TwEventGeneralReward rewardPanel		= a_Obj.GetComponent<TwEventGeneralReward>();
		int recID								= evtData.m_SortedRecord[a_RealIdx];
		TwEventItemData recData					= evtData.m_Records[recID];

		// This type shows no progress count, so the third label is empty.
		rewardPanel.setLabels(							recData.m_Name, recData.m_Info, string.Empty	);
		rewardPanel.setIcon(							m_IconLoader, recData.m_IconData, 0				);
		rewardPanel.setAnnounce(						recData.m_IconData.announce_flg, recData.m_SetID	);

		bool validCur						= false;
		// Whether the key is listed decides the button; a listed key that reaches this point is
		// claimable because the caller dropped claimed ones.
		if( evtData.m_CurrValid.TryGetValue( recID, out validCur ) ) {
			EventDelegate earnEvent					= new EventDelegate( this, "pageEventGetReward" );
			earnEvent.parameters[0].value			= recID;
			earnEvent.parameters[1].obj				= a_Obj;	// プレファブを渡しておく

			rewardPanel.setRewardEnable(			TwEventGeneralReward.EarnBtnState.ENABLE	);
			rewardPanel.setEarnEvent(				earnEvent									);
		} else {
			// Unlisted records point the button at the shop scene instead of claiming.
			EventDelegate pageSwitchEvent			= new EventDelegate( this, "pageEventSwitchToPurchasePage"	);

			rewardPanel.setRewardEnable(			TwEventGeneralReward.EarnBtnState.GOTO_SHOP	);
			rewardPanel.setEarnEvent(				pageSwitchEvent								);
		}
	}

	// Page2or4:報酬受け取り後、情報を更新する
	private void updateSpecifiedPurchaseEvent( int a_Record, GameObject a_Obj ) {
		// The claimed row is removed and the grid closes the gap.
		Destroy( a_Obj );
		m_PageScrollGrid.Reposition();
	}

	// Page5:期間中初回購入型
	// WARNING:報酬は一度きり。初回にしか見れない。購入したら見れない。
	// WARNING:領域はPage1と同じで、使い回し
	private void initFirstPurchaseEvent() {

		// 背景
		string evtPageKey				= "tw_event/" + m_CurrEventID.ToString();
		GameObject asset				= m_Loader.LoadObject( evtPageKey, "page" ) as GameObject;
		m_PageScrollGrid.cellHeight		= asset.GetComponent<UISprite>().localSize.y;
		GameObject meta					= NGUITools.AddChild( m_PageScrollGrid.gameObject, asset );

		UIDragScrollView dragProxy		= meta.GetComponent<UIDragScrollView>();
		if( null == dragProxy ) { dragProxy = meta.AddComponent<UIDragScrollView>(); }
		dragProxy.scrollView			= m_PageScrollView;


		// 格子状領域：格子状項目
		GameObject instance				= (GameObject)Instantiate( m_EventRewardPrefab );
		instance.transform.parent		= meta.transform;
		instance.transform.localScale	= Vector3.one;
		// Vertical offset is half the height difference, e.g. a 200-high row in an 800-high cell
		// sits at -300.
		instance.transform.localPosition = new Vector3( 0, 0.5f * ( m_EventRewardPrefab.GetComponent<UIWidget>().localSize.y - m_PageScrollGrid.cellHeight ), 0 );
		// Page2とレイアウトは同じで、使い回し

		BoxCollider boxCol				= meta.GetComponent<BoxCollider>();
		if( null == boxCol ) { boxCol = meta.AddComponent<BoxCollider>(); }
		boxCol.size						= new Vector3( m_PageScrollGrid.cellWidth, m_PageScrollGrid.cellHeight, 0 );

		// Page4:期間中指定ショップ購入 １行
		TwEventData evtData						= m_Events[m_CurrEventID];
		TwEventGeneralReward rewardPanel		= instance.GetComponent<TwEventGeneralReward>();
		int recID								= 0;	// 仕様書Discussion#115407 : 常に1行目を使用すればいいので。
		// Record key 0 must exist in m_Records for this category, or the lookup throws.
		TwEventItemData recData					= evtData.m_Records[recID];

		rewardPanel.setLabels(							recData.m_Name, recData.m_Info, string.Empty	);
		rewardPanel.setIcon(							m_IconLoader, recData.m_IconData, 0				);
		rewardPanel.setAnnounce(						recData.m_IconData.announce_flg, recData.m_SetID	);

		bool validCur						= false;
		// Three outcomes for key 0: claimable gives a claim button, claimed gives a disabled
		// button, unlisted sends the player to the shop.
		if( evtData.m_CurrValid.TryGetValue( recID, out validCur ) ) {
			if( validCur ) {
				EventDelegate earnEvent					= new EventDelegate( this, "pageEventGetReward" );
				earnEvent.parameters[0].value			= 0;	// WARNING:初回報酬非表示で、データの現在報酬を取得済みにしておく
				earnEvent.parameters[1].obj				= instance;	// プレファブを渡しておく（消すので）

				rewardPanel.setEarnEvent(				earnEvent									);
				rewardPanel.setRewardEnable(			TwEventGeneralReward.EarnBtnState.ENABLE	);
			} else {
				rewardPanel.setRewardEnable(			TwEventGeneralReward.EarnBtnState.DISABLE	);
			}

		} else {
			EventDelegate pageSwitchEvent			= new EventDelegate( this, "pageEventSwitchToPurchasePage"	);

			rewardPanel.setEarnEvent(				pageSwitchEvent								);
			rewardPanel.setRewardEnable(			TwEventGeneralReward.EarnBtnState.GOTO_SHOP	);
		}
	}

	// Page5:報酬受け取り後、情報を更新する
	private void updateFirstPurchaseEvent( int a_Record, GameObject a_Obj ) {
		// The row stays on the page after a claim; only its button is disabled.
		TwEventGeneralReward rewardPanel		= a_Obj.GetComponent<TwEventGeneralReward>();
		rewardPanel.setRewardEnable( TwEventGeneralReward.EarnBtnState.DISABLE );
	}

	// Page7：デイリーログインストーン
	// Daily Stamina Prefabしか出さない
	private void initDailyStamina() {
		TwEventData evtData						= m_Events[m_CurrEventID];
		// Cells take the daily stamina prefab's height.
		m_PageScrollGrid.cellHeight				= m_DailyStaminaPrefab.GetComponent<UIWidget>().localSize.y;

		// One row per stamina window; the value passed on is a record key, not a position.
		foreach( KeyValuePair<int, TwStaminaData> item in evtData.m_Staminas ) {
			GameObject instance					= NGUITools.AddChild( m_PageScrollGrid.gameObject, m_DailyStaminaPrefab );
			initDailyStaminaEventItem( instance, 0, item.Key );
		}
	}

	// Page7:デイリーログインストーン項目
	private void initDailyStaminaEventItem( GameObject a_Obj, int a_WarpID, int a_RealIdx ) {
		TwEventData evtData								= m_Events[m_CurrEventID];

		TwStaminaData staData							= evtData.m_Staminas[a_RealIdx];
		TwEventDailyStamina dailyPanel					= a_Obj.GetComponent<TwEventDailyStamina>();
		dailyPanel.setTimeString(						staData.m_StartTime, staData.m_EndTime	);
		dailyPanel.setStaminaVal(						staData.m_Stamina						);

		// WARNING: 報酬獲得済みから判定する
		// 報酬：取れる時間よりこの時間が大きければ受け取れない
		// 差分：とれる時間より過去の場合、受け取り不可
		// イベント終了：取れる時間-24時間より前 = 受け取れない
		if( !evtData.m_CurrValid[a_RealIdx] ) {
			dailyPanel.setRewardState(					TwEventDailyStamina.DailyStaminaState.GOT	);
		} else {
			DateTime nowJst								= DateTime.Now;
			DateTime nowUtc								= DateTime.UtcNow;
			// Today's device-local date combined with the window's hour and minute, then shifted
			// back by the server's UTC offset to compare with UtcNow; with an offset of +9h, a
			// 12:00 start becomes 03:00 on today's date.
			DateTime startsLocal						= new DateTime( nowJst.Year, nowJst.Month, nowJst.Day, staData.m_StartTime.Hour, staData.m_StartTime.Minute, 0 );
			startsLocal									-= MonoSingleton<DataManager>.instance.serverUtcOffset;
			DateTime endsLocal							= new DateTime( nowJst.Year, nowJst.Month, nowJst.Day, staData.m_EndTime.Hour, staData.m_EndTime.Minute, 0 );
			endsLocal									-= MonoSingleton<DataManager>.instance.serverUtcOffset;

			// Before the window the row only shows it is not yet open; after it the stamina can be
			// bought with stones; inside it the stamina is free.
			if( nowUtc < startsLocal ) {
				dailyPanel.setRewardState(				TwEventDailyStamina.DailyStaminaState.BEFORE_VALID	);
			} else if( nowUtc > endsLocal ) {
				EventDelegate purchaseEvent				= new EventDelegate( this, "showPurchaseStaminaPopup"	);
				purchaseEvent.parameters[0].value		= a_RealIdx;
				purchaseEvent.parameters[1].obj			= a_Obj;

				dailyPanel.setEvent(					purchaseEvent															);
				dailyPanel.setRewardState(				TwEventDailyStamina.DailyStaminaState.OUT_OF_TIME		);
			} else {
				EventDelegate earnEvent					= new EventDelegate( this, "getDailyStaminReward" );
				earnEvent.parameters[0].value			= 0;	// ここはStone消費しない
				// The record key lets the response mark this window as received.
				earnEvent.parameters[1].value			= a_RealIdx;
				earnEvent.parameters[2].obj				= a_Obj;	// プレファブを渡しておく

				dailyPanel.setEvent(					earnEvent												);
				dailyPanel.setRewardState(				TwEventDailyStamina.DailyStaminaState.VALID				);
			}
		}
	}

	// Page7：スタミナ購入プロセスをポップアップ
	private void showPurchaseStaminaPopup( int a_Record, GameObject a_Obj ) {
		TwEventData evtData						= m_Events[m_CurrEventID];
		TwStaminaData staData					= evtData.m_Staminas[a_Record];
		// The popup shows the window's stone price before its button is wired.
		m_StaminaPurchasePopup.setCoinLabel(	staData.m_StoneIfRequired	);
		m_StaminaPurchasePopup.show(			true						);

		int myStone								= MonoSingleton<DataManager>.instance.playerData.coin;

		// ストーン足りない場合 -> ストア画面に飛ばす
		if( myStone < staData.m_StoneIfRequired ) {
			EventDelegate purchaseEvent			= new EventDelegate( this, "showPurchaseStoneCheckPopup"	);
			m_StaminaPurchasePopup.setEvent(	purchaseEvent												);
		} else {
			EventDelegate earnEvent				= new EventDelegate( this, "getDailyStaminReward" );
			earnEvent.parameters[0].value		= 1;	// Stone消費する
			earnEvent.parameters[1].value		= a_Record;
			earnEvent.parameters[2].obj			= a_Obj;	// プレファブを渡しておく
			TwEventDailyStaminaPurchase purchase= m_StaminaPurchasePopup.GetComponent<TwEventDailyStaminaPurchase>();
			purchase.setEvent(					earnEvent													);
		}
	}

	// Page7：ストーン購入導線を表示する
	private void showPurchaseStoneCheckPopup() {
		// Closes the stamina popup before opening the shop popup.
		m_StaminaPurchasePopup.show( false );
		MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show( string.Empty );
	}

	// Page7:スタミナ報酬を受け取る
	private void getDailyStaminReward( int a_UseStone, int a_Record, GameObject a_Obj ) {
		ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
		request.url								= "copsmelled/stamina/";
		// The handler captures a_Record and a_Obj so the response updates the right row.
		request.onRecieveResponse				+= ( ProtocolService.ProtocolServiceBase a_Response )=> {
			IDictionary<string, object> param	= a_Response.responseObject.param;

			// 受け取り失敗の場合ローディングを終了
			bool results						= int.Parse( param["result"].ToString() ) != 0 ? true : false;

			if( !results ) {
				MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
				return;
			}

			// 報酬受け取り済みにする
			TwEventData evtData						= m_Events[m_CurrEventID];
			TwStaminaData staData					= evtData.m_Staminas[a_Record];
			// Struct copy edited and written back, as in the other claim handlers.
			evtData.m_CurrValid[a_Record]			= false;		// 禁止してあげる
			m_Events[m_CurrEventID]					= evtData;

			// ストーン購入済み表示にしたい
			// Page7でしか使わない
			m_StaminaPurchasePopup.show(			false				);

			// UIを受け取り済みにする
			TwEventDailyStamina dailyPanel			= a_Obj.GetComponent<TwEventDailyStamina>();
			// Marks the row as received without rebuilding the page.
			dailyPanel.setRewardState(				TwEventDailyStamina.DailyStaminaState.GOT	);

			MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
		};
		// Parameters are added after the handler is attached but before sending; use_coin carries
		// 0 for free claims and 1 for paid ones.
		request.request.param.Add( "event_id", m_CurrEventID );
		request.request.param.Add( "record_id", a_Record );
		request.request.param.Add( "use_coin", a_UseStone );
		request.isLoading						= false;
		ProtocolManager.RawRequest( request );

		// ローディングを表示
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	// Event3:期間中ショップ購入領域にスイッチさせる
	private void pageEventSwitchToPurchasePage() {
		// ストアシーンを呼び出す
		MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.ShopCharge, null );
	}

	/// <summary>
	/// Claims one reward record for the current event; on success the server's result is the number
	/// of items added to the present box.
	/// </summary>
	private void pageEventGetReward( int a_Record, GameObject a_Obj ) {
		ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
		request.url								= "copsmelled/reward/";
		request.onRecieveResponse				+= ( ProtocolService.ProtocolServiceBase a_Response )=> {
			IDictionary<string, object> param	= a_Response.responseObject.param;

			// 受け取り失敗の場合ローディングを終了
			int results	= int.Parse( param["result"].ToString() );

			// A result of zero leaves the claim table and the row unchanged.
			if( results == 0 ) {
				MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
				return;
			}

			// 未開封報酬通知を書き換える
			m_PresentCountNotice.Init( m_PresentCountNotice.Num + results	);

			// 報酬受け取り済みにする
			TwEventData evtData						= m_Events[m_CurrEventID];
			// Marked claimed before the refresher runs, so refreshShopTotalPanel already skips
			// this record.
			evtData.m_CurrValid[a_Record]			= false;		// 禁止してあげる
			m_Events[m_CurrEventID]					= evtData;

			// 再度初期化してくれます
			System.Action<int, GameObject> reloadAct= m_PageUpdateMethod[evtData.m_Category - 1];
			if( null != reloadAct ) {
				reloadAct( a_Record, a_Obj );
			}

			// 受け取り完了
			MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
		};
		request.request.param.Add( "event_id", m_CurrEventID );
		// Sent as 'record', unlike the 'record_id' key of the stamina request.
		request.request.param.Add( "record", a_Record );
		request.isLoading						= false;
		ProtocolManager.RawRequest( request );

		// ローディングを表示
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	private void pageEventPurchaseTicket( int a_TicketID ) {
	}
	#endregion Page

	#region Page8 ItemShop
	private void initItemShop() {
		TwEventData evtData						= m_Events[m_CurrEventID];
		m_PageScrollGrid.cellHeight				= m_EventRewardPrefab.GetComponent<UIWidget>().localSize.y;

		// One row per lineup item; the page is rebuilt after a trade so sold-out changes appear.
		for( int i = 0; i < m_LineupData.Count; i++ ) {
			GameObject instance					= NGUITools.AddChild( m_PageScrollGrid.gameObject, m_ItemShopPrefab );
			ShopLineupItem shopItem				= instance.GetComponent<ShopLineupItem>();
			shopItem.Init(m_IconLoader, m_ImageLoader, m_LineupData[i], ShopData.SHOPTYPE.ITEM, m_ItemShopDescLabel);
			// Every row routes its click to onClickShopItem.
			shopItem.onClick					= onClickShopItem;
		}
	}

	/// <summary>
	/// ショップ商品が選択された
	/// </summary>
	/// <param name="item"></param>
	private void onClickShopItem(ShopLineupItem item) {
		// Current stones are handed to the confirm dialog together with the item.
		int haveCoin							= MonoSingleton<DataManager>.instance.playerData.coin;

		// 組み合わせ無し（お得なセットではない）商品の選択
		if(item._data.setflg == 0) {

			// setflg 0 uses the single-item confirm dialog, any other value the bundle dialog;
			// both confirm into onBuy and cancel into hidePopup.
			m_ConfirmPopup.onClickYes			= onBuy;
			m_ConfirmPopup.onClickNo			= hidePopup;
			m_ConfirmPopup.onClickCancel		= hidePopup;
			m_ConfirmPopup.IconInitPopup(m_IconLoader, m_ImageLoader, ShopData.SHOPTYPE.ITEM, item._data, haveCoin);
			// The result popup learns the product now, before the trade, so OnLoadShopAssetReload
			// only has to show it.
			m_ResultPopup.SetProduct(m_IconLoader, ShopData.SHOPTYPE.ITEM, item._data);
			showPopup(m_ConfirmPopup.gameObject);
		}
		// 組み合わせ商品の選択
		else {
			m_ConfirmSetPopup.onClickYes		= onBuy;
			m_ConfirmSetPopup.onClickNo			= hidePopup;
			m_ConfirmSetPopup.onClickCancel		= hidePopup;
			m_ConfirmSetPopup.IconInitPopup(m_IconLoader, m_ImageLoader, ShopData.SHOPTYPE.ITEM, item._data, haveCoin);
			m_ResultPopup.SetProduct(m_IconLoader, ShopData.SHOPTYPE.ITEM, item._data);
			showPopup(m_ConfirmSetPopup.gameObject);
		}
	}

	/// <summary>
	/// ポップアップを表示する
	/// </summary>
	private void showPopup(GameObject popup) {
		//表示中のポップアップは閉じてから表示する
		if(m_CurrentPopup != null) {
			m_CurrentPopup.SetActive(false);
		}

		m_PopupRoot			.SetActive(true);
		popup				.SetActive(true);

		// Remembered so the next showPopup or hidePopup can close it.
		m_CurrentPopup		= popup;

		// Message position is adjusted only when the popup has a ShopConfirmPopup component.
		ShopConfirmPopup confirm = popup.GetComponent<ShopConfirmPopup>();
		if(confirm != null) {
			confirm.adjustMessagePos();
		}
	}

	/// <summary>
	/// ポップアップを非表示にする
	/// </summary>
	public void hidePopup() {
		m_PopupRoot			.SetActive(false);

		if(m_CurrentPopup != null) {
			m_CurrentPopup.SetActive(false);
			// Cleared so a later showPopup does not touch a popup already hidden.
			m_CurrentPopup = null;
		}
	}

	/// <summary>
	/// 購入確定押下
	/// </summary>
	/// <param name="item"></param>
	private void	onBuy( ShopData.LineupItem item ) {
		ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
		request.url								= "shop/trade/";
		// shop_type 2 with the item's shop id and price; trade_num is sent only when itemCount is
		// nonzero, and as a string.
		request.request.param.Add("shop_type", 2);
		request.request.param.Add("shop_id", item.shopId);
		request.request.param.Add("trade_price", item.tradePrice);
		if(item.itemCount != 0) request.request.param.Add("trade_num", item.itemCount.ToString());
		request.onRecieveResponse += onReceiveShopTrade;
		request.isLoading						= false;
		ProtocolManager.Request( request );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	/// <summary>
	/// 購入の通信結果を受け取る
	/// </summary>
	/// <param name="service"></param>
	public void onReceiveShopTrade( ProtocolService.ProtocolServiceBase service ) {
		IDictionary<string, object> body	= service.responseObject.param;

		parseLineupJson( body["shopdata"] as object[], body["icon_url_format"].ToString() );		// 売切れが発生するのでリフレッシュが必要
		// The result dialog reads the trade response before the assets reload.
		m_ResultPopup.SetResult(service);

		// 関連アセット再読み込み
		// その直後にポップアップ表示
		EventDelegate.Set( m_Loader.onLoad, OnLoadShopAssetReload );
		// Set replaces onLoadAsset as the onLoad handler, so this reload shows the result popup
		// instead of building the tabs again.
		m_Loader.Load( true );
	}

	/// <summary>
	/// アセット再読み込み完了
	/// </summary>
	private void OnLoadShopAssetReload() {
		m_ResultPopup.onClose			= hidePopup;
		// No stone reload action is wired from this scene.
		m_ResultPopup.onReloadStone		= null;
		showPopup( m_ResultPopup.gameObject )	;

		// 現在表示しているページのみ更新
		for( int i = 0; i < m_SortedEvent.Count; i++ ) {
			if( m_CurrEventID == m_SortedEvent[i] ) {
				initEventPageView( i );
				break;
			}
		}

		// Hides the overlay shown by onBuy.
		MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
	}
	#endregion
}
