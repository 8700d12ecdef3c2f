/*
 * Drives the present box and the serial-code screen. Open logs in on a fresh Host and opens the
 * box from My Page, so a test can set host.Server.Replies before the first present/ request. Rows
 * steps the engine a moment so rows dropped by a re-render are gone, then reads the PresentItem
 * rows of the active tab. Without builds the next present/ reply from the data file minus the
 * given ids, and is set before the action so the re-fetch shows what is left. Ids turns a
 * request's id array into ints for comparison. SerialTests types codes key by key and checks what
 * the confirm popup sends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The present box: list, receive one and all, sell, history, pack open and the filters.</summary>
	public class PresentTests
	{
		static Present Open(Host host)
		{
			// Logs in inside Open, unlike Util.LogIn elsewhere, so replies set on the new Host are
			// already in place.
			host.LogIn();
			// Calls the box button's handler directly, with null as its argument.
			Util.Find<MyPage>().OnPressBox(null);
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Present)));
			host.Game.Wait(1f);
			return Util.Find<Present>();
		}

		/// <summary>The rows shown (a re-render drops the old rows at the end of the frame).</summary>
		static List<PresentItem> Rows(Present present)
		{
			// Without this step, rows from the previous render can still be counted.
			Engine.Step(0.01f);
			return present.ActiveTabView.GetComponentsInChildren<PresentItem>().ToList();
		}

		static PresentItem Row(Present present, string name)
		{
			// First throws if no row has that name, so a missing gift fails the test here.
			return Rows(present).First(r => r.data.name == name);
		}

		/// <summary>The data file's gifts without the ones given, for the reply after a receive.</summary>
		static Dictionary<string, object> Without(params int[] ids)
		{
			var reply = Util.Data("present/");
			// Keeps each gift whose "id" is not among the given ones; ids are cast to int, so the
			// data must hold them as int.
			reply["presents"] = ((object[])reply["presents"]).Where(p => !ids.Contains((int)((Dictionary<string, object>)p)["id"])).ToArray();
			return reply;
		}

		static List<int> Ids(object param)
		{
			// Convert.ToInt32 lets ids sent as any numeric type compare as ints.
			return ((object[])param).Select(System.Convert.ToInt32).ToList();
		}

		[Fact]
		public void TheBoxListsTheGiftsNewestFirst()
		{
			using var host = new Host();
			var present = Open(host);
			Assert.Contains("present/", host.Urls);
			// The default data holds four gifts.
			Assert.Equal(4, present.ActiveTabView.ItemCount);
			Assert.Equal(new[] { "Starter Pack", "Silver Ring", "Bram", "Stamina Potion" }, Rows(present).Select(r => r.data.name));
			// The pack row's button says open, while every other gift row says receive.
			Assert.Equal(new[] { "PRESENT_OPEN", "PRESENT_RECEIVE", "PRESENT_RECEIVE", "PRESENT_RECEIVE" }, Rows(present).Select(r => ((UILabel)Util.Get(r, "_buttonLabel")).text));
			Assert.Equal("2027-01-12 18:30", ((UILabel)Util.Get(Row(present, "Silver Ring"), "_date")).text);
			// The rarity comes from the gift's data, 2 for Bram.
			Assert.Equal(2, Row(present, "Bram").data.rare);
		}

		[Fact]
		public void ReceivingOneGiftSendsItsIdAndShowsTheRest()
		{
			using var host = new Host();
			var present = Open(host);
			// Set before the press, so the refetch after the receive returns the gifts without
			// 501.
			host.Server.Replies["present/"] = Without(501);
			Row(present, "Stamina Potion").OnPressButton();
			host.Game.Wait(1f);
			// One receive sends a list holding only that gift's id.
			Assert.Equal(new List<int> { 501 }, Ids(host.Request("present/")["receive"]));
			Assert.Equal(3, present.ActiveTabView.ItemCount);
			// Rows kept inactive may linger, so only active rows are checked.
			Assert.DoesNotContain(Rows(present), r => r.gameObject.activeInHierarchy && r.data.name == "Stamina Potion");
		}

		[Fact]
		public void ReceivingAllAsksFirstThenSendsTheAllMode()
		{
			using var host = new Host();
			var present = Open(host);
			var confirm = (ConfirmPopup)Util.Get(present, "confirmPopup");
			present.OnClickAllGetButton();
			Assert.True(confirm.gameObject.activeSelf);
			// Set before the confirm so the refetch shows an empty box.
			host.Server.Replies["present/"] = Without(501, 502, 503, 504);
			confirm.OnClickYes();
			host.Game.Wait(1f);
			// Receiving all sends rcvmode "1".
			Assert.Equal("1", host.Request("present/")["rcvmode"]);
			Assert.Equal(0, present.ActiveTabView.ItemCount);
		}

		[Fact]
		public void ReceivingTheShownGiftsSendsTheFilteredIdsInOrder()
		{
			using var host = new Host();
			var present = Open(host);
			// Sorts by time limit ascending with no filter; the ids are sent in that shown order,
			// 501 to 504.
			present.ChangeSortSettings(PresentSortMenu.TYPE.TIMELIMIT, PresentOrderType.ORDER.ASCENDING, PresentFilterType.FILTER.ALL);
			present.OnClickItemGetButton();
			((ConfirmPopup)Util.Get(present, "confirmPopup")).OnClickYes();
			host.Game.Wait(1f);
			Assert.Equal(new List<int> { 501, 502, 503, 504 }, Ids(host.Request("present/")["receive"]));
		}

		[Fact]
		public void FiltersPickCategoriesAndTheTicketItem()
		{
			using var host = new Host();
			var present = Open(host);
			var tab = present.ActiveTabView;
			present.ChangeSortSettings(PresentSortMenu.TYPE.TIMELIMIT, PresentOrderType.ORDER.DESC, PresentFilterType.FILTER.ACCESSORY);
			// The accessory filter leaves only the Silver Ring active.
			Assert.Equal(new[] { "Silver Ring" }, Rows(present).Where(r => r.gameObject.activeSelf).Select(r => r.data.name));
			present.ChangeSortSettings(PresentSortMenu.TYPE.TIMELIMIT, PresentOrderType.ORDER.DESC, PresentFilterType.FILTER.BATTLETICKET);
			Assert.Equal(1, tab.ItemCount);
			// The battle-ticket filter shows one gift and a label naming it, with the order text
			// added.
			Assert.Equal(Localization.Format("PRESENT_DISP_ONLY_FORMAT", "Gacha Ticket") + Localization.Get("PRESENT_ORDER_ADD"), ((UILabel)Util.Get(tab, "labelSortFilter")).text);
			present.ChangeSortSettings(PresentSortMenu.TYPE.TIMELIMIT, PresentOrderType.ORDER.DESC, PresentFilterType.FILTER.ITEM);
			Assert.Equal(1, tab.ItemCount);
			present.ChangeSortSettings(PresentSortMenu.TYPE.TIMELIMIT, PresentOrderType.ORDER.DESC, PresentFilterType.FILTER.CHARACTER);
			Assert.Equal(1, tab.ItemCount);
		}

		[Fact]
		public void SellingSendsTheChosenIdsAndTheirTotal()
		{
			using var host = new Host();
			var present = Open(host);
			present.OnChangeSellMode();
			// Sell mode shows only the gifts that can be sold, here the Silver Ring and Bram.
			Assert.Equal(new[] { "Silver Ring", "Bram" }, Rows(present).Where(r => r.gameObject.activeSelf).Select(r => r.data.name));
			Row(present, "Silver Ring").OnPressButton();
			Row(present, "Bram").OnPressButton();
			var tab = present.ActiveTabView;
			// Two picked out of a limit of ten; their prices add up to 450.
			Assert.Equal("2/10", ((UILabel)Util.Get(tab, "selCountLabel")).text);
			Assert.Equal("450", ((UILabel)Util.Get(tab, "totalGranLabel")).text);
			present.OnSellSelected();
			var popup = (PresentSellPopup)Util.Get(tab, "sellPopup");
			Assert.True(popup.gameObject.activeSelf);
			Assert.True(((Commons.LongTap)Util.Get(popup, "doneBtn")).isEnabled);
			host.Server.Replies["present/"] = Without(502, 503);
			popup.OnDone();
			host.Game.Wait(1f);
			var sell = host.Request("present/");
			// Selling uses rcvmode "100" with the picked ids and their total price.
			Assert.Equal("100", sell["rcvmode"]);
			// The ids are sent as 503 then 502.
			Assert.Equal(new List<int> { 503, 502 }, Ids(sell["receive"]));
			Assert.Equal(450, System.Convert.ToInt32(sell["price"]));
		}

		[Fact]
		public void SellingStopsAtTheServersLimitAndARareItemNeedsTheCheck()
		{
			using var host = new Host();
			var reply = Util.Data("present/");
			// The reply's options set sellmax to 1, and the added Gale Tome carries a skill_rare
			// of 30.
			reply["options"] = new Dictionary<string, object> { { "sellmax", 1 } };
			reply["presents"] = ((object[])reply["presents"]).Append(new Dictionary<string, object> { { "id", 505 }, { "category", 8 }, { "type", 0 }, { "mid", 2003 }, { "num", 1 }, { "name", "Gale Tome" }, { "skill_rare", 30 }, { "sndtime", "2026-12-13 09:00" }, { "price", 800 } }).ToArray();
			host.Server.Replies["present/"] = reply;
			var present = Open(host);
			present.OnChangeSellMode();
			Row(present, "Gale Tome").OnPressButton();
			Row(present, "Bram").OnPressButton();
			var tab = present.ActiveTabView;
			// Once one gift is picked, the second tap is ignored: the count stays 1/1 and Bram is
			// not selected.
			Assert.Equal("1/1", ((UILabel)Util.Get(tab, "selCountLabel")).text);
			Assert.False(Row(present, "Bram").data.selected);
			present.OnSellSelected();
			var popup = (PresentSellPopup)Util.Get(tab, "sellPopup");
			var done = (Commons.LongTap)Util.Get(popup, "doneBtn");
			Assert.True(((GameObject)Util.Get(popup, "caution")).activeSelf);
			// With the Gale Tome picked, the popup shows its caution and the done button stays
			// greyed until the check is ticked.
			Assert.False(done.isEnabled);
			popup.OnTapCheck();
			Assert.True(done.isEnabled);
		}

		[Fact]
		public void APackOpensThroughItsPopupAndTheListIsFetchedAgain()
		{
			using var host = new Host();
			var present = Open(host);
			var popup = (PresentPackItemOpenPopup)Util.Get(present, "packOpenPopup");
			Row(present, "Starter Pack").OnPressButton();
			Assert.True(popup.gameObject.activeSelf);
			// Pressing the pack row only opens the popup; no request is sent yet.
			Assert.Single(host.Urls, u => u == "present/");
			popup.OnClickPackOpen();
			host.Game.Wait(1f);
			Assert.Equal(504, System.Convert.ToInt32(host.Request("present/packopen/")["id"]));
			// Opening sends the pack's id to present/packopen/ and then fetches the box again.
			Assert.Equal(2, host.Urls.Count(u => u == "present/"));
			var success = Util.Get(popup, "successView");
			Assert.True(((GameObject)Util.Get(success, "baseGroup")).activeSelf);
		}

		[Fact]
		public void APackThatDoesNotFitShowsTheStorageCounts()
		{
			using var host = new Host();
			// A reply reporting 200 cards against a limit of 200 and 12 accessories makes the open
			// fail.
			host.Server.Replies["present/packopen/"] = new Dictionary<string, object> { { "own_card", 200 }, { "card_limit", 200 }, { "own_accs", 12 } };
			var present = Open(host);
			var popup = (PresentPackItemOpenPopup)Util.Get(present, "packOpenPopup");
			Row(present, "Starter Pack").OnPressButton();
			popup.OnClickPackOpen();
			host.Game.Wait(1f);
			var failure = Util.Get(popup, "failureView");
			Assert.True(((GameObject)Util.Get(failure, "baseGroup")).activeSelf);
			// The failure text fills the format with a line break and the reply's counts.
			Assert.Equal(Localization.Format("PRESENT_HAVE_FORMAT", System.Environment.NewLine, "200", "200", "12", "0"), ((UILabel)Util.Get(failure, "label")).text);
			// A failed open does not fetch the box again.
			Assert.Single(host.Urls, u => u == "present/");
		}

		[Fact]
		public void TheHistoryTabShowsReceivedGiftsWithoutButtons()
		{
			using var host = new Host();
			var present = Open(host);
			// The second scroll view of "viewList" is the history tab.
			var history = ((List<PresentScrollView>)Util.Get(present, "viewList"))[1];
			host.Game.Tap("HistoryToggle");
			host.Game.Wait(1f);
			Assert.Contains("present/history/", host.Urls);
			Assert.Same(history, present.ActiveTabView);
			Assert.True(history.gameObject.activeSelf);
			Assert.Equal(new[] { "Gold Key", "Coin" }, Rows(present).Select(r => r.data.name));
			// History rows hide their buttons.
			Assert.All(Rows(present), r => Assert.False(((Commons.LongTap)Util.Get(r, "_button")).gameObject.activeSelf));
			// The date is shown in the received format.
			Assert.Equal(Localization.Format("PRESENT_RECEIVED_FORMAT", "2026-12-02 10:00"), ((UILabel)Util.Get(Rows(present)[0], "_date")).text);
		}

		[Fact]
		public void BackOnTheFirstTabItsGiftsShowAgain()
		{
			using var host = new Host();
			var present = Open(host);
			host.Game.Tap("HistoryToggle");
			host.Game.Wait(1f);
			host.Game.Tap("ReceiveToggle");
			// Tapping back brings the receive tab and its four gifts up again.
			Assert.Equal("ReceiveTab", present.ActiveTabView.name);
			Assert.True(present.ActiveTabView.gameObject.activeSelf);
			Assert.Equal(4, Rows(present).Count);
		}

		[Fact]
		public void TheSortMenuAppliesTheSortOrderAndFilterChosen()
		{
			using var host = new Host();
			var present = Open(host);
			present.OpenSortPopup();
			host.Game.Wait(0.5f);
			// Taps the menu's toggles by object name: accessory filter, rarity sort, ascending
			// order.
			host.Game.Tap("FilterACCESSORY");
			host.Game.Tap("SortRARE");
			host.Game.Tap("OrderASCENDING");
			host.Game.Call("PresentSortMenu", "OnClickOk");
			// OK closes the sort menu and applies all three choices to the active tab.
			Assert.False(Util.Shown("Present/SortMenu"));
			Assert.Equal((PresentSortMenu.TYPE.RARE, PresentOrderType.ORDER.ASCENDING, PresentFilterType.FILTER.ACCESSORY), (present.ActiveTabView.SortType, present.ActiveTabView.SortOrder, present.ActiveTabView.SortFilter));
			Assert.Equal(new[] { "Silver Ring" }, Rows(present).Where(r => r.gameObject.activeSelf).Select(r => r.data.name));
		}

		[Fact]
		public void FilteringItemsTurnsTheRaritySortOff()
		{
			using var host = new Host();
			var present = Open(host);
			present.OpenSortPopup();
			host.Game.Wait(0.5f);
			host.Game.Tap("SortRARE");
			host.Game.Tap("FilterITEM");
			// Choosing the item filter moves the sort back to time limit.
			Assert.True(GameObject.Find("SortTIMELIMIT").GetComponent<UIToggle>().value);
			// The rarity sort button's collider is disabled, so it cannot be tapped while items
			// are filtered.
			Assert.False(GameObject.Find("SortRARE").GetComponent<PresentSortButtonType>().collider.enabled);
		}

		[Fact]
		public void GiftsThatDidNotFitAreListedInThePopup()
		{
			using var host = new Host();
			var reply = Util.Data("present/");
			// Two gifts are listed as not fitting, with a count of 3 set apart from them.
			reply["disables"] = new object[] { new Dictionary<string, object> { { "name", "Bram" }, { "num", 1 } }, new Dictionary<string, object> { { "name", "Silver Ring" }, { "num", 2 } } };
			reply["disablecnt"] = 3;
			host.Server.Replies["present/"] = reply;
			var present = Open(host);
			var popup = (GameObject)Util.Get(present, "limitHavePopup");
			Assert.True(popup.activeSelf);
			// Reads the popup's labels by object name, including inactive ones.
			var labels = popup.GetComponentsInChildren<UILabel>(true).ToDictionary(l => l.name, l => l.text);
			var nl = System.Environment.NewLine;
			// Each listed gift is added with the append format, its count and a line break.
			Assert.Equal(Localization.Format("CMN_ITEMS_APPEND_FORMAT", "Bram", 1, nl) + Localization.Format("CMN_ITEMS_APPEND_FORMAT", "Silver Ring", 2, nl), labels["OverflowItem"]);
			// The count label wraps the disablecnt value in the "other" text and the unit.
			Assert.Equal(Localization.Get("CMN_OTHER") + "3" + Localization.Get("CMN_SUBJECT_COUNT_UNIT"), labels["OverflowCount"]);
		}
	}
}

namespace Game.Tests
{
	/// <summary>A serial code sent from the menu (present/subscribe/): its gifts go to the present box.</summary>
	public class SerialTests
	{
		static SerialSubscribe Open(Host host, MyPage page)
		{
			// The submenu must be opened before its serial button can be pressed.
			page.OnOpenSubMenu();
			page._submenu.OnPressSubMenu(Util.Button("Serial"));
			// Waits for the serial scene, then half a second for its keypad.
			var serial = Util.WaitFind<SerialSubscribe>(host);
			host.Game.Wait(0.5f);
			return serial;
		}

		static void Type(SerialSubscribe serial, string keys)
		{
			// Each space-separated token is a key's button name, such as a digit, "bs" or "clear".
			foreach (var key in keys.Split(' ')) serial.OnPressNumber(Util.Button(key));
		}

		[Fact]
		public void ACodeIsTypedConfirmedAndSent()
		{
			using var host = Util.LogIn();
			var page = Util.Find<MyPage>();
			var serial = Open(host, page);
			var ok = (Commons.LongTap)Util.Get(serial, "okButton");
			// "bs" removes the 9 just typed, leaving the eight digits 00123456.
			Type(serial, "0 0 1 2 3 4 5 9 bs 6");
			Assert.True(ok.isEnabled);
			Assert.Equal("00123456", string.Concat(((List<UILabel>)Util.Get(serial, "numbers")).Select(l => l.text)));
			serial.OnPressOk();
			// Pressing OK copies the code into the confirm popup's label.
			Assert.Equal("00123456", ((UILabel)Util.Get(serial, "roomNoLabel")).text);
			((UIPopup)Util.Get(serial, "findConfirmPopup")).Hide(Util.Button("yes"));
			host.Game.Wait(1f);
			// The code is sent as "123456", without its two leading zeros.
			Assert.Equal("123456", host.Request("present/subscribe/")["id"]);
			var message = (FreeBattle.ErrorPopup)Util.Get(serial, "messagePopup");
			Assert.True(message.gameObject.activeSelf);
			Assert.Equal("Serial code accepted: 3 Gacha Tickets were sent to your present box.", ((UILabel)Util.Get(message, "messageLabel")).text);
			// After the accepted reply the OK button greys again.
			Assert.False(ok.isEnabled);
			serial.OnCloseDialog();
			host.Game.Wait(0.5f);
			// Closing the message returns to the submenu's main menu and leaves the serial scene.
			Assert.True(page._submenu.mainMenu.activeSelf);
			Assert.DoesNotContain(SceneId.Serial, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void AShortCodeCanNotBeSentExtraDigitsAreIgnoredAndADeclinedCodeIsNotSent()
		{
			using var host = Util.LogIn();
			var serial = Open(host, Util.Find<MyPage>());
			var ok = (Commons.LongTap)Util.Get(serial, "okButton");
			Type(serial, "1 2 3");
			// Three digits are too few, so OK stays greyed.
			Assert.False(ok.isEnabled);
			Type(serial, "4 5 6 7 8 9");
			// Only eight digits are kept; the ninth is ignored.
			Assert.Equal("12345678", string.Concat(((List<UILabel>)Util.Get(serial, "numbers")).Select(l => l.text)));
			Type(serial, "clear");
			// "clear" empties the code and greys OK again.
			Assert.False(ok.isEnabled);
			Type(serial, "8 7 6 5 4 3 2 1");
			serial.OnPressOk();
			((UIPopup)Util.Get(serial, "findConfirmPopup")).Hide(Util.Button("no"));
			// Answering "no" in the confirm popup sends nothing.
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("present/subscribe/", host.Urls);
		}
	}
}
