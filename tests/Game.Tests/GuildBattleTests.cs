/*
 * Drives the guild battle screen through a logged-in game and checks what it requests from the
 * server and what it shows. Enter walks from the guild home's event list to the battle's event
 * row. Open then waits until the screen's mainPanel is active and gives it a moment before tests
 * read it. Attack chains the steps a fight needs: the guild icon, the confirmation choice, a party
 * slot and OK. Tests then check the parameters through host.Request, which returns those of the
 * latest call to a URL.
 */
using System.Collections.Generic;
using System.Linq;
using GuildBattle;
using UnityEngine;
using Xunit;
using static Game.Tests.Social;
using static Game.Tests.Util;
using Screen = GuildBattle.GuildBattle;

namespace Game.Tests
{
	/// <summary>
	/// The guild battle screen: entry, the status it polls, the log, battles and chains against
	/// another guild, the results, and its popups (the own guild's effects, the members, the items).
	/// It is opened as a guild member reaches it: My Page's guild button, the guild home's event list,
	/// and the guild battle's event row.
	/// </summary>
	public class GuildBattleTests
	{
		static void Enter(Host host)
		{
			// GuildTests.Home has already waited for the home's main object, so here only the
			// event row has to appear.
			GuildTests.Home(host).OnClickEventButton();
			// The event row appears some frames after the tap, so Find is only called once the
			// wait sees it.
			Assert.True(host.WaitFor(() => Find<GuildEventItem>() != null));
			Find<GuildEventItem>().OnTapEvent();
		}

		static Screen Open(Host host)
		{
			Enter(host);
			// The message carries every logged error, so a failed wait shows why the screen did
			// not come up.
			Assert.True(host.WaitFor(() => Find<Screen>() != null && ((GameObject)Get(Find<Screen>(), "mainPanel")).activeSelf), "guild battle; errors: " + string.Join("\n", host.Errors));
			// Gives the screen a few frames after mainPanel turns on, before callers read its
			// icons and labels.
			host.Game.Wait(0.2f);
			return Find<Screen>();
		}

		/// <summary>
		/// Index i is a slot in the screen's guilds list. Slots past the guilds in the entry stay
		/// in the list but inactive, as slots 3 and 4 are in the entry test.
		/// </summary>
		static GuildIcon Icon(Screen screen, int i) { return ((List<GuildIcon>)Get(screen, "guilds"))[i]; }

		/// <summary>Taps guild i, picks "battle" or "chain" on the confirmation, then the party member at slot.</summary>
		static void Attack(Host host, Screen screen, int guild, string how, int slot)
		{
			// Tapping another guild's icon opens confirmPopup. The tests hand Hide an object named
			// "battle" or "chain", and the request URL they then check follows that name.
			screen.OnPressGuildIcon(Icon(screen, guild));
			var confirm = (GuildBattleConfirm)Get(screen, "confirmPopup");
			Assert.True(confirm.gameObject.activeSelf);
			confirm.Hide(new GameObject(how));
			var select = (GuildBattleSelect)Get(screen, "selectPopup");
			Assert.True(select.gameObject.activeSelf);
			((List<PlainCharacterIcon>)Get(select, "icons"))[slot].OnTap();
			// OK is pressed even for a member who cannot be sent;
			// AMemberStillCoolingDownCannotBeSent relies on this to check that nothing is
			// requested.
			select.OnPressOk();
			// Half a second covers the request and its reply before the caller reads host.Request.
			host.Game.Wait(0.5f);
		}

		static List<string> Log(Screen screen)
		{
			// Reads every LogItem in the scene and drops rows with an empty text, so only shown
			// messages are listed.
			return UnityEngine.Object.FindObjectsOfType<LogItem>().Select(l => ((UILabel)Get(l, "msgLabel")).text).Where(t => !string.IsNullOrEmpty(t)).ToList();
		}

		// ---- the jobs ----

