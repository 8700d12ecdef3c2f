/*
 * Drives the ranking screens end to end on a logged-in Host. Each test opens a screen the way the
 * game would, through a My Page or Colosseum call, a tab toggle or a pager arrow. It waits until
 * the expected request URL has been sent the expected number of times and scene loading has
 * stopped, then checks the labels filled from the fixture reply and the parameters of the recorded
 * request. The helpers keep that order: LogIn first, Loaded after each action that sends a
 * request, then Rows or At to read the result. The past-month test changes the static Localization
 * hook and restores it in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Ranking;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The rankings: the top, the categories, the details with their past months, the event and guild rankings.</summary>
	public class RankingTests
	{
		/// <summary>
		/// Runs the optional setup before the login, so a test can swap server replies that the
		/// login or a later screen will read. The caller owns the returned host and disposes it
		/// with using.
		/// </summary>
		static Host LogIn(System.Action<Host> before = null)
		{
			return Start(host =>
			{
				// The conditional call skips the setup when none is given.
				before?.Invoke(host);
				host.LogIn();
			});
		}

		/// <summary>
		/// Counting exact occurrences lets a second or third request to the same URL be told apart
		/// from the first; the past-month test waits for 2, then 3. On timeout the message lists
		/// the host's errors. The short game wait afterwards gives the screen time to fill its
		/// labels from the reply.
		/// </summary>
		static void Loaded(Host host, string url, int count = 1)
		{
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == url) == count && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(0.2f);
		}

		static List<string> Rows(Component list)
		{
			// Only rows whose data is set count, so empty prefab instances are skipped. The order
			// is the hierarchy order of GetComponentsInChildren.
			return list.GetComponentsInChildren<RankingRankerUserPrefab>().Where(r => r.data != null).Select(r => r.data.uname).ToList();
		}

		/// <summary>A tap on a pager arrow, which tells the popup which arrow it is.</summary>
		static void Arrow(RankingPopup popup, Component arrow)
		{
			// Calls the popup's non-public handler by reflection. It passes the arrow's GameObject
			// because the handler tells left from right by that object.
			Invoke(popup, "OnPressArrow", arrow.gameObject);
		}

		/// <summary>My Page's ranking menu button.</summary>
		static void OpenTop(Host host)
		{
			// The object named after the menu entry exists only for the duration of the menu call
			// and is destroyed right after it.
			var button = new GameObject("Ranking");
			host.Game.Call("MyPage", "OnPressMenu", "Ranking");
			Object.Destroy(button);
			// The top is ready once "ranking/" has been requested once and loading has stopped.
			Loaded(host, "ranking/");
		}

		[Fact]
		public void TheTopShowsTheFirstOfEachColosseumRanking()
		{
			using var host = LogIn();
			OpenTop(host);
			Assert.Equal(SceneId.Ranking, host.Game.CurrentScene);
			var list = Find<RankingTopColosseumList>();
			// Each slot shows the first entry of its colosseum list in the fixture reply. Labels
			// show localization keys as they stand, so the maniac slot's title is the raw key.
			Assert.Equal("Mira", At<UILabel>(list, "weeklyTopRanker", "nameLabel").text);
			Assert.Equal("Kaito", At<UILabel>(list, "dailyTopRanker", "nameLabel").text);
			Assert.Equal("Ren", At<UILabel>(list, "maniacTopRanker", "nameLabel").text);
			Assert.Equal("RKG_TYPE_ATTR", At<UILabel>(list, "maniacTopRanker", "titleLabel").text);
			Assert.Equal("Player One", At<UILabel>(list, "rookieTopRanker", "nameLabel").text);
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
			// Closing the top closes the scene.
			Find<RankingTop>().Close("close");
			// Closing does not remove the scene at once, so the test waits for its id to leave the
			// scene stack.
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.Ranking)));
		}

		[Fact]
		public void ACategoryListsItsTypesAndATypeOpensItsSubTypesOrItsDetail()
		{
			using var host = LogIn();
			OpenTop(host);
			Find<RankingOpenButton>().OpenRanking();
			Loaded(host, "ranking/category/top/");
			Assert.Equal("1", host.Request("ranking/category/top/")["category"]);
			// Sorted by type because FindObjectsOfType returns no defined order; prefabs without
			// data are left out.
			var types = Object.FindObjectsOfType<RankingSubCategoryPrefab>().Where(t => t.data != null).OrderBy(t => t.data.type).ToList();
			Assert.Equal(new[] { 1, 2 }, types.Select(t => t.data.type));
			// The attribute ranking has sub-types: their list opens, nothing is sent.
			Find<CommonRankingTop>().OnPressItem(types[0]);
			// No request follows this tap, so a fixed wait gives the sub-type popup time to
			// appear.
			host.Game.Wait(0.3f);
			Assert.True(Find<CommonSubtype>() != null);
			Assert.Equal("RKG_TYPE_ATTR", At<UILabel>(Find<CommonSubtype>(), "subCategoryLabel").text);
			// The detail URL must not appear yet; the next tap is the first to send it.
			Assert.DoesNotContain("ranking/category/detail/", host.Urls);
			// The priest ranking has none: its detail is asked for.
			Find<CommonRankingTop>().OnPressItem(types[1]);
			Loaded(host, "ranking/category/detail/");
			var sent = host.Request("ranking/category/detail/");
			Assert.Equal("1", sent["category"]);
			Assert.Equal("2", sent["type"]);
			// A type without sub-types sends sub_type 0.
			Assert.Equal("0", sent["sub_type"]);
		}

		[Fact]
		public void TheRookieRankingOfMyPageShowsItsDetail()
		{
			using var host = LogIn();
			// This path skips the top and category screens, so the detail request is the first
			// ranking request sent.
			host.Game.Call("MyPageRookieRanking", "OnClickRanking");
			Loaded(host, "ranking/category/detail/");
			Assert.Equal(SceneId.RankingCommon, host.Game.CurrentScene);
			var sent = host.Request("ranking/category/detail/");
			Assert.Equal("2", sent["category"]);
			Assert.Equal("1", sent["term"]);
			Assert.Equal("0", sent["weekday"]);
			var detail = At<CommonRankingDetail>(Find<CommonRanking>(), "detailPopup");
			// The rookie view's type label shows the term's date range from the reply rather than
			// a type name.
			Assert.Equal("6/1 - 6/30", At<UILabel>(detail, "rookieView", "typeLabel").text);
			Assert.Equal(new[] { "Kaito", "Mira", "Player One" }, Rows(detail));
		}

		[Fact]
		public void TheColosseumsMonthlyRankingShowsThePlayersRow()
		{
			using var host = LogIn();
			host.Game.Call("MyPageRookieRanking", "OnClickColosseum");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && !SceneManager.instance.isLoadingActive));
			host.Game.Call("Colosseum", "OnClickRanking");
			Loaded(host, "ranking/category/detail/");
			var sent = host.Request("ranking/category/detail/");
			Assert.Equal("1", sent["category"]);
			// The colosseum's monthly view sends no weekday key at all, while the rookie request
			// sends weekday 0.
			Assert.False(sent.ContainsKey("weekday"));
			var detail = At<CommonRankingDetail>(Find<CommonRanking>(), "detailPopup");
			Assert.Equal("Player One", At<UILabel>(detail, "userData", "nameLabel").text);
			// The rank label is the rank number followed by the raw unit key, so rank 3 reads
			// "3CMN_RANK_UNIT".
			Assert.Equal("3CMN_RANK_UNIT", At<UILabel>(detail, "userData", "rankLabel").text);
		}

		[Fact]
		public void ThePastTabShowsAMonthAndThePagerStepsToAnEarlierOne()
		{
			// The pager names each month with this text; months named alike would be one page.
			Localization.loadFunction = _ => System.Text.Encoding.UTF8.GetBytes("KEY,English\nCMN_YEAR_MONTH_FORMAT,{0}/{1}\n");
			// The finally resets the static hook so the stub does not carry over into other tests.
			try { PastMonths(); }
			finally { Localization.loadFunction = null; }
		}

		static void PastMonths()
		{
			using var host = LogIn();
			host.Game.Call("MyPageRookieRanking", "OnClickColosseum");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && !SceneManager.instance.isLoadingActive));
			host.Game.Call("Colosseum", "OnClickRanking");
			Loaded(host, "ranking/category/detail/");
			var detail = At<CommonRankingDetail>(Find<CommonRanking>(), "detailPopup");
			// In this view the fifth toggle of the colosseum view is the past tab.
			var past = At<List<UIToggle>>(detail, "colosseumView", "toggles")[4];
			past.value = true;
			detail.OnValueChange(past);
			// Switching to the past tab sends a second detail request, for the newest past month
			// in the reply: 2024/5.
			Loaded(host, "ranking/category/detail/", 2);
			var sent = host.Request("ranking/category/detail/");
			Assert.Equal(new[] { "2024", "5" }, new[] { sent["year"], sent["month"] });
			Assert.True(At<GameObject>(detail, "historyPanel").activeSelf);
			var pager = Get(detail, "pagerInfo");
			Assert.Equal("2024/5", At<UILabel>(pager, "pagerLabel").text);
			// The newest month is shown: "right" goes nowhere, "left" goes a month back.
			Assert.False(At<Commons.LongTap>(pager, "rightButton").isEnabled);
			// The disabled right arrow is still tapped. The next wait expects exactly three
			// requests, which the left tap alone accounts for, so the right tap must have sent
			// nothing.
			Arrow(detail, At<Commons.LongTap>(pager, "rightButton"));
			Arrow(detail, At<Commons.LongTap>(pager, "leftButton"));
			Loaded(host, "ranking/category/detail/", 3);
			sent = host.Request("ranking/category/detail/");
			Assert.Equal(new[] { "2024", "4" }, new[] { sent["year"], sent["month"] });
			Assert.Equal("2024/4", At<UILabel>(pager, "pagerLabel").text);
			// After one step back the left arrow is disabled, so the reply offers no month before
			// 2024/4.
			Assert.False(At<Commons.LongTap>(pager, "leftButton").isEnabled);
		}

		[Fact]
		public void AnEventRankingOpensOnItsEventAndItsRewardPage()
		{
			// The login reply carries shinou_info with status 1, evid 7, evtype 5 and evsubtype
			// "12". The event ranking's request parameters are taken from these values.
			using var host = Start(h => Util.LogIn(h, Map(("shinou_info", Map(("status", 1), ("evid", 7), ("evtype", 5), ("evsubtype", "12"))))));
			// An object named after the menu entry is created before the menu call and, unlike in
			// OpenTop, is left in the scene.
			new GameObject("Shinou");
			host.Game.Call("MyPage", "OnPressMenu", "Shinou");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum && !SceneManager.instance.isLoadingActive));
			host.Game.Call("Colosseum", "OnClickRanking");
			Loaded(host, "ranking/category/detail/");
			// The event path requests the category top with category 6 before the detail. The
			// detail then sends type 5 and sub_type "12" from the login info.
			Assert.Equal("6", host.Request("ranking/category/top/")["category"]);
			var sent = host.Request("ranking/category/detail/");
			Assert.Equal(new[] { "6", "5", "12" }, new[] { sent["category"], sent["type"], sent["sub_type"] });
			var detail = Find<EventRankingDetail>();
			Assert.Equal(new[] { "Kaito", "Mira", "Ren" }, Rows(detail));
			// The player's own rank, 14, comes from the detail reply, with the raw unit key
			// appended.
			Assert.Equal("14CMN_RANK_UNIT", At<UILabel>(detail, "userData", "rankLabel").text);
			detail.OnPressReward();
			Loaded(host, "ranking/event/announce/");
			Assert.Equal(12, host.Request("ranking/event/announce/")["evid"]);
			// The announce request finishes before the web view scene is pushed, so the test waits
			// for the scene separately.
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.AnnounceWebView)));
		}

		/// <summary>
		/// Optionally replaces the guild-inside reply, logs in, and pushes the common ranking scene
		/// with guild-inside parameters for event "21". The caller owns and disposes the returned
		/// host.
		/// </summary>
		static Host OpenGuildInside(Dictionary<string, object> reply = null)
		{
			// The override is set before the login so it is in place when the scene requests the
			// ranking.
			var host = LogIn(h => { if (reply != null) h.Server.Replies["ranking/guild/inside/"] = reply; });
			// As the share event's ranking button opens it.
			SceneManager.instance.AddScene(SceneId.RankingCommon, CommonRanking.CreateGuildInsideRankingParam("21"));
			Loaded(host, "ranking/guild/inside/");
			return host;
		}

		[Fact]
		public void TheGuildInsideRankingListsTheMembers()
		{
			using var host = OpenGuildInside();
			// The id given to the parameter builder is sent unchanged as a string.
			Assert.Equal("21", host.Request("ranking/guild/inside/")["evid"]);
			var inside = Find<CommonRankingGuildInside>();
			// Member rows keep the reply's order; rows without data are skipped.
			var rows = inside.GetComponentsInChildren<RankingGuildInsideUserPrefab>().Where(r => r.data != null).Select(r => r.data.uname);
			Assert.Equal(new[] { "Ren", "Player One", "Sora" }, rows);
			Assert.Equal("2CMN_RANK_UNIT", At<UILabel>(inside, "userData", "rankLabel").text);
		}

		[Fact]
		public void AGuildInsideErrorShowsTheServersMessage()
		{
			// A status of 1 with a status_msg makes the screen show its error popup with that text
			// and build no member rows.
			using var host = OpenGuildInside(new Dictionary<string, object> { { "status", 1 }, { "status_msg", "Not a member of this event" } });
			var inside = Find<CommonRankingGuildInside>();
			Assert.True(At<GameObject>(inside, "errorPop").activeSelf);
			Assert.Equal("Not a member of this event", At<UILabel>(inside, "errorPopMsg").text);
			Assert.Empty(inside.GetComponentsInChildren<RankingGuildInsideUserPrefab>());
		}
	}
}
