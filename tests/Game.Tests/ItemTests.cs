/*
 * Drives a test Host, a game instance with a canned server, from My Page's sub menu into the item
 * list, taps rows and popups, and checks both what the screens show and the requests recorded in
 * host.Urls and host.Request. Open is the common entry point and Row finds a row by the name it
 * shows. A test that needs different server data puts a reply into host.Server.Replies, keyed by
 * URL, before calling Open. Each test creates its own Host with using, so no state is carried from
 * one test to the next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The item list: use an item, open an item's page, give an item to another player.</summary>
	public class ItemTests
	{
		/// <summary>
		/// Logs in, presses the sub menu's ItemList button and waits for the ItemList to appear. It
		/// then lets one more second of game time pass, so callers read the rows only after the
		/// list has had time to load.
		/// </summary>
		static ItemList Open(Host host)
		{
			host.LogIn();
			var page = Util.Find<MyPage>();
			page.OnOpenSubMenu();
			page._submenu.OnPressSubMenu(Util.Button("ItemList"));
			var list = Util.WaitFind<ItemList>(host);
			host.Game.Wait(1f);
			return list;
		}

		static ItemListPrefab Row(ItemList list, string name)
		{
			// First throws when no row shows that name, so a missing item fails the test at the
			// lookup rather than at a later assertion.
			return list.GetComponentsInChildren<ItemListPrefab>().First(r => r._name.text == name);
		}

		[Fact]
		public void TheListShowsEachItemWithItsCount()
		{
			using var host = new Host();
			var list = Open(host);
			Assert.Contains("item/", host.Urls);
			var rows = list.GetComponentsInChildren<ItemListPrefab>();
			// The rows keep the order of the canned reply, and names and counts are compared
			// position by position; for example, Gacha Ticket pairs with 5.
			Assert.Equal(new[] { "Stamina Potion", "Gold Key", "Gacha Ticket" }, rows.Select(r => r._name.text));
			Assert.Equal(new[] { "3", "2", "5" }, rows.Select(r => r._num.text));
			Assert.Equal("Recovers 50 QP.", rows[0]._desc.text);
			Assert.Equal("3", Field<UILabel>(list, "numLabel").text);
		}

		[Fact]
		public void UsingAnItemSendsItAndShowsWhatIsLeft()
		{
			using var host = new Host();
			var list = Open(host);
			// The popup already exists as a field of the list before any tap; tapping a row only
			// makes it active.
			var detail = Field<ItemListDetailPopup>(list, "detailPopup");
			Row(list, "Stamina Potion").OnTap();
			Assert.True(detail.gameObject.activeSelf);
			Assert.True(Field<GameObject>(Field<object>(detail, "detailView"), "UseItemButton").activeSelf);
			detail.OnClickConfirm();
			// Worked numbers: 3 owned becomes 2 after one use, and quest points go from 18 to 68,
			// which is the +50 that the item's description states.
			Assert.Equal(Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT", 3, 2, System.Environment.NewLine, 18, 68), Field<UILabel>(Field<object>(detail, "confirmView"), "label2").text);
			detail.OnClickUse();
			host.Game.Wait(1f);
			var use = host.Request("item/use/");
			// The values are converted before comparing, so the request may carry them either as
			// numbers or as text.
			Assert.Equal(101, System.Convert.ToInt32(use["mid"]));
			Assert.Equal(1, System.Convert.ToInt32(use["consume_num"]));
			Assert.Equal("2", Row(list, "Stamina Potion")._num.text);
			// After the reply, qpt is 30 rather than the 68 the confirm view showed, and the
			// result label below shows that change as -20 to 30.
			Assert.Equal(30, DataManager.instance.playerData.qpt);
			var result = Field<object>(detail, "resultView");
			Assert.True(Field<GameObject>(result, "remain").activeSelf);
			Assert.Equal(Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT", 3, 2, System.Environment.NewLine, -20, 30), Field<UILabel>(result, "label").text);
		}

		[Fact]
		public void AnItemThatCanNotBeUsedHasNoUseButton()
		{
			using var host = new Host();
			// Copies the canned item/ reply and marks its first item, which the list shows as
			// Stamina Potion, as not usable. The reply is installed before Open so that the list
			// loads the changed data.
			var reply = Util.Data("item/");
			((Dictionary<string, object>)((object[])reply["items"])[0])["is_enable"] = 0;
			host.Server.Replies["item/"] = reply;
			var list = Open(host);
			Row(list, "Stamina Potion").OnTap();
			var detail = Field<ItemListDetailPopup>(list, "detailPopup");
			Assert.False(Field<GameObject>(Field<object>(detail, "detailView"), "UseItemButton").activeSelf);
		}

		[Fact]
		public void AnItemWithAPageOpensThePage()
		{
			using var host = new Host();
			var list = Open(host);
			Row(list, "Gold Key").OnTap();
			// A Gold Key row opens a web page instead of the detail popup, so the detail popup
			// stays hidden.
			var view = Util.WaitFind<AnnounceWebView>(host);
			Assert.False(Field<ItemListDetailPopup>(list, "detailPopup").gameObject.activeSelf);
		}

		[Fact]
		public void GivingAnItemPicksAPlayerAndSendsTheCount()
		{
			using var host = new Host();
			var list = Open(host);
			// A Gacha Ticket row opens this gift popup rather than the detail popup, and its count
			// starts at 1.
			var gift = Field<ItemGiftDetailPopup>(list, "giftPopup");
			Row(list, "Gacha Ticket").OnTap();
			Assert.True(gift.gameObject.activeSelf);
			Assert.Equal("1", Field<UILabel>(gift, "countLabel").text);
			// A press and release with no wait between them raises the count by exactly one.
			// Holding the button repeats the step, as the next test shows.
			gift.OnDownPlus();
			gift.OnUpPlus();
			Assert.Equal("2", Field<UILabel>(gift, "countLabel").text);
			gift.OnClickUse();
			host.Game.Wait(1f);
			// This request carries mid and consume_num as strings, so they are compared as text.
			var sendList = host.Request("item/sendlist/");
			Assert.Equal("103", sendList["mid"]);
			Assert.Equal("2", sendList["consume_num"]);

			var select = Field<ItemSelectUserPopup>(gift, "selectPopup");
			Assert.True(select.gameObject.activeSelf);
			// The format gets 2, the number of players the sendlist reply offers (Mina and Kaito).
			Assert.Equal(Localization.Format("ITEM_MEMBER_FORMAT", 2), Field<UILabel>(select, "countLabel").text);
			var users = select.GetComponentsInChildren<ItemSendUser>();
			Assert.Equal(new[] { "Mina", "Kaito" }, users.Select(u => u.data.name));
			users[0].OnClickUser();
			var message = Field<ItemMessagePopup>(select, "messagePopup");
			Assert.Equal(Localization.Format("ITEM_GIFT_FORMAT", "Mina", "Gacha Ticket", 2), Field<UILabel>(message, "confirmLabel").text);
			message.OnClickButton(Util.Button("yes"));
			host.Game.Wait(1f);
			var send = host.Request("item/sendexe/");
			// 200003 is the uid sent for Mina, the first user picked. The item and count are the
			// same ones sent to item/sendlist/.
			Assert.Equal("200003", send["send_uid"]);
			Assert.Equal("103", send["mid"]);
			Assert.Equal("2", send["consume_num"]);
			Assert.True(Field<GameObject>(message, "resultPanel").activeSelf);

			// Closing the result closes the gift popup and fetches the item list again, so item/
			// appears twice in Urls.
			message.OnClickButton(Util.Button("ok"));
			host.Game.Wait(1f);
			Assert.False(gift.gameObject.activeSelf);
			Assert.Equal(2, host.Urls.Count(u => u == "item/"));
		}

		[Fact]
		public void TheGiftCountStaysWithinWhatIsOwned()
		{
			using var host = new Host();
			var list = Open(host);
			var gift = Field<ItemGiftDetailPopup>(list, "giftPopup");
			// The LongTap is read before any tap so that its isEnabled can be checked once the
			// count reaches 0.
			var use = Field<Commons.LongTap>(gift, "useButton");
			Row(list, "Gacha Ticket").OnTap();
			// Holding plus for two seconds repeats the step, but the count stops at 5, the number
			// of tickets owned.
			gift.OnDownPlus();
			host.Game.Wait(2f);
			gift.OnUpPlus();
			Assert.Equal("5", Field<UILabel>(gift, "countLabel").text);
			// Holding minus goes down to 0 and no lower, and at 0 the use button is disabled.
			gift.OnDownMinus();
			host.Game.Wait(2f);
			gift.OnUpMinus();
			Assert.Equal("0", Field<UILabel>(gift, "countLabel").text);
			Assert.False(use.isEnabled);
			// Pressing use anyway sends no item/sendlist/ request.
			gift.OnClickUse();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("item/sendlist/", host.Urls);
		}

		[Fact]
		public void DecliningTheConfirmationSendsNothing()
		{
			using var host = new Host();
			var list = Open(host);
			var gift = Field<ItemGiftDetailPopup>(list, "giftPopup");
			Row(list, "Gacha Ticket").OnTap();
			gift.OnClickUse();
			host.Game.Wait(1f);
			var select = Field<ItemSelectUserPopup>(gift, "selectPopup");
			// Picks the second listed user, Kaito, with the default count of 1.
			select.GetComponentsInChildren<ItemSendUser>()[1].OnClickUser();
			Field<ItemMessagePopup>(select, "messagePopup").OnClickButton(Util.Button("no"));
			host.Game.Wait(0.5f);
			// Answering no sends no item/sendexe/ request and leaves the gift popup open.
			Assert.DoesNotContain("item/sendexe/", host.Urls);
			Assert.True(gift.gameObject.activeSelf);
		}
	}
}
