/*
 * Opens screens that stack above the current one through the calls the game's buttons make, then
 * checks what each shows and which request it sent. These screens are the limit expansion, a
 * shop's history, the item and multi skill details, the post-login news and the tips. Opened waits
 * until a scene id is in the stack and loading has stopped; Closed waits until the id is gone,
 * which is how each test confirms a close button. Several tests change host.Server.Replies before
 * login or before a screen opens, because the screen reads the reply at the moment it makes its
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The screens opened on top of others: the limit expansion and a shop's history, the item
	/// and multi skill details, the news and the tips.</summary>
	public class ScreenTests
	{
		static bool Opened(Host host, SceneId id) { return host.WaitFor(() => SceneManager.instance.sceneIds.Contains(id) && !SceneManager.instance.isLoadingActive); }

		static bool Closed(Host host, SceneId id) { return host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(id)); }

		/// <summary>The footer's shop button: the shop top.</summary>
		static void ShopTop(Host host)
		{
			host.Game.Call("Footer", "OnPressShop");
			// The shop counts as ready once its component exists and loading has stopped.
			Assert.True(host.WaitFor(() => Find<Shop.Shop>() != null && !SceneManager.instance.isLoadingActive));
		}

		// ---- the limit expansion ----

		[Fact]
		public void TheShopsExpansionOffersTheLimitsTheReplyEnablesAndRaisesTheOnePicked()
		{
			using var host = LogIn();
			ShopTop(host);
			host.Game.Call("Shop", "OnClickExpand");
			Assert.True(Opened(host, SceneId.ShopExpandLimit));
			var rows = Field<UIGrid>(Find<ShopExpandLimit>(), "targetGrid").GetComponentsInChildren<UILabel>();
			// Each row is a raw label key followed by the current limit from the expand reply, in
			// the order shown.
			Assert.Equal(new[] { "CMN_CHARACTER 100", "CMN_FRIEND 50", "CMN_PARTY 5" }, rows.Select(l => l.text));
			// Picking the card target hides the selection and shows the cost confirmation. The
			// after-balance is formatted with a thousands separator, as in "1,450".
			host.Game.Call("ShopExpandLimit", "OnClickTarget", "CARD");
			Assert.False(Shown("ShopExpandLimit/selectView"));
			Assert.Equal("1,450", Text(host, "confirmView/afterStone"));
			host.Game.Call("ShopExpandLimit", "ExecExpand");
			Assert.True(host.WaitFor(() => Shown("ShopExpandLimit/resultView")));
			// The card target is sent as 1, and the result view shows the limit going from 100 to
			// 105.
			Assert.Equal(1, host.Request("shop/expand/exec/")["target"]);
			Assert.Equal("100", Text(host, "resultView/beforeLimit"));
			Assert.Equal("105", Text(host, "resultView/afterLimit"));
			// Cancel on the result view closes the whole expansion scene.
			host.Game.Call("ShopExpandLimit", "OnClickCancel");
			Assert.True(Closed(host, SceneId.ShopExpandLimit));
		}

		static Friend FriendExpand(Host host)
		{
			// The friend screen's expand button opens the same expansion scene, already set to the
			// friend limit.
			var friend = FriendTests.Open(host);
			host.Game.Call("Friend", "OnTapExpandFriendMaxPopup");
			Assert.True(Opened(host, SceneId.ShopExpandLimit));
			return friend;
		}

		[Fact]
		public void TheFriendLimitGoesStraightToTheConfirmAndTheNewLimitReachesTheFriendList()
		{
			using var host = LogIn();
			var friend = FriendExpand(host);
			// Opened from the friend screen, the target is fixed, so the confirmation shows at
			// once without the selection list.
			Assert.True(Shown("ShopExpandLimit/confirmView"));
			host.Game.Call("ShopExpandLimit", "ExecExpand");
			Assert.True(host.WaitFor(() => Shown("ShopExpandLimit/resultView")));
			Assert.Equal(4, host.Request("shop/expand/exec/")["target"]);
			// The friend screen still holds 50 while the result shows. The new 55 reaches it only
			// once the expansion closes, so a change here must keep the update tied to the close.
			Assert.Equal(50, friend.FriendMax);
			host.Game.Call("ShopExpandLimit", "OnClickCancel");
			Assert.True(Closed(host, SceneId.ShopExpandLimit));
			Assert.Equal(55, friend.FriendMax);
		}

		[Fact]
		public void WithTooFewCoinsTheExpansionOffersTheShopAndTellsTheCallerNothing()
		{
			using var host = LogIn();
			// The price is raised to 1500 and the exec reply is emptied. The red after-balance
			// below marks that the coins do not cover the price.
			host.Server.Replies["shop/expand/"] = Map(("price", 1500), ("friend_limit", 50), ("is_enable_expand_friend", 1));
			host.Server.Replies["shop/expand/exec/"] = new Dictionary<string, object>();
			var friend = FriendExpand(host);
			Assert.Equal(new Color32(255, 0, 0, 255), (Color32)Field<UILabel>(Find<ShopExpandLimit>(), "afterStone").color);
			host.Game.Call("ShopExpandLimit", "ExecExpand");
			// Executing now raises the application's go-to-shop popup instead of a result, and the
			// confirmation stays up.
			Assert.True(host.WaitFor(() => ApplicationManager.instance.gotoShopPopup.gameObject.activeSelf));
			Assert.True(Shown("ShopExpandLimit/confirmView"));
			host.Game.Call("ShopExpandLimit", "OnClickCancel");
			Assert.True(Closed(host, SceneId.ShopExpandLimit));
			// Closing leaves the friend max at 50: the friend screen is not told anything.
			Assert.Equal(50, friend.FriendMax);
		}

		// ---- a shop's history ----

		[Fact]
		public void TheGemShopsHistoryShowsTheGemsHeldAndARowPerPurchase()
		{
			// A COIN shop lands on the charge scene, and its history request sends shop_type 1.
			using var host = ShopTests.OpenShop(ShopData.SHOPTYPE.COIN);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShopCharge && !SceneManager.instance.isLoadingActive));
			host.Game.Call("ShopCharge", "OnClickHistory");
			Assert.True(Opened(host, SceneId.ShopHistory));
			Assert.Equal(1, host.Request("shop/history/")["shop_type"]);
			Assert.Equal("120", Text(host, "ShopHistory/paidLabel"));
			Assert.Equal("1,380", Text(host, "ShopHistory/freeLabel"));
			// One row is built for the single purchase in the reply, its text joined into one
			// string.
			Assert.Equal(new[] { "2026/12/01 18:30 120 coins" }, Texts(host, "grid/itemPrefab(Clone)"));
			host.Game.Call("ShopHistory", "OnClickClose");
			Assert.True(Closed(host, SceneId.ShopHistory));
		}

		// ---- the details ----

		[Fact]
		public void AShopItemsDetailButtonShowsTheItemOfTheMaster()
		{
			using var host = ShopTests.OpenShop(ShopData.SHOPTYPE.ITEM);
			Wait<ShopLineupItem>(host);
			host.Game.Call("ShopLineupItem[2]", "OnClickDeskButton");
			Assert.True(Opened(host, SceneId.ItemDetail));
			// The fixed wait lets the illustration texture load, which the NotNull check below
			// needs.
			host.Game.Wait(0.5f);
			Assert.Equal("Gold Key", Text(host, "ItemDetail/itemPopup/nameLabel"));
			Assert.Equal("Opens a treasure chest.", Text(host, "ItemDetail/itemPopup/descLabel"));
			Assert.NotNull(Field<UITexture>(Find<QuestResultItemPopup>(), "itemIllust").mainTexture);
			host.Game.Call("ItemDetail", "OnClickClose");
			Assert.True(Closed(host, SceneId.ItemDetail));
		}

		[Fact]
		public void AMultiSkillRewardsIconShowsTheSkillOfTheMaster()
		{
			// The colosseum top reply is patched with a rankup bonus of category 9 and mid 1, so
			// the multi type icon has a skill. The detail's info text comes from the master data,
			// not the reply.
			using var host = ColosseumTests.Open(top => top["rankup_bonus"] = Map(("category", 9), ("mid", 1), ("num", 1), ("name", "Twin Strike")));
			host.Game.Call("MultiTypeIcon", "OnTap");
			Assert.True(Opened(host, SceneId.MultiSkillDetail));
			Assert.Equal("Twin Strike", Text(host, "MultiSkillDetail/nameLabel"));
			Assert.Equal("Two allies attack together.", Text(host, "MultiSkillDetail/infoLabel"));
			host.Game.Call("MultiSkillDetail", "OnClickClose");
			Assert.True(Closed(host, SceneId.MultiSkillDetail));
		}

		// ---- the screens after the login ----

		[Fact]
		public void TheNewsAfterTheLoginShowsTheAnnouncementsAndOnClosingMyPageGoesOn()
		{
			using var host = new Host();
			// protect_result 1 queues the protect result popup, but the news opens first, and the
			// popup must stay away until the news closes.
			LogIn(host, Map(("protect_result", 1)));
			Assert.True(Opened(host, SceneId.Announce));
			Assert.Equal(0, host.Request("announce/url/")["type"]);
			Assert.Equal("News", Text(host, "Announce/titleLabel"));
			var badge = Field<NoticeNumPrefab>(Find<MyPage>(), "unreadAnnounceNoticeNumPrefab");
			// The unread badge shows 4 while the news is open and is reset to 0 once it closes.
			Assert.Equal(4, badge.Num);
			Assert.DoesNotContain(SceneId.ProtectResultPopup, SceneManager.instance.sceneIds);
			host.Game.Call("Announce", "OnClickCancel");
			Assert.True(Closed(host, SceneId.Announce));
			Assert.Equal(0, badge.Num);
			// The chain after it: the comeback quest (none here), then the protect result.
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.ProtectResultPopup)));
		}

		// ---- the tips ----

		static List<TipsContent> Pages() { return Field<List<TipsContent>>(Find<Tips>(), "pages"); }

		[Fact]
		public void TheTipsShowTheContentsPagesOneAtATime()
		{
			using var host = ColosseumTests.Open();
			host.Game.Call("Colosseum", "OnPressRule");
			Assert.True(Opened(host, SceneId.Tips));
			host.Game.Wait(0.5f);
			// Three pages are built with data indexes 0 to 2, and after the wait each has its
			// texture.
			Assert.Equal(new[] { 0, 1, 2 }, Pages().Select(p => Field<Tips.PageData>(p, "data").index));
			Assert.All(Pages(), p => Assert.NotNull(Field<UITexture>(p, "texture").mainTexture));
			Assert.Equal("1/3", Text(host, "Tips/pageLabel"));
			// The first page has no previous button. Two next taps reach page 3 of 3, where only
			// the last page is active and the next button is hidden.
			Assert.False(Shown("Tips/prevButton"));
			host.Game.Call("Tips", "OnClickNext");
			host.Game.Call("Tips", "OnClickNext");
			Assert.Equal("3/3", Text(host, "Tips/pageLabel"));
			Assert.Equal(new[] { false, false, true }, Pages().Select(p => p.gameObject.activeSelf));
			Assert.False(Shown("Tips/nextButton"));
			// The last page's own button object is inactive here, unlike the big button of the
			// single-page alert below.
			Assert.False(Field<Commons.LongTap>(Pages()[2], "button").gameObject.activeSelf);
			host.Game.Call("Tips", "OnClickClose");
			Assert.True(Closed(host, SceneId.Tips));
		}

		[Fact]
		public void ASecondOfTheBasesCharacterAsMaterialShowsTheAwakeningAlertWhoseButtonCloses()
		{
			using var host = new Host();
			var composition = Data("composition/");
			// Copies the reply's second character under the new cid "c107" with awake 0, keeping
			// its other fields. The owned list then holds a second card of that character.
			var second = new Dictionary<string, object>((Dictionary<string, object>)((object[])composition["chars"])[1]) { ["cid"] = "c107", ["awake"] = 0 };
			// Append yields a sequence, so ToArray stores an array back, the type the cast on the
			// line above expects.
			composition["chars"] = ((object[])composition["chars"]).Append(second).ToArray();
			// The reply is swapped before login so the composition request returns the extended
			// list.
			host.Server.Replies["composition/"] = composition;
			host.LogIn();
			Fusion.ToMaterials(host);
			Fusion.Chara("c107");
			Assert.True(Opened(host, SceneId.Tips));
			host.Game.Wait(0.5f);
			// The alert is a single tips page whose big button carries the "OK" label.
			var page = Pages().Single();
			var big = Field<Commons.LongTap>(page, "bigButton");
			Assert.True(big.gameObject.activeSelf);
			Assert.Equal("OK", Field<UILabel>(page, "bigButtonLabel").text);
			// Runs the button's tap delegates directly, as a tap would; they close the tips scene.
			EventDelegate.Execute(big.onTap);
			Assert.True(Closed(host, SceneId.Tips));
		}
	}
}
