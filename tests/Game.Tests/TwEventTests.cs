using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The stamina event (TwEvent, copsmelled/): its tabs, the reward claims, the daily stamina and the event shop.</summary>
	public class TwEventTests
	{
		/// <summary>Logs in, the server's UTC offset being this machine's, and opens the event from My Page.</summary>
		static Host Open(Action<Dictionary<string, object>> top = null, bool tabs = true)
		{
			// Data is the host's top reply; it is changed by top and stored back before logging
			// in, because the event asks for it on opening.
			return Start(host =>
			{
				if (top != null)
				{
					var reply = Data("copsmelled/top/", host);
					top(reply);
					host.Server.Replies["copsmelled/top/"] = reply;
				}
				var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
				// The offset is written as hours and minutes without padding, so UTC+9 gives
				// "9:0".
				LogIn(host, Map(("utc_offset", offset.Hours + ":" + offset.Minutes)));
				host.Game.Call("MyPage", "OnPressTwEvent");
				// With tabs false the wait can end without any tab, as happens with a top that has
				// no events.
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.TwEvent && !SceneManager.instance.isLoadingActive && (!tabs || Find<TwEventIcon>() != null)), "errors: " + string.Join("\n", host.Errors));
			});
		}

		static TwEvent Event { get { return Find<TwEvent>(); } }

		/// <summary>
		/// The onTap delegates are run directly instead of sending a touch. The cast fails for any
		/// component that is not a LongTap.
		/// </summary>
		static void Tap(Component button) { EventDelegate.Execute(((Commons.LongTap)button).onTap); }

		/// <summary>Taps the tab of the event at that place in the tab row.</summary>
		static void Tab(Host host, int index)
		{
			// The index follows the grid's child order: 1 is Daily Stamina and 2 is Event Shop.
			// The short wait lets the page be rebuilt.
			Tap(At<UIGrid>(Event, "m_IconScrollGrid").transform.GetChild(index).GetComponent<Commons.LongTap>());
			host.Game.Wait(0.2f);
		}

		static List<T> Rows<T>() where T : Component
		{
			return At<UIGrid>(Event, "m_PageScrollGrid").GetComponentsInChildren<T>().ToList();
		}

		static int Notice() { return At<NoticeNumPrefab>(Find<MyPage>(), "presentNoticeNumPrefab").Num; }

		[Fact]
		public void TheTopShowsTheTabsInOrderAndTheFirstEventsRewards()
		{
			using var host = Open();
			Assert.Contains("copsmelled/top/", host.Urls);
			// FindObjectsOfType gives no row order, so the names are sorted before comparing.
			var tabs = UnityEngine.Object.FindObjectsOfType<TwEventIcon>().Select(i => At<UILabel>(i, "m_Text").text).OrderBy(t => t);
			Assert.Equal(new[] { "Daily Stamina", "Event Shop", "Stamina Rally" }, tabs);
			Assert.Equal("Stamina Rally", At<UILabel>(Event, "m_Title").text);
			var rows = Rows<TwEventGeneralReward>();
			Assert.Equal(new[] { "Stamina Potion x3", "Gold Key x1" }, rows.Select(r => At<UILabel>(r, "m_NameLabel").text));
			// The progress is capped at each record's target; only a reached one can be claimed.
			Assert.Equal(new[] { "100/100", "150/300" }, rows.Select(r => At<UILabel>(r, "m_PriceDesc").text));
			Assert.Equal(new[] { true, false }, rows.Select(r => At<Commons.LongTap>(r, "m_EarnButton").enabled));
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void ATopWithNoCurrentEventsShowsTheScreenWithNoTabs()
		{
			// An empty events map must still show the screen's root.
			using var host = Open(top => top["events"] = new Dictionary<string, object>(), tabs: false);
			Assert.True(At<GameObject>(Event, "m_UIRoot").activeSelf);
			Assert.Empty(FindAll<TwEventIcon>());
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void ClaimingARewardSendsItsRecordAndCountsThePresent()
		{
			using var host = Open();
			int before = Notice();
			Tap(At<Commons.LongTap>(Rows<TwEventGeneralReward>()[0], "m_EarnButton"));
			// The wait covers both the request and the end of loading, and the pause lets the
			// badge and rows update.
			Assert.True(host.WaitFor(() => host.Urls.Contains("copsmelled/reward/") && !SceneManager.instance.isLoadingActive));
			host.Game.Wait(0.2f);
			var sent = host.Request("copsmelled/reward/");
			Assert.Equal(31, sent["event_id"]);
			// The record sent is the target of the first row, which is 100.
			Assert.Equal(100, sent["record"]);
			Assert.Equal(before + 1, Notice());
			// The claimed row is taken off the page.
			Assert.Equal(new[] { "Gold Key x1" }, Rows<TwEventGeneralReward>().Select(r => At<UILabel>(r, "m_NameLabel").text));
		}

		[Fact]
		public void ARefusedClaimChangesNothing()
		{
			using var host = Open();
			// result 0 is a refusal: the badge and both rows must stay as they were.
			host.Server.Replies["copsmelled/reward/"] = new Dictionary<string, object> { { "result", 0 } };
			int before = Notice();
			Tap(At<Commons.LongTap>(Rows<TwEventGeneralReward>()[0], "m_EarnButton"));
			Assert.True(host.WaitFor(() => host.Urls.Contains("copsmelled/reward/") && !SceneManager.instance.isLoadingActive));
			host.Game.Wait(0.2f);
			Assert.Equal(before, Notice());
			Assert.Equal(2, Rows<TwEventGeneralReward>().Count);
		}

		[Fact]
		public void DailyStaminaShowsTheTakenOneAndBuysAMissedOneWithStones()
		{
			using var host = Open();
			Tab(host, 1);
			Assert.Equal("Daily Stamina", At<UILabel>(Event, "m_Title").text);
			var rows = Rows<TwEventDailyStamina>();
			Assert.Equal(new[] { "00:00 ~ 00:00", "12:00 ~ 13:00" }, rows.Select(r => At<UILabel>(r, "m_ValidTimeLabel").text));
			// Record 2 is taken; record 1's window (00:00 to 00:00) is over.
			Assert.True(At<GameObject>(rows[1], "m_GotIcon").activeSelf);
			Assert.Equal("TW_DAILY_STAMINA_REPAIR", At<UILabel>(rows[0], "m_EarnLabel").text);
			Tap(At<GameObject>(rows[0], "m_EarnButton").GetComponent<Commons.LongTap>());
			var popup = At<TwEventDailyStaminaPurchase>(Event, "m_StaminaPurchasePopup");
			Assert.True(popup.gameObject.activeSelf);
			// 1500 stones minus the default cost of 50 leaves 1450.
			Assert.Equal("1450", At<UILabel>(popup, "m_StoneAfter").text);
			Tap(At<Commons.LongTap>(popup, "m_EarnButton"));
			Assert.True(host.WaitFor(() => host.Urls.Contains("copsmelled/stamina/") && !SceneManager.instance.isLoadingActive));
			var sent = host.Request("copsmelled/stamina/");
			Assert.Equal(32, sent["event_id"]);
			Assert.Equal(1, sent["record_id"]);
			Assert.Equal(1, sent["use_coin"]);
			Assert.True(At<GameObject>(rows[0], "m_GotIcon").activeSelf);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void TooFewStonesForMissedStaminaOpenTheShop()
		{
			using var host = Open(top =>
			{
				var events = (Dictionary<string, object>)top["events"];
				// Events are keyed by their id as a string, and rewards by their record id.
				var rewards = (Dictionary<string, object>)((Dictionary<string, object>)events["32"])["rewards"];
				((Dictionary<string, object>)rewards["1"])["stone_if_req"] = 5000;
			});
			Tab(host, 1);
			Tap(At<GameObject>(Rows<TwEventDailyStamina>()[0], "m_EarnButton").GetComponent<Commons.LongTap>());
			var popup = At<TwEventDailyStaminaPurchase>(Event, "m_StaminaPurchasePopup");
			// A cost of 5000 against 1500 stones shows as "- 3500".
			Assert.Equal("- 3500", At<UILabel>(popup, "m_StoneAfter").text);
			Tap(At<Commons.LongTap>(popup, "m_EarnButton"));
			host.Game.Wait(0.3f);
			// With too few stones the shop popup opens and no stamina request is sent.
			Assert.True(ApplicationManager.instance.gotoShopPopup.gameObject.activeSelf);
			Assert.DoesNotContain("copsmelled/stamina/", host.Urls);
		}

		[Fact]
		public void TheEventShopSellsAnItemAndSkipsASoldOutOne()
		{
			using var host = Open();
			Tab(host, 2);
			var items = Rows<ShopLineupItem>();
			Assert.Equal(2, items.Count);
			// Item 602 has reached its limit: a tap does nothing.
			items[1].OnTapBuyButton();
			// A sold-out item opens no popup, so the current popup stays null.
			Assert.Null(At<GameObject>(Event, "m_CurrentPopup"));
			items[0].OnTapBuyButton();
			var confirm = At<ShopConfirmPopup>(Event, "m_ConfirmPopup");
			Assert.Same(confirm.gameObject, At<GameObject>(Event, "m_CurrentPopup"));
			confirm.OnClickYes();
			Assert.True(host.WaitFor(() => host.Urls.Contains("shop/trade/") && !SceneManager.instance.isLoadingActive));
			var sent = host.Request("shop/trade/");
			Assert.Equal(2, sent["shop_type"]);
			// The shop id is sent as a string, while the type and price are sent as numbers.
			Assert.Equal("601", sent["shop_id"]);
			Assert.Equal(30, sent["trade_price"]);
			Assert.True(At<ShopResultPopup>(Event, "m_ResultPopup").gameObject.activeSelf);
			// The page is rebuilt with the event shop's lineup of the reply: one more of item 601 bought.
			var lineup = At<List<ShopData.LineupItem>>(Event, "m_LineupData");
			Assert.Equal(new[] { ("601", 2), ("602", 1) }, lineup.Select(i => (i.shopId, i.tradeCount)));
		}
	}
}
