/*
 * Runs the event trade shop screen. OnStartScene requests the lineup from the server and builds
 * EVENT-type LineupItem entries and a ShopEventData from the reply. It then queues the background
 * bundle and the banner and currency images, and each of the two load callbacks sets a flag and
 * calls InitializeUI, which opens the banner list only after both have fired. Picking a banner
 * switches to a trade list filtered by event id, and tapping an item opens a single or set
 * confirmation popup whose Yes calls OnBuy. OnBuy posts the trade, rebuilds lineupData and
 * selectedData from the reply, refreshes currencies and visible rows, then shows the result popup.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using BonusData;
using Commons;
using ShopData;
using Language = Localization;

namespace Shop
{
    ///////////////////////////////////////////
    //イベントショップリスト（トレードリスト）
    ///////////////////////////////////////////
    public class ShopEvent : MonoBehaviour
    {
        ///////////////////////////////////////////
        // Const (private)
        ///////////////////////////////////////////
        private const string shopItemURL = "shop/event/";
        /// <summary>
        /// Endpoint for the trade request posted by OnBuy; shopItemURL above is fetched once by
        /// OnStartScene.
        /// </summary>
        private const string shopBuyURL = "shop/event/trade/";

        ///////////////////////////////////////////
        // Variable (SerializeField)
        ///////////////////////////////////////////
        [SerializeField]
        protected AssetBundleLoader loader;
        [SerializeField]
        private ImageLoader imageLoader;

        //メインコンテンツ
        [SerializeField]
        protected GameObject main;

        //背景画像
        [SerializeField]
        protected UITexture bgTexture;

        // イベント選択用UI
        [SerializeField]
        GameObject eventSelectUI = null;

        //交換画面用UI
        [SerializeField]
        GameObject tradeUI = null;

        //通貨所持数表示用
        [SerializeField]
        private ShopEventCurrencyViewer currencyViewer;

        //イベントバナー一覧のスクロールエリア
        [SerializeField]
        protected UIScrollView bannerScrollView;

        //ヘッダースクロールに使用される画像オブジェクト
        [SerializeField]
        protected GameObject bannerPrefab;

        //交換アイテム一覧のスクロールエリア
        [SerializeField]
        protected UIScrollView itemScrollView;

        //交換アイテムのPrefab
        [SerializeField]
        protected GameObject itemPrefab;

        //ポップアップのベース
        [SerializeField]
        protected GameObject popupBase;
		//確認ポップアップ
		[SerializeField]
		private ShopMultiCostConfirmPopup confirmPopup;
		//セット交換用確認ポップアップ
		[SerializeField]
		private ShopMultiCostConfirmSetPopup confirmSetPopup;

        //結果ポップアップ
        [SerializeField]
        protected ShopResultPopup resultPopup;


        ///////////////////////////////////////////
        // Variable (public)
        ///////////////////////////////////////////
        public Loaders loaders;		//bg＆ラインナップアイテム用ローダー


        ///////////////////////////////////////////
        // Variable (protected)
        ///////////////////////////////////////////
        //通信結果
        protected List<LineupItem> lineupData;

        //開いているポップアップ
        protected GameObject currentPopup;

        protected int status;

        // 表示文言
        protected string descLabel = string.Empty;


        ///////////////////////////////////////////
        // Variable (private)
        ///////////////////////////////////////////
        private ShopEventData eventShopData;
        /// <summary>
        /// Rows shown in the trade list: either lineupData itself, as the same list instance, when
        /// all events are shown, or a filtered copy for one event; OnBuy checks which of the two it
        /// is.
        /// </summary>
        private List<LineupItem> selectedData;
        /// <summary>
        /// Event id of the open trade list; a value below 1 means all events and is then replaced
        /// by the first banner's evid. It is also passed to the history screen.
        /// </summary>
        private int selectedEvid;
        
        /// <summary>
        /// Set by the asset loader callback; together with isLoadedImage it gates InitializeUI so
        /// the screen opens only when both loads are done, in either order.
        /// </summary>
        private bool isLoadedAsset;
        private bool isLoadedImage;

        /// <summary>
        /// Item whose trade request is in flight; set at the start of OnBuy and cleared when its
        /// response arrives.
        /// </summary>
        private LineupItem selectedLineupItem;


        ///////////////////////////////////////////
        // Function (override : MonoBehaviour)
        ///////////////////////////////////////////
        /// <summary>
        /// 起動処理 
        /// </summary>
        private void Awake()
        {
            // Everything stays hidden until both loads finish; InitializeUI then turns main on and
            // GoToBannerList shows the selection UI.
            this.main.gameObject.SetActive(false);
            // Built around the serialized asset loader and passed to every LineupItem and popup
            // set up here.
            this.loaders = new Loaders(loader);
            confirmPopup.gameObject.SetActive(false);
            eventSelectUI.SetActive( false );
            tradeUI.SetActive( false );
        }


        ///////////////////////////////////////////
        // Function (public)
        ///////////////////////////////////////////
        //初期化 
        public void OnStartScene( object param )
        {
            //通信（サーバーからデータを取得する）
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = ShopEvent.shopItemURL;
            // All later setup runs in this response callback: parse the lineup, build the event
            // data, then queue and start the loads.
            service.onRecieveResponse += response =>
            {
                //shopを取得
                IDictionary<string, object> data = response.responseObject.param;
                //ラインナップの作成
                this.lineupData = new List<LineupItem>();
                // The method parameter is reused as the out variable; each shopdata entry becomes
                // an EVENT-type LineupItem, and a missing key leaves lineupData empty.
                if (data.TryGetValue("shopdata", out param))
                {
                    foreach (object obj in (param as object[]))
                    {
                        this.lineupData.Add(new LineupItem(this.loaders, obj as IDictionary<string, object>, SHOPTYPE.EVENT));
                    }
                }

                //説明を取得
                if ( data.TryGetValue("desc_label", out param) )
                {
                    // descLabel keeps its empty default when desc_label is absent.
                    this.descLabel = param.ToString();
                }

                //交換リストを作成する
                this.eventShopData = new ShopEventData(this.imageLoader, data);
                // ShopEventData has already queued banner and currency image urls on imageLoader
                // by this point; here the background bundle is queued, e.g. bgid 12 gives
                // common_bg/common_bg_12.
                this.loader.Add(string.Format("common_bg/common_bg_{0}", this.eventShopData.bgid));

                this.loader.onLoad.Add(new EventDelegate(() =>
                {
                    // The bundle path must match the one queued above so LoadObject finds bg.png
                    // inside it.
                    this.bgTexture.mainTexture = this.loader.LoadObject(string.Format("common_bg/common_bg_{0}", this.eventShopData.bgid), "bg.png") as Texture2D;
                    this.isLoadedAsset = true;
                    this.InitializeUI();
                }));
                this.imageLoader.onLoad.Add(new EventDelegate(() =>
                {
                    this.isLoadedImage = true;
                    this.InitializeUI();
                }));

                // Both callbacks are registered before either Load starts, so neither completion
                // is missed.
                this.loader.Load(true);
                this.imageLoader.Load();
            };
            service.isLoading = false;
            ProtocolManager.Request(service);
            // The connecting overlay stays up until InitializeUI hides it after both loads.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }

        private void InitializeUI()
        {
            // Whichever load callback runs second passes this check and opens the screen.
            if (this.isLoadedAsset && this.isLoadedImage)
            {
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                this.main.SetActive(true);
                GoToBannerList();
            }
        }

        private void GoToBannerList()
        {
            eventSelectUI.SetActive(true);
            tradeUI.SetActive(false);
            // The scroll view fills its rows through OnInitializeShopBanner, one per entry of
            // eventBanners.
            ScrollViewUtility.SetScrollView<ShopEventData.EventBanner>(bannerScrollView, bannerPrefab, this.eventShopData.eventBanners, OnInitializeShopBanner, 6);
        }

        private void GoToTradeList(int evid)
        {
            eventSelectUI.SetActive(false);
            tradeUI.SetActive(true);
            selectedEvid = evid;
            // An evid below 1 lists the whole lineup: evid 0 makes selectedData the lineupData
            // instance and sets selectedEvid to eventBanners[0].evid. Otherwise, e.g. evid 3, a
            // new list holds only items with evid 3.
            if (selectedEvid < 1)
            {
                selectedData = this.lineupData;
                selectedEvid = this.eventShopData.eventBanners[0].evid;
            }
            else
            {
                selectedData = this.lineupData.Where(i => i.evid == this.selectedEvid).ToList();
            }

            ScrollViewUtility.SetScrollView<LineupItem>(itemScrollView, itemPrefab, selectedData, OnInitializeShopItem, 5);
            // The currency display is rebuilt against the rows now shown.
            this.currencyViewer.Init(this.imageLoader, this.selectedData, this.eventShopData.currency);
        }

        //イベントバナー
        private void OnInitializeShopBanner(GameObject obj, int wrapIdx, int realIdx)
		{
            var prefab = obj.GetComponent<ShopEventBannerPrefab>();
            // realIdx indexes eventBanners directly, so each row shows the banner at the same
            // position.
            prefab.Init(imageLoader, eventShopData.eventBanners[realIdx]);
            prefab.onSelectEvent = ( evid ) => {
                this.GoToTradeList( evid );
            };
		}
        //アイテム部分。SHOPTYPE.EVENTのみ。
		private void OnInitializeShopItem(GameObject obj, int wrapIdx, int realIdx)
		{
            //通常のshopと一緒のスクリプト使用。
            ShopMultiCostLineupItem prefab = obj.GetComponent<ShopMultiCostLineupItem>();
            // Rows read from selectedData, so it must stay aligned with the list handed to
            // SetScrollView.
            prefab.Init(this.loaders, this.imageLoader, this.selectedData[realIdx], SHOPTYPE.EVENT, this.eventShopData.currency);
            //購入ボタン押下
            prefab.onTapExchangeButton = (data) => {
                //交換ポップアップ表示
				if( data.setflg == 0 )
				{
                	// setflg 0 uses the plain confirmation and any other value the set variant;
                	// both route Yes to OnBuy and No or Cancel to HidePopup.
                	this.confirmPopup.onClickYes = this.OnBuy;
                	this.confirmPopup.onClickNo = this.confirmPopup.onClickCancel = this.HidePopup;
					this.confirmPopup.IconInitPopup(this.loaders, this.imageLoader, SHOPTYPE.EVENT, data, this.eventShopData.currency);
                	this.ShowPopup(this.confirmPopup.gameObject);
				}
				else
				{
                	this.confirmSetPopup.onClickYes = this.OnBuy;
                	this.confirmSetPopup.onClickNo = this.confirmSetPopup.onClickCancel = this.HidePopup;
					this.confirmSetPopup.IconInitPopup(this.loaders, this.imageLoader, SHOPTYPE.EVENT, data, this.eventShopData.currency);
                	this.ShowPopup(this.confirmSetPopup.gameObject);
				}
				// The result popup is primed with the tapped item as soon as the confirmation
				// opens, before any request is sent.
				this.resultPopup.SetProduct(loaders, SHOPTYPE.EVENT, data);
            };
		}


        //通信用
        public void OnBuy(LineupItem lineupItem)
        {
            this.selectedLineupItem = lineupItem;
            //交換リクエスト
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = shopBuyURL;
            service.request.param.Add("shop_type", (int)SHOPTYPE.EVENT);
            service.request.param.Add("shop_id", lineupItem.shopId);
            // Costs are sent as the dictionary LineupItem builds for the protocol.
            service.request.param.Add("trade_prices", lineupItem.GetCostDictToRequestProtocol());
            // trade_num is sent only for a nonzero itemCount, and as a string.
            if (lineupItem.itemCount != 0)
            {
                service.request.param.Add("trade_num", lineupItem.itemCount.ToString());
            }
                
            service.onRecieveResponse += response =>
            {
                IDictionary<string, object> data = response.responseObject.param;
                //ラインナップを更新する
                {
                    object obj;
                    if (data.TryGetValue("shopdata", out obj))
                    {
                        // lineupData is cleared and refilled in place rather than replaced, so a
                        // selectedData that is the same instance sees the new rows.
                        this.lineupData.Clear();
                        foreach (object item in (obj as object[]))
                        {
                            this.lineupData.Add(new LineupItem(this.loaders, item as IDictionary<string, object>, SHOPTYPE.EVENT));
                        }

                        // ReferenceEquals detects the all-events view, where selectedData is
                        // lineupData itself; a filtered view is rebuilt with the same evid from
                        // the fresh rows.
                        if (this.selectedEvid < 1 || ReferenceEquals(this.selectedData, this.lineupData))
                        {
                            this.selectedData = this.lineupData;
                            this.selectedEvid = this.eventShopData.eventBanners[0].evid;
                        }
                        else
                        {
                            this.selectedData = this.lineupData.Where(i => i.evid == this.selectedEvid).ToList();
                        }
                    }
                }
                //通貨所持数を更新
                this.eventShopData.RenewCurrencyData(response.responseObject.param);
                // Currency counts come from the same response before the viewer is rebuilt with
                // the refreshed rows.
                currencyViewer.Init(this.imageLoader, this.selectedData, this.eventShopData.currency);

                //lineup（グリッド）の更新
                foreach (var itemInstance in itemScrollView.GetComponentsInChildren<ShopMultiCostLineupItem>(true))
                {
                    // Existing row instances, inactive ones included, are matched to new data by
                    // shopId; a row with no match keeps its old data.
                    var item = this.selectedData.FirstOrDefault(i => i.shopId == itemInstance.data.shopId);
                    if (item != null)
                    {
                        itemInstance.Init(this.loaders, this.imageLoader, item, SHOPTYPE.EVENT, this.eventShopData.currency);
                    }
                }

                //結果表示
                this.resultPopup.SetResult(response);
                this.resultPopup.onClose = this.HidePopup;
                this.ShowPopup(this.resultPopup.gameObject);
                this.selectedLineupItem = null;
                // Hides the overlay shown at the end of OnBuy, after the result popup is up.
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
            };
            service.isLoading = false;

            ProtocolManager.Request(service);
            // Shown right after the request is queued; the response callback hides it.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        }


        //ポップアップ開く
        private void ShowPopup(GameObject popup)
        {
            //ポップアップ閉じる
            if (this.currentPopup != null)
            {
                // One popup is open at a time: the previous one is hidden before the new one
                // shows.
                this.currentPopup.SetActive(false);
            }

            //ベースを開く
            this.popupBase.SetActive(true);

            //指定箇所を開く
            popup.SetActive(true);
            this.currentPopup = popup;

            //確認ポップアップだったら位置調整
            var confirmPopup = popup.GetComponent<ShopConfirmPopup>();
            // Only popups carrying a ShopConfirmPopup component get their message position
            // adjusted.
            if (confirmPopup != null)
            {
                //位置調整
                confirmPopup.adjustMessagePos();
            }
        }


        //ポップアップ閉じる
        public void HidePopup()
        {
            // The shared base is hidden even when no popup is recorded, so a second call changes
            // nothing more.
            this.popupBase.SetActive(false);

            if (this.currentPopup != null)
            {
                this.currentPopup.SetActive(false);
                this.currentPopup = null;
            }
        }


        //履歴画面表示
        public void OnClickHistory()
        {
            // Before any trade list has opened, selectedEvid still holds its default 0.
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopHistory, new HistoryBootParam(SHOPTYPE.EVENT, this.selectedEvid));
        }


        //前の画面に戻る
        public void OnClickReturn()
        {
            // Return leaves for the main shop only from the banner list; from a trade list it goes
            // back to the banners.
            if (eventSelectUI.activeSelf)
            {
                MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Shop, null );
            }
            else {
                this.GoToBannerList();
            }
        }
    }
}
