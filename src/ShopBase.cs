/*
 * Runs one shop screen for the shop type passed at boot. The flow starts with a lineup request,
 * then loads the background asset and fills a recycled scroll list. Clicking a row opens a confirm
 * popup, and confirming sends a trade request. The trade response has the same shape as the shop
 * response, so ReceiveShop parses it again before the result popup shows and the rows refresh.
 * lineupData, currencyNum, descLabel and announceUrl are rewritten by every server response.
 * bootParam is set in OnStartScene and every later handler reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ShopBase : MonoBehaviour
{
	/// <summary>
	/// Both endpoints carry shop_type: the first loads the lineup and the second posts a single
	/// trade.
	/// </summary>
	const string shopItemURL = "shop/";
	const string shopBuyURL = "shop/trade/";

	[SerializeField]
	protected AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	protected GameObject main;
	[SerializeField]
	protected UITexture bgTexture;
	[SerializeField]
	protected UIScrollView scrollView;
	[SerializeField]
	protected GameObject itemPrefab;
	[SerializeField]
	private UILocalize shopTitle;
	[SerializeField]
	protected int numCacheItem = 10;
	[SerializeField]
	protected ShopCurrency currency;
	[SerializeField]
	protected GameObject popupBase;
	[SerializeField]
	protected ShopConfirmPopup confirmPopup;
	[SerializeField]
	protected UISprite confirmBG;
	[SerializeField]
	protected ShopConfirmPopup confirmSetPopup;
	[SerializeField]
	protected ShopResultPopup resultPopup;
	[SerializeField]
	private UILabel historyBtnLabel;
	[SerializeField]
	private GameObject announceBtn;
	[SerializeField]
	private UILabel announceBtnLabel;
	[SerializeField]
	private TutorialGuide tutorialGuide;

	public class BootParam
	{
		public ShopData.SHOPTYPE shopType;
	}

	/// <summary>
	/// Wraps the serialized loader and is handed to every lineup item and popup, so they all work
	/// against the same AssetBundleLoader.
	/// </summary>
	public BonusData.Loaders loaders;

	protected List<ShopData.LineupItem> lineupData;
	protected GameObject currentPopup;
	/// <summary>
	/// For purchase-type shops ReceiveShop overwrites this with the player's coin count instead of
	/// a server value.
	/// </summary>
	protected int currencyNum;
	protected string descLabel = string.Empty;
	protected int status;
	protected string announceUrl = string.Empty;

	BootParam bootParam;

	void Awake()
	{
		// The main panel stays hidden until OnLoadShopAsset has built the list.
		main.gameObject.SetActive(false);

		// Must exist before ReceiveShop, which passes it into every LineupItem it constructs.
		loaders = new BonusData.Loaders(loader);
		
		announceBtn.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		// Shop types missing from the switch leave the title key as it was set in the scene.
		bootParam = param as BootParam;
		switch (bootParam.shopType)
		{
			case ShopData.SHOPTYPE.EVENT:
				shopTitle.key = "SHP_MENU3"; 
				break;
			case ShopData.SHOPTYPE.ITEM:
				shopTitle.key = "SHP_ITEMSHOP"; 
				break;
			case ShopData.SHOPTYPE.PACK:
				shopTitle.key = "SHP_PACKSHOP"; 
				break; 
			case ShopData.SHOPTYPE.GEM:
				shopTitle.key = "SHP_DRAGONSOULSHOP"; 
				break;
			case ShopData.SHOPTYPE.MAGIC_ORE:
				shopTitle.key = "SHP_MAGICSTONESHOP"; 
				break;
			case ShopData.SHOPTYPE.MEDAL:
				shopTitle.key = "SHP_MEDALSHOP"; 
				break;
			case ShopData.SHOPTYPE.PIECE:
				shopTitle.key = "SHP_PIECESHOP"; 
				break;
		}

		// Purchase-type shops put the SHOP_BUY wording into the history label template, and all
		// others use SHOP_EXCHANGE.
		historyBtnLabel.text = Localization.Format("SHOP_HISTORY_FORMAT", Localization.Get(ShopData.Utility.isPurchaseType(bootParam.shopType) ? "SHOP_BUY" : "SHOP_EXCHANGE"));

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = shopItemURL;
		service.request.param.Add("shop_type", (int)bootParam.shopType);
		service.onRecieveResponse += OnReceiveShop;
		service.isLoading = false;
		ProtocolManager.Request(service);

		// This overlay is hidden only at the end of OnLoadShopAsset, after the response and the
		// asset load.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveShop(ProtocolService.ProtocolServiceBase service)
	{
		// Clearing first means the Load below covers only what is added after this point,
		// including the background queued next.
		loader.Clear();
		ReceiveShop(service);

		loader.Add("common_bg/common_bg_8");
		// Set replaces any earlier handler, so the same loader can later report to
		// OnLoadShopAssetReload instead.
		EventDelegate.Set(loader.onLoad, OnLoadShopAsset);
		loader.Load();
	}

	void ReceiveShop(ProtocolService.ProtocolServiceBase service)
	{
		// Every key is optional. lineupData is always rebuilt and is left empty when shopdata is
		// absent, while a missing currency, status, desc_label or an_url keeps the previous value.
		var param = service.responseObject.param;

		lineupData = new List<ShopData.LineupItem>();
		object val;
		if (param.TryGetValue("shopdata", out val))
		{
			foreach (var item in (val as object[]))
			{
				lineupData.Add(new ShopData.LineupItem(loaders, item as IDictionary<string, object>, bootParam.shopType));
			}
		}
		if (param.TryGetValue("currency", out val))
		{
			// int.Parse on the string form throws FormatException for a non-numeric value.
			currencyNum = int.Parse(val.ToString());
		}
		if (param.TryGetValue("status", out val))
		{
			status = int.Parse(val.ToString());
		}
		if (param.TryGetValue("icon_url_format", out val))
		{
			// Select is used only for its side effect on each item, and ToList forces it to run
			// immediately.
			lineupData = lineupData.Select(s =>
				{
					s.ResetIconUrl(val.ToString());
					return s;
				}).ToList();
		}
		if (param.TryGetValue("desc_label", out val))
		{
			descLabel = val.ToString();
		}

		if (param.TryGetValue("an_url", out val))
		{
			announceUrl = val.ToString();
		}

		if (param.TryGetValue("an_lbl", out val))
		{
			announceBtnLabel.text = val.ToString();
		}

		// announceUrl is not cleared by a response lacking an_url, so the button keeps its earlier
		// visibility in that case.
		announceBtn.SetActive(!string.IsNullOrEmpty(announceUrl));

		if (ShopData.Utility.isPurchaseType(bootParam.shopType))
		{	//有償石の場合、shopから帰ってくるのではないのでここで別途取る。
			currencyNum = DataManager.instance.playerData.coin;
		}

		// The tutorial reads from the same response here, and OnLoadShopAsset calls
		// OnLoadFirstGuide once the loader finishes.
		tutorialGuide.ParseFirstGuide(loader, param);
	}

	/// <summary>
	/// Non-purchase shops show their currency using the price icon of the first lineup entry. With
	/// an empty lineup, only the count is updated.
	/// </summary>
	public void OnLoadCache()
	{
		if (ShopData.Utility.isPurchaseType(bootParam.shopType))
		{
			currency.gameObject.SetActive(false);
		}
		else
		{
			currency.gameObject.SetActive(true);
			if (currency != null)
			{
				if (imageLoader && lineupData.Count != 0)
				{
					currency.SetIcon(imageLoader, lineupData[0].priceIconUrl);
				}
				currency.num = currencyNum;
			}
		}
	}

	public void OnLoadShopAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_8", "bg.png") as Texture2D;

		// OnLoadCache runs before the list is built, so the currency display is already filled
		// when the panel appears.
		OnLoadCache();

		ReloadShopList();

		popupBase.SetActive(false);
		confirmPopup.gameObject.SetActive(false);
		resultPopup.gameObject.SetActive(false);
		main.gameObject.SetActive(true);

		// リストのソート
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

		tutorialGuide.OnLoadFirstGuide(loader);
		if (tutorialGuide.isFirstGuide)
		{
			tutorialGuide.StartFirstGuide(0, false, null);
		}

		SceneManager.instance.HideLoading(0, false);
	}

	void ReloadShopList()
	{
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll();
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		// A count of 3 gives maxIndex 2 and three rows. A count of 0 gives maxIndex -1 and creates
		// no rows.
		content.maxIndex = lineupData.Count - 1;
		int num = Math.Min(lineupData.Count, numCacheItem);
		for (int i = 0; i < num; i++)
		{
			var obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			// Initial rows pass wrapIdx 0, since OnInitializeItem uses only realIdx.
			OnInitializeItem(obj, 0, i);
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var item = obj.GetComponent<ShopLineupItem>();
		item.Init(loaders, imageLoader, lineupData[realIdx], bootParam.shopType, descLabel);
		// The click handler is rebound each time a recycled row gets new data.
		item.onClick = OnClickItem;
	}

	public void ShowPopup(GameObject popup)
	{
		// Only one popup is tracked, and the previous one is hidden before the new one shows.
		if (currentPopup != null) currentPopup.SetActive(false);
		popupBase.SetActive(true);
		popup.SetActive(true);
		currentPopup = popup;
		
		var confirm = popup.GetComponent<ShopConfirmPopup>();
		
		if( confirm != null )
		{
			// The message position is adjusted after activation, and only for confirm popups.
			confirm.adjustMessagePos();
		}
	}

	public void HidePopup()
	{
		popupBase.SetActive(false);
		if (currentPopup != null)
		{
			currentPopup.SetActive(false);
			currentPopup = null;
		}
	}

	/// <summary>
	/// The base version returns an empty string, and subclasses may override it.
	/// </summary>
	public virtual string OnClickItemMassage()
	{
		string result = string.Empty;
		return result;
	}
	

	public void OnClickItem(ShopLineupItem item)
	{
		// A setflg of 0 uses the single-item confirm popup, and any other value uses the set
		// popup. Both wire Yes to OnBuy and No/Cancel to HidePopup.
		if (item._data.setflg == 0)
		{
			confirmPopup.onClickYes = OnBuy;
			confirmPopup.onClickNo = HidePopup;
			confirmPopup.onClickCancel = HidePopup;
			confirmPopup.IconInitPopup(loaders, imageLoader, bootParam.shopType, item._data,currencyNum); //ここでアイコンの初期化をする。

			// The result popup gets the product before the trade request, so it already knows what
			// was bought when SetResult arrives.
			resultPopup.SetProduct(loaders, bootParam.shopType, item._data);
			ShowPopup(confirmPopup.gameObject);
		}
		else
		{
			confirmSetPopup.onClickYes = OnBuy;
			confirmSetPopup.onClickNo = HidePopup;
			confirmSetPopup.onClickCancel = HidePopup;
			confirmSetPopup.IconInitPopup(loaders, imageLoader, bootParam.shopType, item._data, currencyNum); //ここでアイコンの初期化をする。
			resultPopup.SetProduct(loaders, bootParam.shopType, item._data);
			ShowPopup(confirmSetPopup.gameObject);
		}
	}

	public void OnBuy(ShopData.LineupItem lineupItem)
	{
		ResultBuy(lineupItem);
	}

	public void ResultBuy(ShopData.LineupItem item)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = shopBuyURL;
		service.request.param.Add("shop_type", (int)bootParam.shopType);
		service.request.param.Add("shop_id", item.shopId);
		service.request.param.Add("trade_price", item.tradePrice);
		
		// trade_num is sent only for a non-zero itemCount, and as a string, unlike the other
		// parameters.
		if (item.itemCount != 0)
		{
			service.request.param.Add("trade_num", item.itemCount.ToString());
		}
		
		service.onRecieveResponse += OnReceiveShopTrade;
		service.isLoading = false;
		ProtocolManager.Request(service);
		
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	public virtual void OnReceiveShopTradeErrorMessage()
	{
	}

	public void OnReceiveShopTrade(ProtocolService.ProtocolServiceBase service)
	{
		// Re-parsing refreshes lineupData, currencyNum and the announce fields from the trade
		// response. Unlike OnReceiveShop, the loader is not cleared first.
		ReceiveShop(service);

		resultPopup.SetResult(service);
		if (currency != null)
		{
			currency.SetResult(service);
		}
		
		// The handler is switched so this load ends in the reload path instead of rebuilding the
		// whole screen.
		EventDelegate.Set(loader.onLoad, OnLoadShopAssetReload);
		loader.Load();
	}
	
	void OnLoadShopAssetReload()
	{
		resultPopup.onClose = HidePopup;
		// Closing the result popup can re-read the player's coin count into the currency display.
		resultPopup.onReloadStone = () =>
			{
				currencyNum = DataManager.instance.playerData.coin;
				currency.num = currencyNum;
			};
		
		ShowPopup(resultPopup.gameObject);

		// 新しい回数を反映
		foreach (var itemInstance in scrollView.GetComponentsInChildren<ShopLineupItem>(true))
		{
			ShopData.LineupItem matchItem = lineupData.FirstOrDefault(i =>
				{
					return i.shopId == itemInstance._data.shopId;
				});
			
			if (matchItem != null)
			{
				itemInstance.Init(loaders, imageLoader, matchItem, bootParam.shopType, descLabel);
			}
		}

		SceneManager.instance.HideLoading(0, false);
	}

	public void OnClickHistory()
	{
		SceneManager.instance.AddScene(SceneId.ShopHistory, new ShopData.HistoryBootParam(bootParam.shopType));
	}

	public void OnClickAnnounce()
	{
		// Guards against the button being pressed while no announce URL is known.
		if (string.IsNullOrEmpty(announceUrl)) return;
		
		SceneManager.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam() { url = announceUrl });
	}

	public void OnClickReturn()
	{
		SceneManager.instance.ChangeScene(SceneId.Shop);
	}
}