		[Fact]
		public void EntryShowsTheGuildsOwnFirstAndTheParty()
		{
			using var host = LogIn();
			var screen = Open(host);
			// The entry request carries pgid 0.
			Assert.Equal("0", host.Request("guildbattle/entry/")["pgid"]);
			// Three guilds fill slots 0 to 2, with the player's own guild, gid 501, in slot 0.
			Assert.Equal(new[] { "Dawn Riders", "Blue Fang", "Iron Crows" }, Enumerable.Range(0, 3).Select(i => Icon(screen, i).name));
			Assert.Equal(501, Icon(screen, 0).gid);
			Assert.False(Icon(screen, 3).gameObject.activeSelf);
			Assert.False(Icon(screen, 4).gameObject.activeSelf);
			Assert.Equal("2CHAIN!", Text(Icon(screen, 0), "chainLabel"));
			// With the default entry's remaining time the label shows hours;
			// TheTimeLeftShowsItsLargestUnit covers days, plain time and the end text.
			Assert.Equal("CMN_REMAIN2_HOURS_FORMAT", Text(screen, "remainLabel"));
			// Members ready to fight show the marker; the one cooling down shows its gauge.
			var party = (List<Screen.CharaIconInfo>)Get(screen, "charIcons");
			Assert.Equal(new[] { true, false, true }, party.Select(p => p.battle.activeSelf));
			// Slot 1, the member cooling down, has its gauge at 0.4, compared to three decimals.
			Assert.Equal(0.4f, party[1].slider.value, 3);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void TheStatusIsPolledAndMovesThePoints()
		{
			using var host = LogIn();
			var screen = Open(host);
			// Allows 7 s for the first status poll instead of the 10 s default.
			Assert.True(host.WaitFor(() => host.Urls.Contains("guildbattle/status/"), 7f));
			host.Game.Wait(0.5f);
			// log is 0 while the log view is closed; TheBattleLogIsShownAndGrowsWithTheStatus sees
			// 1 once it is open.
			Assert.Equal("0", host.Request("guildbattle/status/")["log"]);
			// The status reply puts the own guild at 1000 points and lowers Blue Fang, so icon 0
			// shows upLabel and icon 1 downLabel. The chain count goes from 2 to 3.
			Assert.Equal(1000, Icon(screen, 0).info.point);
			Assert.True(((GameObject)Get(Icon(screen, 0), "upLabel")).activeSelf);
			Assert.True(((GameObject)Get(Icon(screen, 1), "downLabel")).activeSelf);
			Assert.Equal("3CHAIN!", Text(Icon(screen, 0), "chainLabel"));
			// One point moved from Blue Fang to this guild: one particle flies.
			Assert.Equal(1, ((GameObject)Get(screen, "container")).transform.childCount);
		}

		[Fact]
		public void TheBattleLogIsShownAndGrowsWithTheStatus()
		{
			using var host = LogIn();
			var screen = Open(host);
			screen.OnPressLogButton();
			host.Game.Wait(0.5f);
			// Opening the log fetches guildbattle/log/, its first three rows come from that reply,
			// and the button label turns to CMN_CHAT.
			Assert.Contains("guildbattle/log/", host.Urls);
			Assert.Equal("CMN_CHAT", Text(screen, "logLabel"));
			Assert.Equal(new[] { "The guild battle has begun.", "Kaito beat Iron Crows (+80pt)", "Blue Fang took 50pt from Dawn Riders" }, Log(screen).Take(3));
			Assert.True(host.WaitFor(() => host.Urls.Contains("guildbattle/status/"), 7f));
			host.Game.Wait(0.5f);
			// With the log open the poll asks for log lines, and the line it returns is added to
			// those shown.
			Assert.Equal("1", host.Request("guildbattle/status/")["log"]);
			Assert.Contains("Aoi beat Blue Fang (+100pt)", Log(screen));
		}

		[Fact]
		public void ABattleIsFoughtAndItsResultShown()
		{
			using var host = LogIn();
			var screen = Open(host);
			Attack(host, screen, 1, "battle", 0);
			var req = host.Request("guildbattle/battle/");
			// gid 601 is Blue Fang, the guild at icon 1, and pid 11 is the member in party slot 0.
			Assert.Equal("601", req["gid"]);
			Assert.Equal("11", req["pid"]);
			// The fight runs in the Battle scene; this screen's result popup is only checked after
			// that scene is up.
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Battle)));
			var result = (GuildBattleResult)Get(screen, "resultPopup");
			// Allows up to 60 s, as the battle plays out before the result data is set.
			Assert.True(host.WaitFor(() => result.gameObject.activeSelf && result.data != null, 60f), "result; errors: " + string.Join("\n", host.Errors));
			Assert.Equal(1, result.data.direct.result);
			// Polling waits while the result is up, and goes on once it is closed.
			int polls = Count(host, "guildbattle/status/");
			host.Game.Wait(6f);
			Assert.Equal(polls, Count(host, "guildbattle/status/"));
			result.OnPressClose();
			host.Game.Wait(0.5f);
			// Closing the popup brings exactly one status call within half a second.
			Assert.Equal(polls + 1, Count(host, "guildbattle/status/"));
		}

		[Fact]
		public void AChainAttackShowsTheChainPopup()
		{
			using var host = LogIn();
			var screen = Open(host);
			Attack(host, screen, 2, "chain", 2);
			var req = host.Request("guildbattle/chain/");
			// gid 602 is Iron Crows at icon 2, and pid 13 is the ready member in party slot 2.
			Assert.Equal("602", req["gid"]);
			Assert.Equal("13", req["pid"]);
			var chain = (GuildBattleChain)Get(screen, "chainPopup");
			Assert.True(chain.gameObject.activeSelf);
			// The popup holds the chain reply, whose rcode is 0.
			Assert.Equal(0, chain.data.rcode);
		}

		[Fact]
		public void AnEffectChosenInTheGuildsDetailIsStarted()
		{
			using var host = LogIn();
			var screen = Open(host);
			// Tapping the player's own guild opens its detail with the guild's effects, not the
			// attack confirmation.
			screen.OnPressGuildIcon(Icon(screen, 0));
			var detail = (GuildBattleDetail)Get(screen, "deailPopup");
			Assert.Equal("Dawn Riders", Text(detail, "nameLabel"));
			var rows = FindAll<MiracleItem>();
			Assert.Equal(new[] { "Blessing of Dawn", "Iron Wall", "Starfall" }, rows.Select(r => Text(r, "nameLabel")));
			// Each effect row holds a list of mp labels; Iron Wall's read 100, 100 and 0.
			Assert.Equal(new[] { "100", "100", "0" }, ((List<UILabel>)Get(rows[1], "mpLabel")).Select(l => l.text));
			rows[0].OnPressButton();
			host.Game.Wait(0.5f);
			// efid 1 is what tapping the first row, Blessing of Dawn, sends; starting it closes
			// the detail and opens miraclePopup.
			Assert.Equal("1", host.Request("guildbattle/effect/start/")["efid"]);
			Assert.False(detail.gameObject.activeSelf);
			Assert.True(((GuildBattleMiracleResult)Get(screen, "miraclePopup")).gameObject.activeSelf);
		}

		[Fact]
		public void TheMembersPopupListsTheGuildsMembers()
		{
			using var host = LogIn();
			var screen = Open(host);
			screen.OnPressButton(Button("member"));
			host.Game.Wait(0.5f);
			var rows = FindAll<MemberItem>();
			Assert.Equal(new[] { "Player One", "Kaito", "Aoi" }, rows.Select(r => Text(r, "nameLabel")));
			Assert.Equal("580pt", Text(rows[1], "pointLabel"));
			// Aoi has not entered the battle.
			Assert.Equal(new[] { false, false, true }, rows.Select(r => ((GameObject)Get(r, "maskPanel")).activeSelf));
		}

		[Fact]
		public void TheItemPopupShowsTheUsableItems()
		{
			using var host = LogIn();
			var screen = Open(host);
			screen.OnPressButton(Button("item"));
			host.Game.Wait(0.5f);
			var items = FindAll<UseItem>();
			Assert.Equal(new[] { "Stamina Potion", "Gold Key" }, items.Select(i => Text(i, "name")));
			// An item out of stock stays listed, its button off.
			Assert.Equal(new[] { true, false }, items.Select(i => ((Commons.LongTap)Get(i, "button")).isEnabled));
		}

		// ---- the rules they rest on ----

		[Fact]
		public void AnEffectTheGuildCannotPayForIsNotStarted()
		{
			using var host = LogIn();
			var screen = Open(host);
			screen.OnPressGuildIcon(Icon(screen, 0));
			// Starfall, the third effect row, comes flagged disable before any tap.
			var starfall = FindAll<MiracleItem>()[2];
			Assert.True(starfall.disable);
			starfall.OnPressButton();
			host.Game.Wait(0.5f);
			// A tap on the disabled row sends no start request and leaves the detail open.
			Assert.DoesNotContain("guildbattle/effect/start/", host.Urls);
			Assert.True(((GuildBattleDetail)Get(screen, "deailPopup")).gameObject.activeSelf);
		}

		[Fact]
		public void AMemberStillCoolingDownCannotBeSent()
		{
			using var host = LogIn();
			var screen = Open(host);
			// Slot 1 is the member whose gauge showed 0.4 on entry, so the selection does not
			// take.
			Attack(host, screen, 1, "battle", 1);
			// selectPid stays 0, and OK then sends no battle request.
			Assert.Equal(0, ((GuildBattleSelect)Get(screen, "selectPopup")).selectPid);
			Assert.DoesNotContain("guildbattle/battle/", host.Urls);
		}

		[Fact]
		public void AnEntryRefusedEndsTheBattle()
		{
			using var host = LogIn();
			// With rcode 1 in the entry reply the game moves to GuildBattleFinish. Enter is used
			// because Open would wait for a mainPanel that never shows.
			host.Server.Replies["guildbattle/entry/"] = Map(("rcode", 1));
			Enter(host);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.GuildBattleFinish));
		}

		[Fact]
		public void AStatusRefusedEndsTheBattle()
		{
			using var host = LogIn();
			Open(host);
			// The reply is swapped only after the screen is open, so the next poll gets rcode 2; 8
			// s allows for that poll to come due.
			host.Server.Replies["guildbattle/status/"] = Map(("rcode", 2));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.GuildBattleFinish, 8f));
		}

		[Theory]
		[InlineData(90000, "CMN_REMAIN2_DAYS_FORMAT")]
		[InlineData(125, "CMN_REMAIN2_TIME_FORMAT")]
		[InlineData(0, "CMN_REMAIN_END")]
		public void TheTimeLeftShowsItsLargestUnit(int remain, string text)
		{
			using var host = LogIn();
			// The entry data gets its status.remain set before it is served as the entry reply.
			// 90000 shows days, 125 a plain time and 0 the end text.
			var entry = Data("guildbattle/entry/");
			((Dictionary<string, object>)entry["status"])["remain"] = remain;
			host.Server.Replies["guildbattle/entry/"] = entry;
			var screen = Open(host);
			Assert.Equal(text, Text(screen, "remainLabel"));
		}
	}
}
