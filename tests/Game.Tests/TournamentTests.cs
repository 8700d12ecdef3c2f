using System.Collections.Generic;
using System.Linq;
using Tournament;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The tournament: the entry, the home with its ranking and rewards, and the legend (past) rankings.</summary>
	public class TournamentTests
	{
		/// <summary>Logs in and opens closed tournament 5 as the free battle's closed panel does; home makes the
		/// top reply the one of a tournament already entered.</summary>
		static Host Open(bool home = false, System.Action<Host> before = null)
		{
			// The before hook runs after the home override and before login, so it can replace any
			// reply. The "5" argument opens tournament 5, which is sent as tid.
			return Start(host =>
			{
				// The top reply becomes an entered tournament's, so the scene opens on the home
				// instead of the entry panel.
				if (home) host.Server.Replies["tournament/top/"] = Data("tournament/entry/");
				before?.Invoke(host);
				host.LogIn();
				host.Game.Call("SceneManager", "ChangeScene", "Tournament", "5");
				Loaded(host, "tournament/top/");
				Assert.Equal(SceneId.Tournament, host.Game.CurrentScene);
			});
		}

		static void Loaded(Host host, string url, int count = 1)
		{
			// Waits until the URL has been asked exactly count times and loading has ended. On a
			// timeout the message lists the host's errors.
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == url) == count && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(0.2f);
		}

		static TournamentEntry Entry { get { return Find<TournamentEntry>(); } }
		static TournamentHome Home { get { return Find<TournamentHome>(); } }

		static void EnterWestHills(Host host)
		{
			// West Hills is the second area and is sent as aid "2".
			At<UIScrollablePopupList>(Entry, "popupList").value = "West Hills";
			Entry.OnPressEntry();
			At<EntyConfirm>(Entry, "confirmPopup").OnPressYes();
			Loaded(host, "tournament/entry/");
		}

		[Fact]
		public void TheEntryPanelOffersTheAreas()
		{
			using var host = Open();
			Assert.Equal(5, host.Request("tournament/top/")["tid"]);
			Assert.Equal(5, global::Tournament.Tournament.tournamentID);
			Assert.NotNull(Entry);
			Assert.Null(Home);
			var list = At<UIScrollablePopupList>(Entry, "popupList");
			Assert.Equal(new[] { "East Plains", "West Hills", "North Peaks" }, list.items);
			Assert.Equal("East Plains", list.value);
			Assert.Equal("The 12th tournament is open", At<UILabel>(Entry, "titleMessage").text);
			Assert.True(At<GameObject>(Entry, "msgLabel1").activeSelf);
		}

		[Fact]
		public void EnteringAnAreaSendsItAndShowsTheHome()
		{
			using var host = Open();
			EnterWestHills(host);
			var sent = host.Request("tournament/entry/");
			Assert.Equal("2", sent["aid"]);
			Assert.Equal(5, sent["tid"]);
			// A first entry carries no partysetup. Only the resend after the party edit has
			// partysetup "1".
			Assert.False(sent.ContainsKey("partysetup"));
			Assert.NotNull(Home);
			Assert.Null(Entry);
			Assert.Equal("340", At<UILabel>(Home, "pointLabel").text);
			Assert.Equal("5", At<UILabel>(Home, "statusLabel").text);
			Assert.Equal("TNMT_EVENT_TOURNAMENT", At<UILabel>(Home, "title").text);
			// Day 2 of round 1: the results of days 1 and 2; two battles are left today.
			Assert.Equal(2, Home.GetComponentsInChildren<ResultItem>().Length);
			Assert.Equal("2", SceneManager.instance.GetFooter().tournamentBattles.text);
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void ARefusedEntryTellsTheReasonAndStays()
		{
			// A view_type of 0 with a reason keeps the entry panel, and the reason shows in the
			// reject popup.
			using var host = Open(before: h => h.Server.Replies["tournament/entry/"] = new Dictionary<string, object> { { "view_type", 0 }, { "ng_reason", "Level 20 or above" } });
			EnterWestHills(host);
			Assert.NotNull(Entry);
			Assert.Equal("Level 20 or above", At<UILabel>(Entry, "entryRejectPopup", "enrtyQualificationLabel").text);
			Assert.True(At<GameObject>(Entry, "entryRejectPopup", "popupBase").activeSelf);
		}

		[Fact]
		public void AnEntryAskedForAPartyIsSentAgainOnceThePartyEditCloses()
		{
			// Party setup 1 sends the player to the party edit while the entry panel stays. The
			// reply is replaced before the edit closes, so the resend succeeds.
			using var host = Open(before: h => h.Server.Replies["tournament/entry/"] = new Dictionary<string, object> { { "partysetup", 1 } });
			EnterWestHills(host);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.PartyEdit));
			host.Game.Wait(1);
			Assert.NotNull(Entry);
			Assert.Equal(1, Count(host, "tournament/entry/"));
			host.Server.Replies["tournament/entry/"] = Data("tournament/entry/");
			host.Game.Call("PartyEdit", "OnClickReturn");
			Loaded(host, "tournament/entry/", 2);
			var sent = host.Request("tournament/entry/");
			Assert.Equal(new object[] { "2", "1" }, new[] { sent["aid"], sent["partysetup"] });
			Assert.Equal(SceneId.Tournament, host.Game.CurrentScene);
			Assert.NotNull(Home);
		}

		[Fact]
		public void TheHomesPartyEditReturnsToTheTournamentAndSendsNothing()
		{
			using var host = Open(home: true);
			Home.OnTapPartyEdit();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.PartyEdit));
			host.Game.Wait(1);
			host.Game.Call("PartyEdit", "OnClickReturn");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Tournament));
			host.Game.Wait(1);
			Assert.DoesNotContain("tournament/entry/", host.Urls);
			Assert.NotNull(Home);
		}

		[Fact]
		public void TheRankingListsTheAreasPlayers()
		{
			using var host = Open(home: true);
			Home.OnPressCurrentRanking();
			Loaded(host, "tournament/battle/ranking/");
			Assert.Equal(5, host.Request("tournament/battle/ranking/")["tid"]);
			var ranking = Find<TournamentRanking>();
			// myChara is left out, so only the list rows remain; the player appears in both.
			var rows = ranking.GetComponentsInChildren<RankCharaIcon>().Where(r => r.data != null && r != At<RankCharaIcon>(ranking, "myChara")).Select(r => r.data.uname);
			Assert.Equal(new[] { "Kaito", "Mira", "Player One" }, rows);
			Assert.Equal("Player One", At<RankCharaIcon>(ranking, "myChara").data.uname);
		}

		[Fact]
		public void TheRewardsAreOneRowPerBonusNamedByTier()
		{
			using var host = Open(home: true);
			Home.OnPressReward();
			Loaded(host, "tournament/reward/");
			var sent = host.Request("tournament/reward/");
			Assert.Equal("2", sent["aid"]);
			var rows = Find<Reward>().GetComponentsInChildren<RewardItem>().Select(r => r.info).ToList();
			// One row per bonus: a tier's later bonus rows have an empty title, so three rows
			// cover two tiers.
			Assert.Equal(new[] { "1st place", "", "2nd - 10th place" }, rows.Select(r => r.title));
			Assert.Equal(new[] { false, true, true }, rows.Select(r => r.term));
		}

		[Fact]
		public void TheLegendHistoryFiltersTheAreasAndOpensAPastRanking()
		{
			using var host = Open(home: true);
			Home.OnPressPastRanking();
			Loaded(host, "tournament/legend/history/");
			var titles = At<PastTitle>(Home, "pastTitlePopup");
			List<TitleItem.ItemInfo> Items() => titles.GetComponentsInChildren<TitleItem>().Select(t => t.data).Where(d => d != null).ToList();
			// First the tournaments the player ranked in, then all of one area.
			Assert.Equal(new[] { (1, 11, 3) }, Items().Select(i => (i.aid, i.total, i.trophy)));
			At<UIScrollablePopupList>(titles, "popupList").value = "West Hills";
			titles.OnValueChange();
			Assert.Equal(new[] { (2, 11, 0) }, Items().Select(i => (i.aid, i.total, i.trophy)));
			At<UIScrollablePopupList>(titles, "popupList").value = "East Plains";
			titles.OnValueChange();
			var item = titles.GetComponentsInChildren<TitleItem>().First(t => t.data != null && t.data.total == 11);
			item.OnPressButton();
			Loaded(host, "tournament/legend/ranking/");
			var sent = host.Request("tournament/legend/ranking/");
			// total_count and local_count come from the chosen item; aid 1 is East Plains.
			Assert.Equal(new[] { "1", "11", "2" }, new[] { sent["aid"], sent["total_count"], sent["local_count"] });
			var ranking = At<PastRanking>(titles, "rankingPopup");
			var winners = At<List<PastRanking.WinnerInfo>>(ranking, "winners");
			Assert.Equal(new[] { "Kaito", "Mira", "Player One" }, winners.Select(w => w.name.text));
			// The point label joins the last round reached and the points.
			Assert.Equal("Final 910BP", winners[0].point.text);
			// Below the first three, the list, with the last round reached.
			var rows = ranking.GetComponentsInChildren<RankCharaIcon>().Where(r => r.data != null).ToList();
			// Only players below the first three are listed as rows.
			Assert.Equal(new[] { "Ren" }, rows.Select(r => r.data.uname));
			Assert.Equal("Semi 540BP", At<UILabel>(rows[0], "pointLabel").text);
		}
	}
}
