using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The gacha: the list of draws (gacha/), the detail and rates (gacha/card_list/), the
	/// chosen prize of a select draw (gacha/select/) and the stamp card (gacha/stamp/, reset).</summary>
	public class GachaTests
	{
		static Host OpenGacha()
		{
			var host = new Host();
			host.LogIn();
			host.Game.Call("Footer", "OnPressGacha");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Gacha && ((GameObject)Get(Object.FindObjectOfType<Gacha>(), "main")).activeSelf));
			return host;
		}

		static List<GachaListItem> Items()
		{
			var table = (UITable)Get(Object.FindObjectOfType<Gacha>(), "table");
			return table.GetComponentsInChildren<GachaListItem>().ToList();
		}

		static bool DetailShown(Host host)
		{
			var detail = Object.FindObjectOfType<GachaDetail>();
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
			Assert.Equal("2030/12/31 23:59", ((UILabel)Get(items[0], "limitDate")).text);
			Assert.False(((UILabel)Get(items[1], "limitDate")).gameObject.activeSelf);
			// Coin single + multi: the multi shows the old price struck beside the new one.
			var multi = (GachaExecuteButton)((GachaListItem.GButtonInfo)((IList)Get(items[0], "buttonInfo"))[0]).buttons[1].btn;
			Assert.Equal("450CMN_ITEM_UNIT", ((UILabel)Get(multi, "specialPrice")).text);
			Assert.Equal("500CMN_ITEM_UNIT", ((UILabel)Get(multi, "defaultPrice")).text);
			Assert.Equal("10 + 1 bonus", ((UILabel)Get(multi, "countLabel")).text);
			// The ticket draw shows the tickets held; the select draw asks for a choice.
			var tickets = (GachaListItem.Wallet)Get(items[1], "tickets");
			Assert.True(tickets.container.activeSelf);
			Assert.Equal(3, tickets.info.have_num);
			Assert.True(((UILabel)Get(Get(items[2], "selectBoard"), "cautionLabel")).gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void DrawOverItsLimitIsDisabled()
		{
			using var host = OpenGacha();
			// Select Gacha: a 10-draw with limit_num 3 can't be tried.
			var multi = (GachaExecuteButton)((GachaListItem.GButtonInfo)Get(Items()[2], "bgMultiButtonInfo")).buttons[0].btn;
			Assert.False(((Commons.LongTap)Get(multi, "button")).isEnabled);
			var single = (GachaExecuteButton)((GachaListItem.GButtonInfo)((IList)Get(Items()[0], "buttonInfo"))[0]).buttons[0].btn;
			Assert.True(((Commons.LongTap)Get(single, "button")).isEnabled);
			Assert.False(((UILabel)Get(single, "defaultPrice")).gameObject.activeSelf);
		}

		[Fact]
		public void DetailListsThePrizesByRarityInRowsOfFive()
		{
			using var host = OpenGacha();
			Items()[0].OnTapDetail();
			Assert.True(host.WaitFor(() => DetailShown(host)));
			Assert.Equal(101, host.Request("gacha/card_list/")["gid"]);
			Assert.Equal(0, host.Request("gacha/card_list/")["mode"]);
			Assert.Equal("GACHA_CONTENTS", ((UILabel)Get(Object.FindObjectOfType<GachaDetail>(), "titleLabel")).text);
			// Each rarity: a header row, then its cards.
			var rows = ((IList)Get(DetailData(), "rares")).Cast<object>().Select(r => ((int)Get(r, "rare"), ((IList)Get(r, "dataList")).Count)).ToList();
			Assert.Equal(new[] { (50, 0), (50, 1), (30, 0), (30, 2), (20, 0), (20, 2) }, rows);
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
			row.onTapCallback((BonusData.Item)cyra);
			host.Game.Call("GachaDetail", "OnTapDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Gacha));
			var sent = host.Request("gacha/select/");
			Assert.Equal(103, sent["gid"]);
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
			Assert.DoesNotContain("gacha/select/", host.Urls);
		}

		[Fact]
		public void StampCardShowsItsStampsAndResets()
		{
			using var host = OpenGacha();
			Items()[0].OnPressStamp();
			var stamp = Object.FindObjectOfType<GachaStamp>();
			Assert.True(host.WaitFor(() => host.Urls.Contains("gacha/stamp/") && ((UILabel)Get(stamp, "headLabel")).text != ""));
			host.Game.Wait(0.5f);
			Assert.Equal(11, host.Request("gacha/stamp/")["stamp"]);
			var slots = (List<GachaStampItem>)Get(stamp, "items");
			Assert.Equal(new[] { "1", "2", "3" }, slots.Select(s => ((UILabel)Get(s, "numLabel")).text));
			Assert.Equal(new[] { true, true, false }, slots.Select(s => ((UISprite)Get(s, "getMark")).gameObject.activeSelf));
			Assert.Equal("Draw the Premium Gacha to fill the card!", ((UILabel)Get(stamp, "headLabel")).text);
			Assert.Equal(600, ((UITexture)Get(stamp, "headerTexture")).width);

			host.Game.Call("GachaStamp", "OnTapResetButton");
			Assert.Equal("Reset the card", ((UILabel)Get(Get(stamp, "resetPopup"), "titleLabel")).text);
			host.Game.Call("GachaStampPopup", "OnTapYes");
			Assert.True(host.WaitFor(() => host.Urls.Contains("gacha/stamp/reset/") && ((UILabel)Get(Get(stamp, "resetPopup"), "titleLabel")).text == "Card reset"));
			host.Game.Wait(0.5f);
			Assert.Equal(11, host.Request("gacha/stamp/reset/")["stamp"]);
			Assert.All(slots, s => Assert.False(((UISprite)Get(s, "getMark")).gameObject.activeSelf));
			// The reset reply offers no further reset.
			Assert.False(((Commons.LongTap)Get(stamp, "resetBtn")).gameObject.activeSelf);
		}
	}
}
