/*
 * Drives the gacha screens of a logged-in hosted game and reads their private fields through Get
 * to check what each draw, result, detail and stamp card shows and sends. OpenGacha presses the
 * footer's gacha button and waits for the Gacha scene with its main object active. Items reads the
 * list rows from the table, and TapDraw taps the LongTap behind a named draw button. Result,
 * DetailShown and DetailData reach the result panel and the detail screen. The list holds three
 * draws, gid 101, 102 and 103. A test that needs another reply takes one from Data, edits it and
 * puts it in host.Server.Replies before the request goes out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The gacha: the list of draws (gacha/), a draw and its result (gacha/exec/), the detail
	/// and rates (gacha/card_list/), the chosen prize of a select draw (gacha/select/) and the stamp
	/// card (gacha/stamp/, reset).</summary>
	public class GachaTests
	{
		static Host OpenGacha()
		{
			var host = LogIn();
			host.Game.Call("Footer", "OnPressGacha");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Gacha && ((GameObject)Get(Object.FindObjectOfType<Gacha>(), "main")).activeSelf));
			return host;
		}

		static List<GachaListItem> Items()
		{
			var table = (UITable)Get(Object.FindObjectOfType<Gacha>(), "table");
			// GetComponentsInChildren returns rows in hierarchy order, so Items()[0] is the first
			// draw, gid 101, and Items()[2] the select draw.
			return table.GetComponentsInChildren<GachaListItem>().ToList();
		}

		/// <summary>A finger on a list item's draw button (single, multi or ticket): its LongTap.</summary>
		static void TapDraw(GachaListItem item, string button)
		{
			// Single throws unless exactly one draw button in the row has that name.
			var btn = item.GetComponentsInChildren<GachaExecuteButton>().Single(b => b.name == button);
			// The tap goes through the LongTap itself, so a disabled button sends nothing, as
			// DrawOverItsLimitIsDisabled checks.
			UICamera.Tap(((Commons.LongTap)Get(btn, "button")).gameObject);
		}

		static GachaResult Result() { return (GachaResult)Get(Object.FindObjectOfType<Gacha>(), "result"); }

		static bool Active(object owner, string field) { return ((Component)Get(owner, field)).gameObject.activeSelf; }

		static bool DetailShown(Host host)
		{
			var detail = Object.FindObjectOfType<GachaDetail>();
			// The null check keeps Get from running on a detail screen that has not been built
			// yet.
			return host.Game.CurrentScene == SceneId.GachaDetail && detail != null && ((GameObject)Get(detail, "main")).activeSelf;
		}

		static object DetailData()
		{
			return Get(Object.FindObjectOfType<GachaDetail>(), "detailData");
		}

		[Fact]
		public void ListShowsEachDrawWithItsPricesAndWallet()
		{
			using var host = OpenGacha();
			Assert.Contains("gacha/", host.Urls);
			var items = Items();
			Assert.Equal(new[] { 101, 102, 103 }, items.Select(i => i.Data.gid));
			// The limit date is shown as year/month/day hours:minutes. The second row's label is
			// hidden.
			Assert.Equal("2030/12/31 23:59", ((UILabel)Get(items[0], "limitDate")).text);
			Assert.False(((UILabel)Get(items[1], "limitDate")).gameObject.activeSelf);
			// Coin single + multi: the multi shows the old price struck beside the new one.
			var multi = (GachaExecuteButton)((GachaListItem.GButtonInfo)((IList)Get(items[0], "buttonInfo"))[0]).buttons[1].btn;
			// buttonInfo[0].buttons[1] is the coin multi: its special price is 450 and its struck
			// default price 500.
			Assert.Equal("450CMN_ITEM_UNIT", ((UILabel)Get(multi, "specialPrice")).text);
			Assert.Equal("500CMN_ITEM_UNIT", ((UILabel)Get(multi, "defaultPrice")).text);
			Assert.Equal("10 + 1 bonus", ((UILabel)Get(multi, "countLabel")).text);
			// The ticket draw shows the tickets held; the select draw asks for a choice.
			var tickets = (GachaListItem.Wallet)Get(items[1], "tickets");
			Assert.True(tickets.container.activeSelf);
			// Three tickets are held. The ticket draw later lowers this to 2 through a new read of
			// gacha/.
			Assert.Equal(3, tickets.info.have_num);
			Assert.True(((UILabel)Get(Get(items[2], "selectBoard"), "cautionLabel")).gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void DrawOverItsLimitIsDisabled()
		{
			using var host = OpenGacha();
			// Select Gacha: a 10-draw with limit_num 3 can't be tried; a tap on it sends nothing.
			var multi = (GachaExecuteButton)((GachaListItem.GButtonInfo)Get(Items()[2], "bgMultiButtonInfo")).buttons[0].btn;
			Assert.False(((Commons.LongTap)Get(multi, "button")).isEnabled);
			TapDraw(Items()[2], "multi");
			host.Game.Wait(1f);
			Assert.DoesNotContain("gacha/exec/", host.Urls);
			// The coin single is enabled and shows no struck default price beside its own.
			var single = (GachaExecuteButton)((GachaListItem.GButtonInfo)((IList)Get(Items()[0], "buttonInfo"))[0]).buttons[0].btn;
			Assert.True(((Commons.LongTap)Get(single, "button")).isEnabled);
			Assert.False(((UILabel)Get(single, "defaultPrice")).gameObject.activeSelf);
		}

		[Fact]
		public void SingleDrawShowsTheCardThenTheBonusThenTheListReadAgain()
		{
			using var host = OpenGacha();
			TapDraw(Items()[1], "ticket");
			var result = Result();
			Assert.True(host.WaitFor(() => result.gameObject.activeSelf));
			var sent = host.Request("gacha/exec/");
			// The ticket draw sends gid 102, tid 3 and num 1. The casts need each value boxed as
			// an int.
			Assert.Equal((102, 3, 1), ((int)sent["gid"], (int)sent["tid"], (int)sent["num"]));
			Assert.True(Active(result, "singleView"));
			Assert.False(Active(result, "multiView"));
			var card = (GachaCharIcon)Get(Get(result, "singleView"), "charIcon");
			Assert.Equal(1003L, ((CharacterIconBase)Get(card, "charIcon")).data.mid);
			Assert.True(Active(card, "newMark"));
			// The reply's player: the coins left reach the header.
			Assert.Equal(1050, DataManager.instance.playerData.coin);
			// Labels lists "path: text", and the header shows 1,050 with a thousands separator.
			Assert.Contains("SceneManager/header/coin: 1,050", host.Game.Labels());

			// Done: first the draw's bonus, then back to the list, read again (a ticket fewer).
			var list = Data("gacha/");
			// gacha_list[1] is the ticket draw, and its table_list[0] is the ticket table. Its
			// have_num drops from 3 to 2 for the next read of gacha/.
			var ticketTable = (Dictionary<string, object>)((object[])((Dictionary<string, object>)((object[])list["gacha_list"])[1])["table_list"])[0];
			ticketTable["have_num"] = 2;
			host.Server.Replies["gacha/"] = list;
			host.Game.Call("GachaResult", "OnClickDone");
			// The first Done swaps the single view for the bonus view without reading the list, so
			// gacha/ is still counted once. The second Done hides the result and reads gacha/
			// again, bringing have_num 2.
			Assert.True(Active(result, "bonusView"));
			Assert.False(Active(result, "singleView"));
			Assert.Equal("Draw bonus!", Text(Get(result, "bonusView"), "msgMain"));
			Assert.Equal(new[] { "Stamina Potion", "Bram" }, Labels("bonusView/bonus0/name").Concat(Labels("bonusView/bonus1/name")));
			Assert.Equal(1, Count(host, "gacha/"));
			host.Game.Call("GachaResult", "OnClickDone");
			Assert.False(result.gameObject.activeSelf);
			Assert.True(host.WaitFor(() => ((GachaListItem.Wallet)Get(Items()[1], "tickets")).info.have_num == 2));
			Assert.Equal(2, Count(host, "gacha/"));
			Assert.Equal(3, Items().Count);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void MultiDrawShowsEachCardAndHidesTheSpareSlots()
		{
			using var host = OpenGacha();
			// A result without a bonus: Done goes straight back to the list.
			var reply = Data("gacha/exec/");
			((Dictionary<string, object>)reply["param"]).Remove("addbonus");
			host.Server.Replies["gacha/exec/"] = reply;
			// The premium gacha asks first: "no" sends nothing, "yes" the draw.
			TapDraw(Items()[0], "multi");
			var confirm = WaitFind<ConfirmPopup>(host);
			// Answering no sends nothing, so the draw is tapped again and confirmed with yes.
			confirm.OnClickNo();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("gacha/exec/", host.Urls);
			TapDraw(Items()[0], "multi");
			host.Game.Call("ConfirmPopup", "OnClickYes");
			Assert.False(confirm.gameObject.activeSelf);
			var result = Result();
			Assert.True(host.WaitFor(() => result.gameObject.activeSelf));
			var sent = host.Request("gacha/exec/");
			// The premium multi sends gid 101, tid 2 and num 10.
			Assert.Equal((101, 2, 10), ((int)sent["gid"], (int)sent["tid"], (int)sent["num"]));
			Assert.True(Active(result, "multiView"));
			Assert.False(Active(result, "singleView"));
			var cards = (List<GachaCharIcon>)Get(Get(result, "multiView"), "charIcons");
			// The reply holds three prizes, so only the first three slots are active and every
			// slot after them is hidden.
			Assert.Equal(3, cards.Count(c => c.gameObject.activeSelf));
			Assert.All(cards.Skip(3), c => Assert.False(c.gameObject.activeSelf));
			// The third card is an accessory: its icon, not the character's.
			Assert.True(Active(cards[2], "acceIcon"));
			Assert.False(Active(cards[2], "charIcon"));
			Assert.Equal(7001L, ((AccessoryIconBase)Get(cards[2], "acceIcon")).data.mid);

			host.Game.Call("GachaResult", "OnClickDone");
			Assert.False(result.gameObject.activeSelf);
			Assert.False(Active(result, "bonusView"));
			// Without a bonus, one Done closes the result and reads gacha/ a second time.
			Assert.True(host.WaitFor(() => Count(host, "gacha/") == 2));
		}

		[Fact]
		public void DrawTheServerRefusesShowsTheErrorAndNoResult()
		{
			using var host = OpenGacha();
			// Not enough coins: the server answers the draw with an error status.
			host.Server.Replies["gacha/exec/"] = Map(("header", Map(("status", "1"), ("errorcode", "E3001"), ("errordesc", "Not enough coins."))));
			TapDraw(Items()[0], "single");
			host.Game.Call("ConfirmPopup", "OnClickYes");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			Assert.True(host.WaitFor(() => Label("Alert/errorDescLabel") == "Not enough coins."));
			Assert.False(Result().gameObject.activeSelf);
			Assert.Equal(1500, DataManager.instance.playerData.coin);
		}

		[Fact]
		public void DetailListsThePrizesByRarityInRowsOfFive()
		{
			using var host = OpenGacha();
			Items()[0].OnTapDetail();
			Assert.True(host.WaitFor(() => DetailShown(host)));
			// The detail sends mode 0, the rates mode 1 and the select draw mode 2.
			Assert.Equal(101, host.Request("gacha/card_list/")["gid"]);
			Assert.Equal(0, host.Request("gacha/card_list/")["mode"]);
			Assert.Equal("GACHA_CONTENTS", ((UILabel)Get(Object.FindObjectOfType<GachaDetail>(), "titleLabel")).text);
			// Each rarity: a header row, then its cards.
			var rows = ((IList)Get(DetailData(), "rares")).Cast<object>().Select(r => ((int)Get(r, "rare"), ((IList)Get(r, "dataList")).Count)).ToList();
			// Each rarity gives a header row with no cards followed by its card row: 50 with one
			// card, 30 with two, 20 with two.
			Assert.Equal(new[] { (50, 0), (50, 1), (30, 0), (30, 2), (20, 0), (20, 2) }, rows);
			// Only the active header rows have text in their rareLabel, so three labels show, in
			// order.
			var shown = Object.FindObjectsOfType<UILabel>().Where(l => l.name == "rareLabel" && l.gameObject.activeInHierarchy && l.text != "").Select(l => l.text).ToList();
			Assert.Equal(new[] { "UR", "R", "HN" }, shown);
		}

		[Fact]
		public void RatesShowTheRatesWithTheUpMarked()
		{
			using var host = OpenGacha();
			Items()[0].OnTapRate();
			Assert.True(host.WaitFor(() => DetailShown(host)));
			Assert.Equal(1, host.Request("gacha/card_list/")["mode"]);
			var labels = host.Game.Labels().ToList();
			Assert.Contains(labels, l => l.EndsWith("titleLabel: GACHA_PERCENTAGE"));
			Assert.Contains(labels, l => l.EndsWith("textLabel: Rates of each rarity in this gacha."));
			Assert.Contains(labels, l => l.EndsWith("textLabel: Rates are rounded to one decimal place."));
			var rate = Object.FindObjectsOfType<GachaRateItem>().Single(r => r.name.StartsWith("ratingTableItem(Clone)"));
			var rows = (List<GachaRateItem.Rate>)Get(rate, "rates");
			Assert.Equal(new[] { "4-star 3.0%", "3-star 17.0%", "2-star 80.0%" }, rows.Select(r => r.label.text));
			// Only the 4-star rate has its up mark on.
			Assert.Equal(new[] { true, false, false }, rows.Select(r => r.upMark.gameObject.activeSelf));
		}

		[Fact]
		public void SelectDrawSendsTheChosenPrizeAndShowsIt()
		{
			using var host = OpenGacha();
			Items()[2].OnTapSelect();
			Assert.True(host.WaitFor(() => DetailShown(host)));
			Assert.Equal(2, host.Request("gacha/card_list/")["mode"]);
			// Tap Cyra in the list, then Done.
			var row = Object.FindObjectsOfType<GachaDetailRareItem>().First(r => r.onTapCallback != null && ((IList)Get(r, "icons")).Cast<Component>().Any(i => i.gameObject.activeSelf));
			// Select mode has no header rows: row 0 holds the 4-star Cyra.
			var cyra = ((IList)Get(((IList)Get(DetailData(), "rares"))[0], "dataList"))[0];
			// The callback is given Cyra's item directly, as a tap on her icon would give it.
			row.onTapCallback((BonusData.Item)cyra);
			host.Game.Call("GachaDetail", "OnTapDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Gacha));
			var sent = host.Request("gacha/select/");
			Assert.Equal(103, sent["gid"]);
			// gid and category go as ints, while mid goes as the string "1003". The list's board
			// then holds mid 1003 and hides its caution.
			Assert.Equal("1003", sent["mid"]);
			Assert.Equal(2, sent["category"]);
			var board = Get(Items()[2], "selectBoard");
			Assert.Equal(1003L, ((BonusData.Item)Get(board, "data")).mid);
			Assert.False(((UILabel)Get(board, "cautionLabel")).gameObject.activeSelf);
		}

		[Fact]
		public void DoneWithoutAChoiceOnlyCloses()
		{
			using var host = OpenGacha();
			Items()[2].OnTapSelect();
			Assert.True(host.WaitFor(() => DetailShown(host)));
			host.Game.Call("GachaDetail", "OnTapDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Gacha));
			// Done with nothing picked returns to the list, and gacha/select/ is never sent.
			Assert.DoesNotContain("gacha/select/", host.Urls);
		}

		[Fact]
		public void StampCardShowsItsStampsAndResets()
		{
			using var host = OpenGacha();
			Items()[0].OnPressStamp();
			var stamp = Object.FindObjectOfType<GachaStamp>();
			// Waits for both the request and a filled headLabel, so the card has been built from
			// the reply, then waits half a second more.
			Assert.True(host.WaitFor(() => host.Urls.Contains("gacha/stamp/") && ((UILabel)Get(stamp, "headLabel")).text != ""));
			host.Game.Wait(0.5f);
			Assert.Equal(11, host.Request("gacha/stamp/")["stamp"]);
			var slots = (List<GachaStampItem>)Get(stamp, "items");
			Assert.Equal(new[] { "1", "2", "3" }, slots.Select(s => ((UILabel)Get(s, "numLabel")).text));
			// The first two slots carry a stamp and the third does not.
			Assert.Equal(new[] { true, true, false }, slots.Select(s => ((UISprite)Get(s, "getMark")).gameObject.activeSelf));
			Assert.Equal("Draw the Premium Gacha to fill the card!", ((UILabel)Get(stamp, "headLabel")).text);
			Assert.Equal(600, ((UITexture)Get(stamp, "headerTexture")).width);

			host.Game.Call("GachaStamp", "OnTapResetButton");
			Assert.Equal("Reset the card", ((UILabel)Get(Get(stamp, "resetPopup"), "titleLabel")).text);
			host.Game.Call("GachaStampPopup", "OnTapYes");
			// The same popup's title changes from "Reset the card" to "Card reset" once the reset
			// reply arrives. After that every stamp mark is cleared.
			Assert.True(host.WaitFor(() => host.Urls.Contains("gacha/stamp/reset/") && ((UILabel)Get(Get(stamp, "resetPopup"), "titleLabel")).text == "Card reset"));
			host.Game.Wait(0.5f);
			Assert.Equal(11, host.Request("gacha/stamp/reset/")["stamp"]);
			Assert.All(slots, s => Assert.False(((UISprite)Get(s, "getMark")).gameObject.activeSelf));
			// The reset reply offers no further reset.
			Assert.False(((Commons.LongTap)Get(stamp, "resetBtn")).gameObject.activeSelf);
		}
	}
}
