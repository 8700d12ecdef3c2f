/*
 * Exercises the shop screens against a fake server. Each test enters from the footer, the header
 * or a My Page entrance, waits until the scene's main object is shown, then taps rows and popups
 * and checks labels, popup states and the fields of the trade requests. OpenShop goes from the
 * footer to the shop top and taps one shop's button, leaving the caller to wait for the scene that
 * opens. Shown and Rows read a component's main object and scroll view. Several tests swap a
 * server reply mid-test to drive the refusal paths, including the gem charge check and the store's
 * answer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The shops: the top (shop/top/), the basic shops (shop/, shop/trade/), the gem charge
	/// (shop/stone/, shop/stone/check/, the store), the darkness shop (shop/darkness/) and the event
	/// shop (shop/event/, shop/event/trade/).</summary>
	public class ShopTests
	{
		/// <summary>
		/// Returns before the tapped shop has opened; each caller waits for its own scene with
		/// Shown&lt;T&gt;, and disposes the host with using.
		/// </summary>
		internal static Host OpenShop(ShopData.SHOPTYPE type)
		{
			var host = LogIn();
			host.Game.Call("Footer", "OnPressShop");
			// The tap below looks the shop buttons up, so the wait also requires the shop top's
			// main object to be active.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Shop && Shown<Shop.Shop>()));
			// The path is "Shop/Shop" plus the enum name, for example "Shop/ShopITEM" for
			// SHOPTYPE.ITEM.
			host.Game.Tap("Shop/Shop" + type);
			return host;
		}

		static bool Shown<T>() where T : Component
		{
			// Returns false while no such component exists, so it can be polled before the scene
			// has loaded.
			var c = Object.FindObjectOfType<T>();
			return c != null && ((GameObject)Get(c, "main")).activeSelf;
		}

		static List<ShopLineupItem> Rows<T>() where T : Component
		{
			// GetComponentsInChildren without includeInactive skips inactive rows, so only rows
			// under this component's scroll view that are shown are returned, in hierarchy order.
			return ((UIScrollView)Get(Object.FindObjectOfType<T>(), "scrollView")).GetComponentsInChildren<ShopLineupItem>().ToList();
		}

		[Fact]
		public void TopShowsTheCampaignAndEachShopsMark()
		{
			using var host = LogIn();
			host.Game.Call("Footer", "OnPressShop");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Shop && Shown<Shop.Shop>()));
			// The top is filled from "shop/top/": the campaign text, the event's time left and
			// each button's marks.
			Assert.Contains("shop/top/", host.Urls);
			var shop = Object.FindObjectOfType<Shop.Shop>();
			Assert.Equal("Charge campaign: +10% gems until Sunday", Text(shop, "chargeCampaignLabel"));
			Assert.Equal("3 days left", Text(shop, "eventTimeLabel"));
			// ToDictionary keyed by ShopType throws if two buttons share a type, so this also
			// checks that each shop has one button.
			var buttons = ((List<GotoShopButton>)Get(shop, "gotoButtons")).ToDictionary(b => b.ShopType);
			Assert.True(((GameObject)Get(buttons[ShopData.SHOPTYPE.COIN], "newMark")).activeSelf);
			Assert.True(((GameObject)Get(buttons[ShopData.SHOPTYPE.ITEM], "saleMark")).activeSelf);
			// GEM is unlocked with the default reply, unlike in LockedGemShopStaysShut.
			Assert.False(buttons[ShopData.SHOPTYPE.GEM].isLocked);
			Assert.True(((GameObject)Get(buttons[ShopData.SHOPTYPE.GEM], "announceMark")).activeSelf);
			Assert.True(((GameObject)Get(buttons[ShopData.SHOPTYPE.MEDAL], "saleMark")).activeSelf);
			Assert.True(((GameObject)Get(buttons[ShopData.SHOPTYPE.PACK], "newMark")).activeSelf);
			Assert.False(((GameObject)Get(buttons[ShopData.SHOPTYPE.MAGIC_ORE], "saleMark")).activeSelf);
		}

		[Fact]
		public void APackShopLockedOnTheDeviceTakesNoTap()
		{
			using var host = LogIn();
			// The pack lock is a device setting, set here before the shop is opened.
			SystemSetting.instance.m_bPackShopLock = true;
			host.Game.Call("Footer", "OnPressShop");
			Assert.True(host.WaitFor(() => Shown<Shop.Shop>()));
			host.Game.Tap("Shop/ShopPACK");
			host.Game.Wait(1f);
			// The tap on the locked pack button leaves the game on the Shop scene, with the
			// packLock object shown.
			Assert.Equal(SceneId.Shop, host.Game.CurrentScene);
			Assert.True(((GameObject)Get(Object.FindObjectOfType<Shop.Shop>(), "packLock")).activeSelf);
		}

		[Fact]
		public void LockedGemShopStaysShut()
		{
			using var host = LogIn();
			// The whole top reply is replaced with only unlock_gemshop 0, so the GEM tap neither
			// changes the scene nor requests "shop/".
			host.Server.Replies["shop/top/"] = new Dictionary<string, object> { { "unlock_gemshop", 0 } };
			host.Game.Call("Footer", "OnPressShop");
			Assert.True(host.WaitFor(() => Shown<Shop.Shop>()));
			host.Game.Tap("Shop/ShopGEM");
			host.Game.Wait(1f);
			Assert.Equal(SceneId.Shop, host.Game.CurrentScene);
			Assert.DoesNotContain("shop/", host.Urls);
		}

		[Fact]
		public void ItemShopBuysWithCoins()
		{
			using var host = OpenShop(ShopData.SHOPTYPE.ITEM);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShopBasic && Shown<ShopBase>()));
			// The item shop's lineup request carries shop_type 2, the same value its trade sends
			// below.
			Assert.Equal(2, host.Request("shop/")["shop_type"]);
			var rows = Rows<ShopBase>();
			Assert.Equal(new[] { "Stamina Potion", "Gold Key x3", "Starter Set" }, rows.Select(r => Text(r, "productNameLabel")));
			Assert.Equal("4/5", Text(rows[0], "remainLabel"));
			// Coins are a purchase: no currency shown, the price moves the coins held.
			Assert.False(((ShopCurrency)Get(Object.FindObjectOfType<ShopBase>(), "currency")).gameObject.activeSelf);
			// The confirm popup shows coins before and after: 1500 held, less the 250 price, gives
			// 1250, which is the trade_price sent.
			rows[1].OnTapBuyButton();
			var confirm = (ShopConfirmPopup)Get(Object.FindObjectOfType<ShopBase>(), "confirmPopup");
			Assert.Equal(1500, ((ShopCurrency)Get(confirm, "beforeOwn")).num);
			Assert.Equal(1250, ((ShopCurrency)Get(confirm, "afterOwn")).num);
			// OnClickYes sends "shop/trade/" and, on success, opens the result popup with its
			// title shown.
			confirm.OnClickYes();
			Assert.True(host.WaitFor(() => ((ShopResultPopup)Get(Object.FindObjectOfType<ShopBase>(), "resultPopup")).gameObject.activeSelf));
			var sent = host.Request("shop/trade/");
			Assert.Equal(2, sent["shop_type"]);
			Assert.Equal("202", sent["shop_id"]);
			Assert.Equal(250, sent["trade_price"]);
			// A single-item trade here sends no trade_num; the gem shop's trade below does send
			// one.
			Assert.False(sent.ContainsKey("trade_num"));
			var result = (ShopResultPopup)Get(Object.FindObjectOfType<ShopBase>(), "resultPopup");
			Assert.True(((UILabel)Get(result, "title")).gameObject.activeSelf);
			// The reply's counts reach the rows: one more potion bought.
			Assert.Equal("3/5", Text(rows[0], "remainLabel"));
		}

		[Fact]
		public void GemShopExchangesUpToWhatTheGemsAndTheLimitAllow()
		{
			using var host = OpenShop(ShopData.SHOPTYPE.GEM);
			Assert.True(host.WaitFor(() => Shown<ShopBase>()));
			var shop = Object.FindObjectOfType<ShopBase>();
			// The gem shop shows the gems held as its currency: 2400.
			Assert.Equal(2400, ((ShopCurrency)Get(shop, "currency")).num);
			// 2400 gems buy 24 potions at 100, but only 4 of the limit of 5 are left.
			Rows<ShopBase>()[0].OnTapBuyButton();
			var confirm = (ShopConfirmPopup)Get(shop, "confirmPopup");
			// Each loop is one press of plus, down then up; six presses try to go past the cap,
			// and the count stops at 4.
			for (int i = 0; i < 6; i++) { confirm.OnDownPlus(); confirm.OnUpPlus(); }
			Assert.Equal(4, confirm.lineupItem.itemCount);
			// 2400 less 4 × 100 leaves 2000.
			Assert.Equal(2000, ((ShopCurrency)Get(confirm, "afterOwn")).num);
			confirm.OnClickYes();
			Assert.True(host.WaitFor(() => host.Urls.Contains("shop/trade/")));
			// trade_num is sent as the string "4", while shop_type 3 is a number.
			Assert.Equal("4", host.Request("shop/trade/")["trade_num"]);
			Assert.Equal(3, host.Request("shop/trade/")["shop_type"]);
		}

		[Fact]
		public void SoldOutItemIsNotOffered()
		{
			using var host = OpenShop(ShopData.SHOPTYPE.ITEM);
			Assert.True(host.WaitFor(() => Shown<ShopBase>()));
			var starter = Rows<ShopBase>()[2];
			// A sold-out row shows its mask, and a buy tap on it opens no popup and sends no
			// trade.
			Assert.True(((GameObject)Get(starter, "soldOutMask")).activeSelf);
			starter.OnTapBuyButton();
			host.Game.Wait(0.5f);
			Assert.False(((GameObject)Get(Object.FindObjectOfType<ShopBase>(), "popupBase")).activeSelf);
			Assert.DoesNotContain("shop/trade/", host.Urls);
		}

		[Fact]
		public void TradeRefusalsAreTold()
		{
			using var host = OpenShop(ShopData.SHOPTYPE.ITEM);
			Assert.True(host.WaitFor(() => Shown<ShopBase>()));
			var shop = Object.FindObjectOfType<ShopBase>();
			var result = (ShopResultPopup)Get(shop, "resultPopup");
			// Over the limit: the result tells it.
			host.Server.Replies["shop/trade/"] = new Dictionary<string, object> { { "status", 9 } };
			// The swapped reply applies to this trade, so the result popup shows
			// SHOP_LIMIT_OVER_FORMAT with its title hidden, unlike a successful trade.
			Rows<ShopBase>()[1].OnTapBuyButton();
			((ShopConfirmPopup)Get(shop, "confirmPopup")).OnClickYes();
			Assert.True(host.WaitFor(() => result.gameObject.activeSelf));
			Assert.Equal("SHOP_LIMIT_OVER_FORMAT", Text(result, "msgLabel"));
			Assert.False(((UILabel)Get(result, "title")).gameObject.activeSelf);
			// OK closes the result, so the second attempt starts again from the shop.
			result.OnClickOK();
			// Short of coins: the go-to-charge popup takes over.
			host.Server.Replies["shop/trade/"] = new Dictionary<string, object> { { "status", 4 } };
			Rows<ShopBase>()[1].OnTapBuyButton();
			((ShopConfirmPopup)Get(shop, "confirmPopup")).OnClickYes();
			// The go-to-charge popup belongs to ApplicationManager rather than to the shop, so it
			// is fetched there.
			var gotoShop = ApplicationManager.instance.gotoShopPopup;
			// The wait is on its description text, which tells this refusal apart from the one
			// before.
			Assert.True(host.WaitFor(() => Text(gotoShop, "descLabel") == "SHOP_NOT_ENOUGH_COIN"));
			Assert.True(gotoShop.gameObject.activeSelf);
			// Closing it closes the shop's popup too.
			gotoShop.OnCancel();
			Assert.False(result.gameObject.activeSelf);
			Assert.False(((GameObject)Get(shop, "popupBase")).activeSelf);
		}

		[Fact]
		public void GemPurchaseIsRefusedByTheStore()
		{
			using var host = LogIn();
			// The header's plus button opens the charge screen as its own scene, ShopChargePopup,
			// listing the rows of "shop/stone/".
			host.Game.Call("Header", "OnTapPlusBtn");
			Assert.True(host.WaitFor(() => Shown<ShopCharge>()));
			Assert.Equal(SceneId.ShopChargePopup, host.Game.CurrentScene);
			var rows = Rows<ShopCharge>();
			Assert.Equal(new[] { "60 Gems", "320 Gems", "30-Day Pass" }, rows.Select(r => Text(r, "productNameLabel")));
			// The store's price replaces the listed one.
			Assert.Equal(120, ((ShopData.LineupItem)Get(rows[0], "_data")).tradePrice);
			// The pass still has 12 days: no buy button, the days left instead.
			Assert.False(((GameObject)Get(rows[2], "buyButtonRoot")).activeSelf);
			Assert.True(((GameObject)Get(rows[0], "buyButtonRoot")).activeSelf);
			// The tap sends "shop/stone/check/" with the row's shop_id, 301; the store then
			// refuses, and the popup reads SHOP_CANCELED_BUY.
			rows[0].OnTapBuyButton();
			var popup = (ShopPurchaseResultPopup)Get(Object.FindObjectOfType<ShopCharge>(), "resultPopup");
			Assert.True(host.WaitFor(() => popup.gameObject.activeSelf && Text(popup, "msgLabel") != ""));
			Assert.Equal("301", host.Request("shop/stone/check/")["shop_id"]);
			Assert.Equal("SHOP_CANCELED_BUY", Text(popup, "msgLabel"));
			// After the refusal the purchasing mask is hidden again and the coins held stay at
			// 1500.
			Assert.False(((GameObject)Get(Object.FindObjectOfType<ShopCharge>(), "maskDuringPurchasing")).activeSelf);
			Assert.Equal(1500, DataManager.instance.playerData.coin);
		}

		[Fact]
		public void ChargeCheckStopsThePurchase()
		{
			using var host = LogIn();
			host.Game.Call("Header", "OnTapPlusBtn");
			Assert.True(host.WaitFor(() => Shown<ShopCharge>()));
			var charge = Object.FindObjectOfType<ShopCharge>();
			var popup = (ShopPurchaseResultPopup)Get(charge, "resultPopup");
			host.Server.Replies["shop/stone/check/"] = new Dictionary<string, object> { { "status", 2 } };
			// The check reply was swapped before this tap; its status ends the purchase with
			// SHOP_COUNT_LIMIT in the result popup.
			Rows<ShopCharge>()[0].OnTapBuyButton();
			Assert.True(host.WaitFor(() => Text(popup, "msgLabel") == "SHOP_COUNT_LIMIT"));
			// Maintenance of the store shows its own popup.
			host.Server.Replies["shop/stone/check/"] = new Dictionary<string, object>
			{
				{ "status", 4 },
				{ "mainte", new Dictionary<string, object> { { "mainte_title", "Store maintenance" }, { "mainte_desc", "Back soon." }, { "mainte_notime_flg", 1 } } },
			};
			// With a mainte block in the check reply, the charge screen shows its own maintenance
			// popup: the title, and with mainte_notime_flg set, the description in noTimeLabel;
			// the scene stays ShopChargePopup.
			Rows<ShopCharge>()[0].OnTapBuyButton();
			var mainte = (SingleMaintenauncePopup)Get(charge, "maintePopup");
			Assert.True(host.WaitFor(() => Text(mainte, "titleLabel") == "Store maintenance"));
			Assert.Equal("Back soon.", Text(mainte, "noTimeLabel"));
			Assert.Equal(SceneId.ShopChargePopup, host.Game.CurrentScene);
		}

		[Fact]
		public void ChargeRefusesAnItemWithoutPrice()
		{
			using var host = LogIn();
			// The store doesn't sell gem_999 and the server gives no price.
			host.Server.Replies["shop/stone/"] = new Dictionary<string, object>
			{
				{ "products", new object[] { "gem_60" } },
				{ "shopdata", new object[] { new Dictionary<string, object> { { "shop_id", "309" }, { "product_id", "gem_999" }, { "name", "Lost Gems" }, { "icondata", new Dictionary<string, object> { { "category", 4 } } } } } },
			};
			host.Game.Call("Header", "OnTapPlusBtn");
			Assert.True(host.WaitFor(() => Shown<ShopCharge>()));
			// The only row sells gem_999, which the store's products lack and which has no price,
			// so the tap ends in the error dialog before any check request.
			Rows<ShopCharge>()[0].OnTapBuyButton();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ErrorDialog));
			Assert.DoesNotContain("shop/stone/check/", host.Urls);
		}

		[Fact]
		public void DarknessShopSellsForCoins()
		{
			using var host = LogIn();
			// The darkness shop opens from its My Page entrance rather than the shop top, and
			// requests "shop/darkness/" with shop_type 9.
			host.Game.Call("MyPageShopDarknessEntrance", "OnClickGotoShop");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShopDarkness && Shown<ShopDarkness>()));
			Assert.Equal(9, host.Request("shop/darkness/")["shop_type"]);
			var shop = Object.FindObjectOfType<ShopDarkness>();
			Assert.Equal("Welcome, traveller. Only coins speak here.", Text(shop, "masterTextLabel"));
			Assert.Equal("Closes 2030/12/31 23:59", Text(shop, "endTimeLabel"));
			Assert.Equal(new Vector3(80, 40, 0), ((UITexture)Get(shop, "masterIconTexture")).transform.localPosition);
			var rows = Rows<ShopDarkness>();
			Assert.Equal(new[] { "Cyra", "Wind Charm" }, rows.Select(r => Text(r, "productNameLabel")));
			// The buy goes through the same confirm and result popups as the basic shops; the
			// trade is "shop/trade/" with shop_type 9, price 800, and the row then reads 1/3.
			rows[1].OnTapBuyButton();
			((ShopConfirmPopup)Get(shop, "confirmPopup")).OnClickYes();
			Assert.True(host.WaitFor(() => ((ShopResultPopup)Get(shop, "resultPopup")).gameObject.activeSelf));
			var sent = host.Request("shop/trade/");
			Assert.Equal(9, sent["shop_type"]);
			Assert.Equal("402", sent["shop_id"]);
			Assert.Equal(800, sent["trade_price"]);
			Assert.Equal("1/3", Text(rows[1], "remainLabel"));
		}

		[Fact]
		public void EventShopExchangesForTheEventsItems()
		{
			using var host = OpenShop(ShopData.SHOPTYPE.EVENT);
			// The event shop opens its own scene, with one banner per event, two here.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShopEvent && Shown<Shop.ShopEvent>()));
			var shop = Object.FindObjectOfType<Shop.ShopEvent>();
			var banners = ((UIScrollView)Get(shop, "bannerScrollView")).GetComponentsInChildren<ShopEventBannerPrefab>();
			Assert.Equal(2, banners.Length);
			// Tapping the first banner fills the item list with that event's rows.
			banners[0].OnClickEventBanner();
			// The rows are matched by type name, not by type, and are read from the item scroll
			// view only.
			var items = ((UIScrollView)Get(shop, "itemScrollView")).GetComponentsInChildren<Component>().Where(c => c.GetType().Name == "ShopMultiCostLineupItem").ToList();
			Assert.Equal(new[] { "Aria", "Stamina Potion" }, items.Select(i => Text(i, "productNameLabel")));
			// Each row shows its prices, and the held event currencies are shown.
			Assert.Equal(new[] { "30", "2" }, Labels("itemPrefab(Clone)/Cost1/priceLabel").Take(1).Concat(Labels("itemPrefab(Clone)/Cost2/priceLabel")));
			// Only two currency slots are shown, holding 48 and 3; the third slot is hidden.
			Assert.Equal(new[] { "48", "3" }, Labels("currencyViewer/Currency1/numLabel").Concat(Labels("currencyViewer/Currency2/numLabel")));
			Assert.False(Util.Shown("currencyViewer/Currency3"));
			// The first is the row prefab's.
			host.Game.Call("ShopMultiCostLineupItem[2]", "OnTapExchangeButton");
			var costs = Get(Get(shop, "confirmPopup"), "costList");
			// The confirm popup shows one cost line per price the row has: two of its three slots
			// are active.
			Assert.Equal(new[] { true, true, false }, List(costs).Select(c => ((GameObject)Get(c, "baseObject")).activeSelf));
			var confirm = Get(shop, "confirmPopup");
			var aria = (ShopData.LineupItem)Get(items[0], "data");
			Assert.Equal("501", aria.shopId);
			// Aria needs 30 Gold Keys and 2 tickets: one of each kind held allows only 1.
			for (int i = 0; i < 3; i++) Invoke(confirm, "OnDownPlus");
			// Three presses of plus still leave the count at 1.
			Assert.Equal(1, aria.itemCount);
			Invoke(confirm, "OnClickYes");
			Assert.True(host.WaitFor(() => host.Urls.Contains("shop/event/trade/")));
			var sent = host.Request("shop/event/trade/");
			Assert.Equal(8, sent["shop_type"]);
			Assert.Equal("501", sent["shop_id"]);
			Assert.Equal("1", sent["trade_num"]);
			// trade_prices maps each currency id to its price as strings: "102" to "30" and "103"
			// to "2".
			var prices = (Dictionary<string, object>)sent["trade_prices"];
			Assert.Equal("30", prices["102"]);
			Assert.Equal("2", prices["103"]);
			// The reply's balances replace the ones held.
			Assert.True(host.WaitFor(() => ((List<ShopData.ShopEventData.EventCurrency>)Get(Get(shop, "eventShopData"), "currency"))[0].num == 43));
			// After the trade reply, the result popup is shown as well.
			Assert.True(((ShopResultPopup)Get(shop, "resultPopup")).gameObject.activeSelf);
		}
	}
}
