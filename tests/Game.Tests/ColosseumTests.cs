/*
 * Drives the colosseum screens end to end through a test host: each test logs in, opens the normal
 * colosseum (Open) or the event one (OpenShinou), presses buttons by method name, waits for
 * requests and scene loads, then checks the request parameters and the labels shown. Both openers
 * take an optional callback that edits the canned colosseum/top/ reply before login, so a test can
 * vary tickets, energy, points or the top player. host.Urls is checked for the paths requested,
 * host.Request reads a request's parameters, and the static Colosseum.bootParam shows the mode and
 * ids the scene was opened with.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The colosseum: its top, the entries by choice and at random, the battle request, the record and the tickets.</summary>
	public class ColosseumTests
	{
		/// <summary>Logs in and opens the colosseum from My Page's rookie ranking panel; top changes the colosseum/top/ reply.</summary>
		internal static Host Open(System.Action<Dictionary<string, object>> top = null)
		{
			// Start runs this setup on the new host; if the scene never settles, the failure
			// message carries host.Errors so the cause shows in the test output.
			return Start(host =>
			{
				// Top has to run before logging in, so the edited reply is already stored when the
				// colosseum asks for its top.
				Top(host, top);
				host.LogIn();
				host.Game.Call("MyPageRookieRanking", "OnClickColosseum");
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
			});
		}

		/// <summary>The colosseum/top/ reply changed by top (if given).</summary>
		static void Top(Host host, System.Action<Dictionary<string, object>> top)
		{
			// With no callback the server keeps its stored reply.
			if (top == null) return;
			var reply = Data("colosseum/top/");
			top(reply);
			// The edited reply is stored under the request path, replacing the one the server had
			// for it.
			host.Server.Replies["colosseum/top/"] = reply;
		}

		[Fact]
		public void TopShowsTheClassTicketsAndEnergyOfTheReply()
		{
			using var host = Open();
			// evid is compared as the string "0"; other requests below are compared as numbers,
			// and Assert.Equal treats "0" and 0 as different.
			Assert.Equal("0", host.Request("colosseum/top/")["evid"]);
			Assert.Equal(ColosseumData.MODE.NORMAL, Colosseum.bootParam.mode);
			Assert.Equal("D3", Label("Colosseum/classInfo/classLabel"));
			Assert.Equal("120/200", Label("Colosseum/classInfo/pointLabel"));
			Assert.Equal("2", Label("Colosseum/ticketInfo/ticket_count"));
			Assert.Equal("45/100", Label("Colosseum/energyLabel"));
			Assert.Equal("Stamina Potion", Label("Colosseum/itemInfo/rewardNameLabel"));
			// With the default reply the streak label is shown; ASingleWinShowsNoStreak sets swins
			// to 1 and expects it hidden.
			Assert.True(At<UILabel>(Find<Colosseum>(), "winsLabel").gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void EntryByChoiceListsTheOpponentsAndTheLastParty()
		{
			using var host = Open();
			host.Game.Call("Colosseum", "OnClickSelectEntry");
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/entry/select/") && !SceneManager.instance.isLoadingActive));
			// Half a second more after loading ends before the entry's objects are read.
			host.Game.Wait(0.5f);
			Assert.Equal(SceneId.BattleTeam, host.Game.CurrentScene);
			Assert.Equal("0", host.Request("colosseum/entry/select/")["evid"]);
			// Only slots holding Data count, and the names are sorted so the order
			// FindObjectsOfType returns does not matter.
			var names = Object.FindObjectsOfType<ColosseumEntryVSUser>().Where(u => u.Data != null).Select(u => u.Data.name).ToList();
			Assert.Equal(new[] { "Kaito", "Mira", "Ren" }, names.OrderBy(n => n));
			// The last used party (pid 2) has no name: the default name with its number.
			Assert.Equal("CMN_PARTY2", Label("BattleTeam/selectEntry/selfPartyName"));
		}

		[Fact]
		public void RandomEntryListsTheBattalions()
		{
			using var host = Open();
			host.Game.Call("Colosseum", "OnClickRandomEntry");
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/entry/random/") && !SceneManager.instance.isLoadingActive));
			host.Game.Wait(0.5f);
			// Unlike the select entry, this evid is compared as the number 0.
			Assert.Equal(0, host.Request("colosseum/entry/random/")["evid"]);
			Assert.Equal("2", Label("BattleTeam/shinouEntry/ticketNum"));
			// Each matching label line is split at ": " and the text after it is taken as the
			// battalion name.
			var labels = host.Game.Labels().Where(l => l.Contains("partyBnName")).Select(l => l.Split(": ")[1]).ToList();
			Assert.Equal(new[] { "First Battalion", "Second Battalion" }, labels);
		}

		[Fact]
		public void ChosenOpponentIsFoughtWithTheChosenPartyThenTheTopComesBack()
		{
			using var host = Open();
			host.Game.Call("Colosseum", "OnClickSelectEntry");
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/entry/select/") && !SceneManager.instance.isLoadingActive));
			host.Game.Wait(0.5f);
			var entry = Find<ColosseumEntrySelect>();
			var mira = Object.FindObjectsOfType<ColosseumEntryVSUser>().First(u => u.Data != null && u.Data.name == "Mira");
			// Mira is picked by name from the listed slots, then Start opens the confirm popup
			// whose message is checked before Yes sends the battle request.
			entry.OnSelectUser(mira);
			entry.OnClickStart();
			Assert.Equal("Uses 1 ticket", Label("BattleTeam/selectEntry/confirmPopup/messageLabel"));
			Find<ColosseumBattleConfirm>().OnPressYes();
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/battle/")));
			var battle = host.Request("colosseum/battle/");
			// uid and both party ids go out as strings.
			Assert.Equal("100003", battle["uid"]);
			Assert.Equal("2", battle["pid"]);
			Assert.Equal("3", battle["mainpid"]);
			// The reply's battle plays against the opponent's characters (named from the master), then the colosseum top opens again.
			BattleAnimation shown = null;
			// The battle animation is taken once it has enemies, and kept in shown for the checks
			// that follow.
			Assert.True(host.WaitFor(() => (shown = Object.FindObjectsOfType<BattleAnimation>().FirstOrDefault(b => b.enemies.Count > 0)) != null), "battle");
			Assert.Equal(new[] { "Cyra", "Bram" }, shown.enemies.Values.Select(c => c.Data.name));
			Assert.Equal("Mira", Label("Battle/battleAnimation/enemyName"));
			// Two top requests: one when opening and one after the battle returns to the
			// colosseum; 30 seconds leaves time for the battle to play.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && host.Urls.Count(u => u == "colosseum/top/") == 2, 30f));
		}

		[Fact]
		public void RecordShowsThePlayersRecord()
		{
			using var host = Open();
			host.Game.Call("Colosseum", "OnClickRecord");
			Assert.True(host.WaitFor(() => Shown("Colosseum/recordPopup") && !SceneManager.instance.isLoadingActive));
			Assert.Equal("0", host.Request("colosseum/record/")["evid"]);
			Assert.Equal("Player One", Label("Colosseum/recordPopup/userName"));
			Assert.Equal("42", Label("Colosseum/recordPopup/winCount"));
			Assert.Equal("D3", Label("Colosseum/recordPopup/userRank"));
		}

		[Fact]
		public void TheHistoryListsThePastBattlesOverTheTop()
		{
			using var host = Open();
			host.Game.Call("Colosseum", "OnPressHistory");
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/history/") && !SceneManager.instance.isLoadingActive));
			host.Game.Wait(0.2f);
			Assert.Equal("0", host.Request("colosseum/history/")["evid"]);
			var list = Find<ColosseumBattleList>();
			// The damage text of each history row, in child order.
			var rows = list.GetComponentsInChildren<ColosseumHistoryItem>().Select(i => At<UILabel>(i, "damageLabel").text);
			Assert.Equal(new[] { "15230", "9800" }, rows);
			// The top's panel is hidden while the history list is open and shown again once it
			// closes.
			Assert.False(At<UIPanel>(Find<Colosseum>(), "uiPanel").gameObject.activeSelf);
			list.OnClickClose();
			Assert.True(At<UIPanel>(Find<Colosseum>(), "uiPanel").gameObject.activeSelf);
		}

		[Fact]
		public void WithoutTicketsOrEnergyAnEntryOffersATicketAndBuyingOneCountsIt()
		{
			// Zero tickets and zero energy keep the random entry in the colosseum and show the buy
			// popup; the count checked after buying differs from the edited top reply's 0.
			using var host = Open(top => { top["ticket_num"] = 0; top["energy"] = 0; });
			host.Game.Call("Colosseum", "OnClickRandomEntry");
			host.Game.Wait(0.5f);
			Assert.Equal(SceneId.Colosseum, host.Game.CurrentScene);
			Assert.True(Shown("Colosseum/buyConfirmPopup"));
			Find<ColosseumPopupBuyConfirm>().OnClickYes();
			Assert.True(host.WaitFor(() => !Shown("Colosseum/buyConfirmPopup")));
			Assert.Contains("colosseum/buy_ticket/", host.Urls);
			Assert.Equal("3", Label("Colosseum/ticketInfo/ticket_count"));
		}

		[Fact]
		public void EnergyLetsAnEntryGoWithoutTickets()
		{
			// Only tickets are zeroed; the reply's energy is left, and the select entry still
			// reaches the team scene.
			using var host = Open(top => top["ticket_num"] = 0);
			host.Game.Call("Colosseum", "OnClickSelectEntry");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleTeam));
		}

		[Fact]
		public void ARefusedTicketPurchaseOpensTheShopAndKeepsTheCount()
		{
			// No tickets and energy_flg 0 bring up the buy popup; the purchase reply with status 2
			// is expected to open the shop popup, close the buy popup and leave the count at 0.
			using var host = Open(top => { top["ticket_num"] = 0; top["energy_flg"] = 0; });
			host.Server.Replies["colosseum/buy_ticket/"] = new Dictionary<string, object> { { "status", 2 } };
			host.Game.Call("Colosseum", "OnClickSelectEntry");
			host.Game.Wait(0.5f);
			Find<ColosseumPopupBuyConfirm>().OnClickYes();
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/buy_ticket/") && !SceneManager.instance.isLoadingActive));
			Assert.True(ApplicationManager.instance.gotoShopPopup.gameObject.activeSelf);
			Assert.False(Shown("Colosseum/buyConfirmPopup"));
			Assert.Equal("0", Label("Colosseum/ticketInfo/ticket_count"));
		}

		[Fact]
		public void AChosenMatchWithoutCostShowsTheNoticeInstead()
		{
			// select_pt 0 keeps the select entry on the colosseum top with the notice popup shown.
			using var host = Open(top => top["select_pt"] = 0);
			host.Game.Call("Colosseum", "OnClickSelectEntry");
			host.Game.Wait(0.5f);
			Assert.Equal(SceneId.Colosseum, host.Game.CurrentScene);
			Assert.True(Shown("Colosseum/noticePopup"));
		}

		[Fact]
		public void ASingleWinShowsNoStreak()
		{
			// One win is not shown as a streak.
			using var host = Open(top => top["swins"] = 1);
			Assert.False(At<UILabel>(Find<Colosseum>(), "winsLabel").gameObject.activeSelf);
		}

		/// <summary>The event colosseum (shinou), opened from My Page's event button.</summary>
		static Host OpenShinou(System.Action<Dictionary<string, object>> top = null)
		{
			return Start(host =>
			{
				Top(host, top);
				// Logs in with an event already entered (status 1), whose evid 7 is what the event
				// top request is expected to carry.
				LogIn(host, Map(("shinou_info", Map(("status", 1), ("evid", 7), ("evtype", 5), ("evsubtype", "12")))));
				host.Game.Call("MyPage", "OnPressMenu", "Shinou");
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
			});
		}

		[Fact]
		public void TheEventButtonEntersFirstThenOpensTheEvent()
		{
			// Logs in with the default event data: the first press sends the entry with evid 12
			// and relabels the button, and the second press opens the colosseum in event mode with
			// eventID 12.
			using var host = LogIn();
			Assert.Equal("MYPG_SHINOU_ENTRY", Label("MyPage/shinouButtonLabel"));
			host.Game.Call("MyPage", "OnPressMenu", "Shinou");
			Assert.True(host.WaitFor(() => host.Urls.Contains("colosseum/event/entry/") && !SceneManager.instance.isLoadingActive));
			Assert.Equal(12, host.Request("colosseum/event/entry/")["evid"]);
			Assert.Equal("MYPG_SHINOU_ENTRIED", Text(Find<MyPage>(), "entryConfirmMessage"));
			Assert.Equal("CMN_SHINOU", Label("MyPage/shinouButtonLabel"));
			host.Game.Call("MyPage", "OnPressMenu", "Shinou");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum));
			Assert.Equal(ColosseumData.MODE.SHINOU, Colosseum.bootParam.mode);
			Assert.Equal(12, Colosseum.bootParam.eventID);
		}

		[Fact]
		public void TheEventColosseumShowsTheEventAndItsTopPlayerToChallenge()
		{
			using var host = OpenShinou();
			// The event top request sends "7", the evid given in shinou_info at login.
			Assert.Equal("7", host.Request("colosseum/top/")["evid"]);
			Assert.Equal(ColosseumData.MODE.SHINOU, Colosseum.bootParam.mode);
			var info = At<Colosseum.ShinouPanelInfo>(Find<Colosseum>(), "shinouInfo");
			Assert.Equal("6/1 12:00 - 6/8 12:00", info.termLabel.text);
			Assert.Equal("880", info.pointLabel.text);
			Assert.Equal("14", info.rankLabel.text);
			Assert.Equal("Kaito", info.top.nameLabel.text);
			// The top player's uid 100002 ends up in bootParam as the challenge target.
			Assert.Equal(100002L, Colosseum.bootParam.uid);
			Assert.True(info.top.challengeButton.isEnabled);
		}

		[Fact]
		public void TheEventColosseumNeedsATicketAndAnotherTopPlayer()
		{
			// With no tickets and the top player's uid set to "100001", the random and challenge
			// buttons are expected disabled, and a random entry neither leaves the colosseum nor
			// requests a ticket purchase.
			using var host = OpenShinou(top => { top["ticket_num"] = 0; ((Dictionary<string, object>)top["top_user"])["uid"] = "100001"; });
			Assert.False(At<Commons.LongTap>(Find<Colosseum>(), "randomButton").isEnabled);
			Assert.False(At<Commons.LongTap>(Find<Colosseum>(), "shinouInfo", "top", "challengeButton").isEnabled);
			host.Game.Call("Colosseum", "OnClickRandomEntry");
			host.Game.Wait(0.5f);
			Assert.Equal(SceneId.Colosseum, host.Game.CurrentScene);
			Assert.DoesNotContain("colosseum/buy_ticket/", host.Urls);
		}
	}
}
