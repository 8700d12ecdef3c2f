/*
 * Opens the lucky bag from My Page through a Host, optionally replacing the shop/luckybox/ reply,
 * then checks the box list, the purchase confirmation and the buy request. Private parts of
 * MysteryBag are read with Get. OpenBag returns a Host that it has not disposed, so each test
 * takes ownership of it with using. Titles reads the box titles from the table in child order, and
 * the tests compare them in that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The lucky bag (MysteryBag): its boxes (shop/luckybox/) and buying one (shop/luckybox/exec/).</summary>
	public class LuckyBagTests
	{
		/// <summary>My Page's lucky bag button (a menu button named "MysteryBag") opens the bag the home reply names
		/// (with the shop/luckybox/ reply given, if one is).</summary>
		static Host OpenBag(Dictionary<string, object> bag = null)
		{
			// The Host is returned open; the caller's using disposes it.
			var host = new Host();
			// The reply is set before LogIn so that the first shop/luckybox/ request already
			// receives it.
			if (bag != null) host.Server.Replies["shop/luckybox/"] = bag;
			host.LogIn();
			// A GameObject named MysteryBag is created before the menu call that is passed that
			// name.
			new GameObject("MysteryBag");
			host.Game.Call("MyPage", "OnPressMenu", "MysteryBag");
			// Waits until the scene is MysteryBag and its main object is active, meaning the bag
			// has finished opening.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MysteryBag && ((GameObject)Get(Object.FindObjectOfType<MysteryBag>(), "main")).activeSelf));
			return host;
		}

		static List<string> Titles()
		{
			var table = (UITable)Get(Object.FindObjectOfType<MysteryBag>(), "table");
			// GetComponentsInChildren walks the hierarchy in child order, so the titles come back
			// in the table's order.
			return table.GetComponentsInChildren<MysteryBagContainer>().Select(c => ((UILabel)Get(c, "titleLabel")).text).ToList();
		}

		[Fact]
		public void BagShowsItsBoxesAndBuysOne()
		{
			using var host = OpenBag();
			Assert.Equal("100001", host.Request("shop/luckybox/")["lid"]);
			var bag = Object.FindObjectOfType<MysteryBag>();
			Assert.Equal("Every bag holds one of the boxes below!", ((UILabel)Get(bag, "topLabel")).text);
			Assert.Equal(new[] { "Gold Box (2/3)", "Silver Box", "Bronze Box" }, Titles());
			Assert.True(((Commons.LongTap)Get(bag, "purchaseButton")).isEnabled);

			bag.OnPressPurchase();
			// Worked numbers: the coins before and after differ by the bag's cost, 1,500 - 1,200 =
			// 300.
			Assert.Equal("1,500", ((UILabel)Get(bag, "confirmBeforeCoin")).text);
			Assert.Equal("1,200", ((UILabel)Get(bag, "confirmAfterCoin")).text);
			Assert.True(((Commons.LongTap)Get(bag, "confirmPurchaseButton")).isEnabled);
			((UIPopup)Get(bag, "confirmPopup")).Close("yes");
			// 102 is the Gold Box itemid, so the purchase is expected to yield the Gold Box.
			Assert.True(host.WaitFor(() => host.Urls.Contains("shop/luckybox/exec/") && (long)Get(bag, "resultMid") == 102));
			Assert.Equal("100001", host.Request("shop/luckybox/exec/")["lid"]);
			Assert.Equal("Gold Box", Get(bag, "resultName"));
			// Closing the result reloads the boxes with the stock left.
			((UIPopup)Get(bag, "resultPopup")).Close("ok");
			// Waits for the reload, in which the Gold Box stock drops from 2/3 to 1/3 and all
			// three boxes remain.
			Assert.True(host.WaitFor(() => Titles().FirstOrDefault() == "Gold Box (1/3)"));
			Assert.Equal(3, Titles().Count);
		}

		[Fact]
		public void BagCostingMoreThanTheCoinsHeldCantBeConfirmed()
		{
			using var host = OpenBag(new Dictionary<string, object> { { "name", "Royal Bag" }, { "cost_num", 5000 }, { "box_list", new object[] { new Dictionary<string, object> { { "itemid", 102 }, { "name", "Gold Box" }, { "count", 1 }, { "limit", 1 } } } } });
			var bag = Object.FindObjectOfType<MysteryBag>();
			bag.OnPressPurchase();
			// Worked numbers: 1,500 held minus a cost of 5,000 gives -3,500. With a negative
			// balance after purchase, the confirm button is disabled.
			Assert.Equal("-3,500", ((UILabel)Get(bag, "confirmAfterCoin")).text);
			Assert.False(((Commons.LongTap)Get(bag, "confirmPurchaseButton")).isEnabled);
			((UIPopup)Get(bag, "confirmPopup")).Close("no");
			host.Game.Wait(0.5f);
			// Declining sends no shop/luckybox/exec/ request.
			Assert.DoesNotContain("shop/luckybox/exec/", host.Urls);
		}

		[Fact]
		public void BagWhoseBoxesAreAllGoneCantBeBought()
		{
			using var host = OpenBag(new Dictionary<string, object>
			{
				{ "name", "Spring Lucky Bag" }, { "cost_num", 300 },
				{ "box_list", new object[]
					{
						new Dictionary<string, object> { { "itemid", 102 }, { "name", "Gold Box" }, { "count", 0 }, { "limit", 3 } },
						new Dictionary<string, object> { { "itemid", 101 }, { "name", "Silver Box" }, { "count", 0 }, { "limit", 5 } },
					} },
			});
			var bag = Object.FindObjectOfType<MysteryBag>();
			// Every box has a count of 0, so the purchase button is disabled and every container
			// shows its mask panel.
			Assert.False(((Commons.LongTap)Get(bag, "purchaseButton")).isEnabled);
			Assert.Equal(new[] { "Gold Box (0/3)", "Silver Box (0/5)" }, Titles());
			var masks = ((UITable)Get(bag, "table")).GetComponentsInChildren<MysteryBagContainer>().Select(c => ((GameObject)Get(c, "maskPanel")).activeSelf);
			Assert.All(masks, Assert.True);
		}
	}
}
