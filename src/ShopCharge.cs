/*
 * Runs the stone charge screen. The flow starts with a lineup request for the current platform,
 * then passes the store product list to IapManager and fills a recycled scroll list with stone and
 * ticket entries. The asset load and the IAP product init finish independently and each sets a
 * flag, so FinishInitialize reveals the screen only once both are done, in either order. A click
 * runs a server check, and a zero status starts the platform purchase. The purchase callback then
 * reports the outcome and updates the matching row. m_TicketValidDays holds the remaining days per
 * shop id for both row setup and purchase results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ShopCharge : MonoBehaviour
{
	public class BootParam
	{
		/// <summary>
		/// The caller supplies this through the boot parameter, and OnClickClose invokes it after
		/// removing the popup scene.
		/// </summary>
		public ReloadStone onReloadStone;
	}

	public delegate void ReloadStone();
	public ReloadStone onReloadStone;

	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	GameObject main;
	[SerializeField]
	UITexture bgTexture;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	GameObject itemPrefab;
	[SerializeField]
	ShopPurchaseResultPopup resultPopup;
	[SerializeField]
	GameObject maskDuringPurchasing;
	[SerializeField]
	GameObject hideIfReviewServer;
	[SerializeField]
	SingleMaintenauncePopup maintePopup;

	ShopData.ChargeData chargeData;
	BonusData.Loaders loaders;
	[SerializeField]
	int numCacheItem = 10;

	bool clientReady = false;
	bool purchaseReady = false;

	/// <summary>
	/// Maps a shop id to the remaining ticket days. It is filled from the lineup response and
	/// updated after each ticket purchase.
	/// </summary>
	Dictionary<string, int> m_TicketValidDays;

	void Awake()
	{
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
		m_TicketValidDays = new Dictionary<string, int>();
	}

	ShopData.StoneLineupItem clickItem;

	public void OnStartScene(object param)
	{
		//販売停止の場合OFF
		if(!MonoSingleton<SystemSetting>.instance.m_bShowWebpay)
		{
			hideIfReviewServer.SetActive(false);
		}
		
		// A null or different parameter type leaves onReloadStone unset, and OnClickClose then
		// skips the callback.
		ShopCharge.BootParam boot_param = param as BootParam;

		if (boot_param != null) {
			onReloadStone = boot_param.onReloadStone;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/stone/";
		var os = ApplicationManager.platform;
		// Android sends 3, iOS sends 4, and any other platform string sends 0.
		service.request.param.Add("platform", os == "Android" ? 3 : os == "iOS" ? 4 : 0);
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);

		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;

		object val = null;
		if (param.TryGetValue("products", out val))
		{
			// Product init runs alongside the asset load, and FinishPurchaseItemInit sets
			// purchaseReady when it completes.
			IapManager.instance.Init(val as object[], FinishPurchaseItemInit);
		}

		chargeData = new ShopData.ChargeData();
		if (param.TryGetValue("shopdata", out val))
		{
			chargeData.lineup = (val as object[]).Select(o =>
			                                              new ShopData.StoneLineupItem(loaders, o as IDictionary<string, object>)
			).ToList();
		}

		// チケット追加
		if (param.TryGetValue("tickets", out val))
		{
			// Tickets are appended after the stone entries, so their list indices follow the
			// stones.
			object[] arr = val as object[];
			foreach (object o in arr)
			{
				chargeData.lineup.Add(new ShopData.StoneLineupItem(loaders, o as IDictionary<string, object>));
			}
		}

		if (param.TryGetValue("ticket_valid", out val))
		{
			IDictionary<string, object> result = val as IDictionary<string, object>;
			foreach (var item in result)
			{
				m_TicketValidDays.Add(item.Key, int.Parse(item.Value.ToString()));
			}
		}

		// The background is queued only when a texture target is assigned, and the same check
		// guards the assignment in OnLoadAsset.
		if (bgTexture != null)
			loader.Add("common_bg/common_bg_8");

		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		if (bgTexture != null)
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_8", "bg.png") as Texture2D;

		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		content.maxIndex = chargeData.lineup.Count - 1;
		int num = Math.Min(chargeData.lineup.Count, numCacheItem);
		for (int i = 0; i < num; i++)
		{
			var obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			OnInitializeItem(obj, 0, i);
		}

		// This is one of two readiness flags, and FinishInitialize checks both.
		clientReady = true;
		FinishInitialize();
	}

	public void FinishPurchaseItemInit()
	{
		purchaseReady = true;
		FinishInitialize();
	}

	private void FinishInitialize()
	{
		if (clientReady && purchaseReady)
		{
			main.gameObject.SetActive(true);

			// リストのソート
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.SortBasedOnScrollMovement();

			scrollView.ResetPosition();

			// SetProduct runs only after both flags are set, so it comes after the IAP init
			// callback.
			foreach (var item in chargeData.lineup)
			{
				item.SetProduct();
			}

			SceneManager.instance.HideLoading(0, false);
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var data = chargeData.lineup[realIdx];
		var item = obj.GetComponent<ShopLineupItem>();
		// Charge rows get no image loader and an empty description, and are always shown as the
		// COIN shop type.
		item.Init(loaders, null, data, ShopData.SHOPTYPE.COIN, string.Empty);
		
		// Non-ticket rows show 0 days. Tickets take their days from m_TicketValidDays, which gives
		// 0 through TryGetValue's default when the shop id is missing.
		if (!chargeData.lineup[realIdx].is_ticket)
		{
			item.setTicketLeftDay(0);
		}
		else
		{
			int leftDay = 0;
			m_TicketValidDays.TryGetValue(chargeData.lineup[realIdx].shopId, out leftDay);
			item.setTicketLeftDay(leftDay);
		}

		item.onClick = OnClickItem;
	}

	public void OnClickItem(ShopLineupItem item)
	{
		// Stored for RequestCheck and for the purchase callback, which compares rows against it.
		clickItem = item._data as ShopData.StoneLineupItem;

		RequestCheck();
	}

	public void RequestCheck()
	{
		// Zero-priced items stop with an error dialog before anything is sent to the server.
		if (clickItem.tradePrice == 0)
		{
			SceneManager.instance.AddScene(SceneId.ErrorDialog, new ProtocolService.DefaultService(){
				resultCode = ProtocolResultCode.None,
				errorCode = ErrorCode.SHOP_COST_MONEY_ZERO.ToText()
			});
			return;
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/stone/check/";
		service.request.param.Add("shop_id", clickItem.shopId);
		service.onRecieveResponse += OnReceiveCheck;

		// This overlay is hidden at the start of OnReceiveCheck, before the status is examined.
		SceneManager.instance.ShowLoading(false, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}

	public void OnReceiveCheck(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading(0, false);

		var param = service.responseObject.param;
		object val = null;

		// A missing status is treated as 0, which lets the purchase proceed.
		int status = 0;
		if (param.TryGetValue("status", out val))
		{
			status = int.Parse(val.ToString());
		}

		// After a successful ticket purchase, this value becomes the row's new remaining days.
		int ticket_left = 0;
		if (param.TryGetValue("ticket_valid", out val))
		{
			ticket_left = int.Parse(val.ToString());
		}

		if (status == 0)
		{
			if (clickItem.product != null)
			{
				//BGM音量下げ

				SoundManager sndmanager = MonoSingleton<SoundManager>.instance;
				sndmanager.FadeOutBGM(0, 0.5f);
				// The mask is hidden again in the callback on every outcome, together with the BGM
				// fade-in.
				maskDuringPurchasing.SetActive(true);

				IapManager.instance.InitiatePurchase(clickItem.product,
				                                     (bool isCancel, int result_status) =>
				{
					//BGM音量復元
					
					SoundManager sndmanager1 = MonoSingleton<SoundManager>.instance;
					sndmanager1.FadeInBGM(0, 1);
					
					maskDuringPurchasing.SetActive(false);
					
					// Cancellation is checked before result_status, so a cancelled purchase never
					// shows an error dialog.
					if (isCancel)
					{
						resultPopup.Show(Localization.Get("SHOP_CANCELED_BUY"));
					}
					else if (result_status == 0)
					{
						resultPopup.Show(clickItem.name + Localization.Get("SHOP_BOUGHT"));
						// Without the includeInactive argument only active rows are searched. The
						// loop stops at the first row whose data equals the clicked item.
						foreach (var itemInstance in scrollView.GetComponentsInChildren<ShopLineupItem>())
						{
							if (itemInstance._data.Equals(clickItem))
							{
								itemInstance.plusBuyedCount();

								//チケットの場合
								ShopData.StoneLineupItem stoneData = itemInstance._data as ShopData.StoneLineupItem;

								if (!stoneData.is_ticket)
								{
									if(stoneData.iconData.announce_flg)
										AppsFlyerEvent.SendPurchaseSetEvent(stoneData.product_id);
									itemInstance.setTicketLeftDay(0);
								}
								else
								{
									int leftDay = 0;
									// Updates the existing entry or adds a new one, so later row
									// initialisation shows the new day count.
									if(m_TicketValidDays.TryGetValue(stoneData.shopId, out leftDay))
									{
										m_TicketValidDays[stoneData.shopId] = ticket_left;
									}
									else
									{
										//new data add.
										m_TicketValidDays.Add(stoneData.shopId, ticket_left);
									}
									itemInstance.setTicketLeftDay(ticket_left);
									AppsFlyerEvent.SendPurchaseTicketEvent(stoneData.product_id);
								}
								
								break;
							}
						}
					}
					else
					{
						//App Store 落ち対応 レシート検証失敗時はエラーメッセージ表示
						ErrorCode errCode = ErrorCode.SERVER_DEFAULT_ERROR;
						// Values 1 to 4 map to specific errors, and any other non-zero value keeps
						// SERVER_DEFAULT_ERROR.
						switch(result_status)
						{
							case 1:
								errCode = ErrorCode.SHOP_INVALID_PARAM;
								break;
							case 2:
								errCode = ErrorCode.SHOP_INVALID_RECEIPT;
								break;
							case 3:
								errCode = ErrorCode.SHOP_PURCHASED;
								break;
							case 4:
								errCode = ErrorCode.SHOP_ILLEGAL_DATA;
								break;
						}

						SceneManager.instance.AddScene(SceneId.ErrorDialog, new ProtocolService.DefaultService(){
							resultCode = ProtocolResultCode.None,
							errorCode = errCode.ToText()
						});
					}
				});
			}
			else
			{
				Alert.cautionDesc = "IAP item is null";
				SceneManager.instance.AddScene(SceneId.Alert);
			}
		}
		else
		{
			string msg = string.Empty;
			// Statuses 1 to 3 show a localized limit message. Status 4 shows maintenance details
			// and returns, and other values reach Show with an empty message.
			switch (status)
			{
				case 1:
					msg = Localization.Get("SHOP_MONEY_LIMIT");
					break;
				case 2:
					msg = Localization.Get("SHOP_COUNT_LIMIT");
					break;
				case 3:
					msg = Localization.Get("SHOP_TIME_LIMIT");
					break;
				case 4:
					if (param.TryGetValue("mainte", out val))
					{
						maintePopup.Show(val as IDictionary<string, object>);
					}
					else
					{
						SceneManager.instance.AddScene(SceneId.ErrorDialog, new ProtocolService.DefaultService(){
							resultCode = ProtocolResultCode.None,
							errorCode = ErrorCode.SHOP_NODATA_MAINTENAUNCE.ToText()
						});
					}
					return;
			}

			resultPopup.Show(msg);
		}
	}

	public void OnClickHistory()
	{
		SceneManager.instance.AddScene(SceneId.ShopHistory, new ShopData.HistoryBootParam(ShopData.SHOPTYPE.COIN));
	}

	public void OnClickReturn()
	{
		SceneManager.instance.ChangeScene(SceneId.Shop);
	}

	public void OnClickClose()
	{
		// The popup scene is removed before the caller's reload callback runs.
		SceneManager.instance.RemoveScene(SceneId.ShopChargePopup);

		if (onReloadStone != null) {
			onReloadStone();
		}
	}
}
