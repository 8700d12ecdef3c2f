/*
 * Runs the darkness shop scene. OnStartScene requests the lineup. OnReceiveShop parses it through
 * ReceiveShop, which also queues background and voice bundles, and once loading ends
 * OnLoadShopAsset builds the list and shows the main view and any welcome bonus. Tapping a row
 * opens the single or set confirm popup, and accepting calls OnBuy. Its response is parsed the
 * same way and, after a reload, shows the result popup and refreshes the visible rows. popupBase
 * and currentPopup track the single popup shown at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ShopData;
public class ShopDarkness : MonoBehaviour
{
	private const string shopItemURL = "shop/darkness/";

	private const string shopBuyURL = "shop/trade/";

	[SerializeField]
	protected AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	protected GameObject main;

	[SerializeField]
	protected UITexture bgTexture;

	[SerializeField]
	protected ShopCurrency currency;

	[SerializeField]
	protected UILabel endTimeLabel;

	[SerializeField]
	protected UITexture masterIconTexture;

	[SerializeField]
	protected Commons.LongTap masterIconButton;

	[SerializeField]
	protected UILabel masterTextLabel;

	[SerializeField]
	protected UIScrollView scrollView;

	[SerializeField]
	protected GameObject itemPrefab;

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
	private GameObject welcomeBonusMask;

	public BonusData.Loaders loaders;

	/// <summary>
	/// Default background bundle, replaced when the response carries a bgid.
	/// </summary>
	private string bg_asset_name = "common_bg/common_bg_8";

	protected List<ShopData.LineupItem> lineupData;

	protected GameObject currentPopup;

	private IDictionary<string, object> welcomeBonusData;

	private ShopData.SHOPTYPE currentType;

	private int currencyNum;

	#region SE&Voice
	private string voiceShopInID = string.Empty;

	private string voiceShopOutID = string.Empty;

	private string[] voiceShopTapIDs;

	private AudioClip voiceShopIn;

	private AudioClip voiceShopOut;

	private Dictionary<string, AudioClip> voicesShopTapDict = new Dictionary<string, AudioClip>();
	#endregion

	/// <summary>
	/// The main view stays hidden until the shop assets are loaded.
	/// </summary>
	private void Awake()
	{
		this.main.gameObject.SetActive(false);
		this.loaders = new BonusData.Loaders(this.loader);
		this.masterIconButton.isEnableToPlaySE = false;
		this.welcomeBonusMask.SetActive(false);

	}

	public void OnStartScene(object param)
	{
		currentType = ShopData.SHOPTYPE.DARKNESS;

		var servReq = new ProtocolService.DefaultService();
		servReq.url = shopItemURL;
		servReq.requestObject.param.Add("shop_type", (int)currentType);
		servReq.onRecieveResponse += this.OnReceiveShop;
		servReq.isLoading = false;
		ProtocolManager.Request(servReq);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

	public void OnReceiveShop(ProtocolService.ProtocolServiceBase service)
	{
		// Clearing first means only the bundles that ReceiveShop adds for this response get
		// loaded.
		this.loader.Clear();
		this.ReceiveShop(service, this.loader);
		EventDelegate.Set(this.loader.onLoad, delegate
		{
			this.OnLoadShopAsset();
		});
		this.loader.Load(true);
	}

	/// <summary>
	/// Rebuilds lineupData from shopdata and copies the optional fields into the UI; a missing key
	/// leaves the previous value of its field. Every asset it needs is added to the loader here, so
	/// it must run before loader.Load.
	/// </summary>
	private void ReceiveShop(ProtocolService.ProtocolServiceBase response, AssetBundleLoader loader)
	{
		object obj;
		IDictionary<string, object> param = response.responseObject.param;
		this.lineupData = new List<ShopData.LineupItem>();
		if (param.TryGetValue("shopdata", out obj))
		{
			foreach (object current in (obj as object[]))
			{
				this.lineupData.Add(new ShopData.LineupItem(this.loaders, current as IDictionary<string, object>, currentType));
			}
		}

		if (param.TryGetValue("currency", out obj))
		{
			this.currencyNum = int.Parse(obj.ToString());
		}
		// Gives every item that has no price icon URL one built from this format.
		if (param.TryGetValue("icon_url_format", out obj))
		{
			List<LineupItem> strList = new List<LineupItem>();
			strList = lineupData;
			lineupData = strList.Select(s =>
			{
				s.ResetIconUrl(obj.ToString());
				return s;
			}).ToList();

		}
		if (param.TryGetValue("shop_endtime", out obj))
		{
			endTimeLabel.text = obj.ToString();
		}
		if (param.TryGetValue("master_icon", out obj))
		{
			this.imageLoader.LoadTexture(this.masterIconTexture, obj.ToString(), true);
		}
		if (param.TryGetValue("master_icon_pos", out obj))
		{
			// A text like (120,45) splits on commas and brackets into 120 and 45, and is placed at
			// (320, 45) because x is shifted by 200; z becomes 0.
			string[] position = obj.ToString().Split(new char[] { ',', '(', ')' }, System.StringSplitOptions.RemoveEmptyEntries);
            Vector2 localposition = new Vector2(float.Parse(position[0]) + 200, float.Parse(position[1]));
			this.masterIconTexture.transform.localPosition = localposition;
		}
		if (param.TryGetValue("master_text", out obj))
		{
			this.masterTextLabel.text = obj.ToString();
		}
		if (param.TryGetValue("welcome_bonus", out obj))
		{
			this.welcomeBonusData = obj as IDictionary<string, object>;
		}
		if (param.TryGetValue("bgid", out obj))
		{
			this.bg_asset_name = string.Format("common_bg/common_bg_{0}", obj.ToString());
			loader.Add(this.bg_asset_name);
		}
		if (param.TryGetValue("in_voice", out obj))
		{
			this.voiceShopInID = obj.ToString();
			loader.Add(string.Format("se/{0}", voiceShopInID));
		}
		if (param.TryGetValue("out_voice", out obj))
		{
			this.voiceShopOutID = obj.ToString();
			loader.Add(string.Format("se/{0}", voiceShopOutID));
		}
		if (param.TryGetValue("tap_voices", out obj))
		{
			this.voiceShopTapIDs = (from p in (obj as object[])
									select p as string).ToArray<string>();
			string[] array = this.voiceShopTapIDs;
			for (int i = 0; i < array.Length; i++)
			{
				string id = array[i];
				loader.Add(string.Format("se/{0}", id));
			}
		}



		// Purchase-type shops use the player's coin balance instead of any currency sent.
		if (ShopData.Utility.isPurchaseType(currentType))
		{
			this.currencyNum = MonoSingleton<DataManager>.instance.playerData.coin;
		}
	}

	public void OnLoadShopAsset()
	{
		this.bgTexture.mainTexture = (this.loader.LoadObject(this.bg_asset_name, "bg.png") as Texture2D);
		if (!string.IsNullOrEmpty(this.voiceShopInID))
		{
			// Clips are looked up under the same se/ bundle names queued in ReceiveShop, with the
			// ID as the asset name.
			this.voiceShopIn = (this.loader.LoadObject(string.Format("se/{0}", this.voiceShopInID), this.voiceShopInID) as AudioClip);
		}
		if (!string.IsNullOrEmpty(this.voiceShopOutID))
		{
			this.voiceShopOut = (this.loader.LoadObject(string.Format("se/{0}", this.voiceShopOutID), this.voiceShopOutID) as AudioClip);
		}
		if (this.voiceShopTapIDs != null && this.voiceShopTapIDs.Length > 0)
		{
			// Maps each tap voice ID to its clip; a repeated ID in tap_voices would make
			// ToDictionary throw.
			this.voicesShopTapDict = this.voiceShopTapIDs.ToDictionary((string key) =>
			{
				return key;
			}, (string value) =>
			{
				return this.loader.LoadObject(string.Format("se/{0}", value), value) as AudioClip;
			});
		}
		this.OnLoadCache();
		this.ReloadShopList();
		this.popupBase.SetActive(false);
		this.confirmPopup.gameObject.SetActive(false);
		this.resultPopup.gameObject.SetActive(false);
		this.main.gameObject.SetActive(true);
		UIScrollContent component = this.scrollView.GetComponent<UIScrollContent>();
		component.SortBasedOnScrollMovement();
		this.scrollView.ResetPosition();
		// A welcome bonus opens the login bonus scene on top with that single entry, and the mask
		// stays up until OnCloseAddedScene.
		if (this.welcomeBonusData != null)
		{
			this.welcomeBonusMask.SetActive(true);
			List<IDictionary<string, object>> list = new List<IDictionary<string, object>>();
			list.Add(this.welcomeBonusData);
			SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
			SceneId sceneId = SceneId.LoginBonus;
			LoginBonus.BootParam bootParam = new LoginBonus.BootParam();
			bootParam.loginBonusDatas = list;
			bootParam.unreadAnnounceNoticeNumPrefab = null;
			sceneManager.AddScene(sceneId, bootParam);
		}
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		if (this.voiceShopIn)
		{
			MonoSingleton<SoundManager>.instance.PlayVoice(this.voiceShopIn, null);
		}
		// The master icon is tappable only when at least one tap voice was loaded.
		this.masterIconButton.isEnabled = (this.voicesShopTapDict.Count > 0);
	}

	/// <summary>
	/// Creates at most 10 row objects for a lineup of any length. minIndex and maxIndex bound the
	/// indexes the scroll content can pass to OnInitializeItem.
	/// </summary>
	private void ReloadShopList()
	{
		UIScrollContent component = this.scrollView.GetComponent<UIScrollContent>();
		component.ResetAll();
		component.onInitializeItem = new UIScrollContent.OnInitializeItem(this.OnInitializeItem);
		component.minIndex = 0;
		component.maxIndex = this.lineupData.Count - 1;
		int num = Mathf.Min(this.lineupData.Count, 10);
		for (int i = 0; i < num; i++)
		{
			GameObject obj = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
			this.OnInitializeItem(obj, 0, i);
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		ShopLineupItem component = obj.GetComponent<ShopLineupItem>();
		component.Init(this.loaders, this.imageLoader, this.lineupData[realIdx], currentType, string.Empty);
		component.onClick = new System.Action<ShopLineupItem>(this.OnClickItem);
	}

	/// <summary>
	/// Hides any previous popup first, so only one is active. A confirm popup re-lays out its
	/// message only after it has been activated.
	/// </summary>
	public void ShowPopup(GameObject popup)
	{
		if (this.currentPopup != null)
		{
			this.currentPopup.SetActive(false);
		}
		this.popupBase.SetActive(true);
		popup.SetActive(true);

		this.currentPopup = popup;
		ShopConfirmPopup component = popup.GetComponent<ShopConfirmPopup>();
		if (component != null)
		{
			component.adjustMessagePos();
		}
	}

	public void HidePopup()
	{
		this.popupBase.SetActive(false);
		if (this.currentPopup != null)
		{
			this.currentPopup.SetActive(false);
			this.currentPopup = null;
		}
	}

	#region Cache
	/// <summary>
	/// Non-purchase shops show the shop currency in the header, with the first item's price icon.
	/// </summary>
	public void OnLoadCache()
	{
		if (ShopData.Utility.isPurchaseType(currentType))
		{
			this.currency.gameObject.SetActive(false);
		}
		else
		{
			this.currency.gameObject.SetActive(true);
			if (this.currency != null)
			{
				if (imageLoader)
				{
					this.currency.SetIcon(imageLoader, this.lineupData[0].priceIconUrl);
				}
				this.currency.num = this.currencyNum;
			}
		}
	}
	#endregion

	public virtual string OnClickItemMassage()
	{
		string result = string.Empty;
		return result;
	}

	/// <summary>
	/// setflg 0 uses the single confirm popup and any other value the set popup. Both get the same
	/// callbacks and the player's coin count as available currency, and the result popup is primed
	/// with the same item before showing.
	/// </summary>
	public void OnClickItem(ShopLineupItem item)
	{
        if (item._data.setflg == 0)
		{
			this.confirmPopup.onClickYes = new ShopConfirmPopup.OnAcceptCallback(this.OnBuy);
			this.confirmPopup.onClickNo = new ShopConfirmPopup.OnClickCallback(this.HidePopup);
			this.confirmPopup.onClickCancel = new ShopConfirmPopup.OnClickCallback(this.HidePopup);
			this.confirmPopup.IconInitPopup(this.loaders, this.imageLoader, currentType, item._data, MonoSingleton<DataManager>.instance.playerData.coin);
			this.resultPopup.SetProduct(this.loaders, currentType, item._data);
            
			this.ShowPopup(this.confirmPopup.gameObject);
		}
		else
		{
			this.confirmSetPopup.onClickYes = new ShopConfirmPopup.OnAcceptCallback(this.OnBuy);
			this.confirmSetPopup.onClickNo = new ShopConfirmPopup.OnClickCallback(this.HidePopup);
			this.confirmSetPopup.onClickCancel = new ShopConfirmPopup.OnClickCallback(this.HidePopup);
			this.confirmSetPopup.IconInitPopup(this.loaders, this.imageLoader, currentType, item._data, MonoSingleton<DataManager>.instance.playerData.coin);
			this.resultPopup.SetProduct(this.loaders, currentType, item._data);
            
			this.ShowPopup(this.confirmSetPopup.gameObject);
		}
    }

	/// <summary>
	/// trade_num is sent only for a nonzero count, which only the spinner sets. The response
	/// refreshes lineupData and the currency through ReceiveShop, then the reload callback shows
	/// the result.
	/// </summary>
	public void OnBuy(ShopData.LineupItem lineupItem)
	{
		ProtocolService.DefaultService servReq = new ProtocolService.DefaultService();
		servReq.url = shopBuyURL;
		servReq.request.param.Add("shop_type", (int)currentType);
		servReq.request.param.Add("shop_id",lineupItem.shopId);
		servReq.request.param.Add("trade_price", lineupItem.tradePrice);
		if (lineupItem.itemCount != 0)
		{
			servReq.request.param.Add("trade_num", lineupItem.itemCount.ToString());
		}
        servReq.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
		{
			this.ReceiveShop(response, this.loader);
			this.resultPopup.SetResult(response);
			EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadShopAssetReload));
			this.loader.Load(true);
		};

		servReq.isLoading = false;
        
        ProtocolManager.Request(servReq);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Rows still in the scroll view are matched to the refreshed lineup by shopId and
	/// re-initialised with the new data; rows with no match keep their old data.
	/// </summary>
	private void OnLoadShopAssetReload()
	{
        resultPopup.onClose = new ShopResultPopup.OnCloseCallback(this.HidePopup);
		this.ShowPopup(this.resultPopup.gameObject);
		var components = this.scrollView.GetComponentsInChildren<ShopLineupItem>(true);
		foreach (var item in components)
		{
			var itemInstance = item;
			var lupItem = this.lineupData.FirstOrDefault(i => i.shopId == itemInstance._data.shopId);
			if(lupItem!=null)
				item.Init(this.loaders, this.imageLoader, lupItem , currentType,string.Empty);
		}
		MonoSingleton<SceneManager>.instance.HideLoading (0f, false);
	}

	public void OnClickHistory()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopHistory, new ShopData.HistoryBootParam(currentType, 0));
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage, null);
	} 

	public void OnClickMasterIcon()
	{
		if (this.voiceShopTapIDs == null)
		{
			return;
		}
		// Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
		// - 1 can be chosen.
		string key = this.voiceShopTapIDs[UnityEngine.Random.Range(0, this.voiceShopTapIDs.Length)];
		if (this.voicesShopTapDict.ContainsKey(key))
		{
			AudioClip audioClip = this.voicesShopTapDict[key];
			if (audioClip)
			{
				MonoSingleton<SoundManager>.instance.PlayVoice(audioClip, null);
			}
		}
	}

	private void OnDestroy()
	{
		// The leave voice plays when the shop object is destroyed.
		if (this.voiceShopOut)
		{
			MonoSingleton<SoundManager>.instance.PlayVoice(this.voiceShopOut, null);
		}
	}

	public void OnCloseAddedScene(object param)
	{
		this.welcomeBonusMask.SetActive(false);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}
}
