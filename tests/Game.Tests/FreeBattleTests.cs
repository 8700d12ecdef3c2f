/*
 * Plays the free battle screens through a hosted game and checks what they show and the requests
 * they send. Open builds on BattleTopTests.Open, lets a test set server replies, presses free
 * battle and waits for the FreeBattle scene. Press taps a button on the home panel, which replaces
 * home with a room, find, party, guild or closed panel. Sent waits until a URL has been requested
 * before reading its params. Played waits for the Battle scene to appear and for FreeBattle to be
 * current again, so any result checked after it comes from a full round trip.
 */
using System.Collections.Generic;
using System.Linq;
using FreeBattle;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The free battle, opened from the battle tab: its home, a room and its battle, the party
	/// and guild battles, finding a room and the closed tournament's code.</summary>
	public class FreeBattleTests
	{
		/// <summary>Opens the free battle from the battle tab; before may set replies first.</summary>
		static Host Open(System.Action<Host> before = null)
		{
			var host = BattleTopTests.Open();
			// The hook runs before the press because freebattle/ is requested while the screen
			// opens, so a reply set afterwards would arrive too late.
			// AnOpenClosedTournamentOpensAtOnce relies on this order.
			before?.Invoke(host);
			host.Game.Call("BattleTop", "OnPressFreeBattle");
			Util.Open(host, SceneId.FreeBattle);
			return host;
		}

		/// <summary>
		/// Tests assert a null result to show that a panel has been replaced by another.
		/// </summary>
		static T Panel<T>() where T : BattlePanel { return Find<T>(); }

		static void Press(string button)
		{
			Panel<FreeBattleHome>().OnPressButton(Button(button));
		}

		/// <summary>The params of the request to url, once it is sent.</summary>
		static Dictionary<string, object> Sent(Host host, string url)
		{
			// The url is passed as the assertion message, so a timeout names the request that
			// never went out.
			Assert.True(host.WaitFor(() => host.Urls.Contains(url)), url);
			return host.Request(url);
		}

		/// <summary>A battle is played: the battle scene opens and closes again.</summary>
		static void Played(Host host)
		{
			// The message carries host.Errors, so a battle that never starts reports the errors
			// logged on the way.
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Battle)), "battle; errors: " + string.Join("\n", host.Errors));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.FreeBattle, 30), "back from the battle");
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void TheHomeShowsTheTopsClosedTournament()
		{
			using var host = Open();
			Assert.Equal(1, Count(host, "freebattle/"));
			Assert.NotNull(Panel<FreeBattleHome>());
			Assert.Equal("Spring Cup", Label("closedButtonLabel"));
			Assert.False(At<GameObject>(Panel<FreeBattleHome>(), "adminButtons").activeSelf);
			Assert.False(At<GameObject>(Panel<FreeBattleHome>(), "buttonMask").activeSelf);
		}

		[Fact]
		public void ANewRoomBattlesOnceBothAreReady()
		{
			using var host = Open();
			Press("room");
			host.Game.Wait(1);
			var room = Panel<FreeBattleRoom>();
			// A new room is asked for with no "0". The reply's room is shown as "01234" on the
			// label, while later requests send "1234".
			Assert.Equal("0", host.Request("freebattle/room/in/")["no"]);
			Assert.Equal("01234", Text(room, "roomNoLabel"));
			Assert.Equal("FREE_BTL_ROOM_MATCH", Text(room, "buttonLabel"));
			Assert.Null(Panel<FreeBattleHome>());
			room.OnPressBattle();
			var sent = Sent(host, "freebattle/room/battle/");
			// Room number, ready flag and party id all go out as strings.
			Assert.Equal(new[] { "1234", "1", "1" }, new[] { sent["no"], sent["ready_flg"], sent["pid"] });
			Played(host);
			// The host won: the win animation is on the host's side, and Next replaces the battle button.
			Assert.True(At<GameObject>(room, "hostInfo", "winAnim").activeSelf);
			Assert.False(At<GameObject>(room, "chgrInfo", "winAnim").activeSelf);
			Assert.True(At<Commons.LongTap>(room, "nextButton").gameObject.activeSelf);
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void LeavingARoomReturnsHome()
		{
			using var host = Open();
			Press("room");
			host.Game.Wait(1);
			Panel<FreeBattleRoom>().OnPressExit();
			// Answering yes to the exit confirmation is what sends freebattle/room/exit/ with the
			// room's number.
			At<UIPopup>(Panel<FreeBattleRoom>(), "exitConfirmPopup").Close("yes");
			host.Game.Wait(1);
			Assert.Equal("1234", host.Request("freebattle/room/exit/")["no"]);
			Assert.NotNull(Panel<FreeBattleHome>());
			Assert.Null(Panel<FreeBattleRoom>());
		}

		[Fact]
		public void FindingARoomThatIsNotThereShowsWhyAndReturnsHome()
		{
			using var host = Open();
			Press("find");
			var find = Panel<FreeBattleFind>();
			var ok = At<Commons.LongTap>(find, "okButton");
			// A number of zeros is no room.
			foreach (var digit in "00000") find.OnPressNumber(Button(digit.ToString()));
			Assert.False(ok.isEnabled);
			find.OnPressNumber(Button("clear"));
			foreach (var digit in "9999") find.OnPressNumber(Button(digit.ToString()));
			Assert.False(ok.isEnabled);
			find.OnPressNumber(Button("9"));
			Assert.True(ok.isEnabled);
			find.OnPressOk();
			At<UIPopup>(find, "findConfirmPopup").Close("yes");
			host.Game.Wait(1);
			// The number goes out as typed. The "room does not exist" reply is shown in the room
			// panel's error popup, and closing that popup returns to home.
			Assert.Equal("99999", host.Request("freebattle/room/in/")["no"]);
			var error = At<ErrorPopup>(Panel<FreeBattleRoom>(), "errorPopup");
			Assert.Equal("FREE_BTL_ROOM_NOT_EXIST", Text(error, "messageLabel"));
			error.Close("ok");
			host.Game.Wait(1);
			Assert.NotNull(Panel<FreeBattleHome>());
		}

		[Fact]
		public void APartyBattlePitsTheTwoPartiesPicked()
		{
			using var host = Open();
			Press("party");
			host.Game.Wait(1);
			var second = At<PartySelector>(Panel<FreeBattleParty>(), "secondSelecter");
			// Pressing right moves the second selector from party 1 to party 2, so the battle
			// pairs pid1 "1" with pid2 "2".
			second.OnPressButton(Button("right"));
			Panel<FreeBattleParty>().OnPressBattle();
			var sent = Sent(host, "freebattle/party/battle/");
			Assert.Equal(new[] { "1", "2" }, new[] { sent["pid1"], sent["pid2"] });
			Played(host);
		}

		[Fact]
		public void AGuildBattleFightsTheMemberPicked()
		{
			using var host = Open();
			Press("guild");
			host.Game.Wait(1);
			var guild = Panel<FreeBattleGuild>();
			Assert.Equal("Dawn Riders", Text(At<object>(guild, "guildInfo"), "name"));
			guild.OnPressSelect();
			host.Game.Wait(1);
			var members = FindAll<FreeBattle.GuildMember>();
			Assert.Equal(new[] { "Sora", "Aoi" }, members.Select(m => m.data.name));
			// Picking the first member, Sora, requests that user's data with uid 100002. The
			// battle then sends own party 1 against that uid and its party 1.
			members[0].OnPressButton();
			host.Game.Wait(1);
			Assert.Equal("100002", host.Request("freebattle/guild/user/")["uid"]);
			Assert.Equal("Sora's Guard", Text(At<object>(guild, "chgrInfo"), "partyNo"));
			guild.OnPressBattle();
			var sent = Sent(host, "freebattle/guild/battle/");
			Assert.Equal(new[] { "1", "100002", "1" }, new[] { sent["pid1"], sent["uid2"], sent["pid2"] });
			Played(host);
		}

		[Fact]
		public void AClosedTournamentsCodeOpensThatTournament()
		{
			using var host = Open();
			Press("closed");
			var closed = Panel<FreeBattleClosed>();
			closed.OnEnterCode();
			// Four digits keep OK disabled; the fifth completes the code 42017, which is sent as
			// tournament/closed/'s id. Closing the entry-done message opens the Tournament scene.
			foreach (var digit in "4201") closed.OnPressNumber(Button(digit.ToString()));
			Assert.False(At<Commons.LongTap>(closed, "okButton").isEnabled);
			closed.OnPressNumber(Button("7"));
			closed.OnPressOk();
			At<UIPopup>(closed, "findConfirmPopup").Close("yes");
			host.Game.Wait(1);
			Assert.Equal("42017", host.Request("tournament/closed/")["id"]);
			var message = At<ErrorPopup>(closed, "messagePopup");
			Assert.Equal("FREE_BTL_DONE_ENTRY", Text(message, "messageLabel"));
			message.Close("ok");
			Util.Open(host, SceneId.Tournament);
			Assert.Equal(5, host.Request("tournament/top/")["tid"]);
		}

		[Fact]
		public void AnOpenClosedTournamentOpensAtOnce()
		{
			// With closed_id in the freebattle/ reply, the closed button goes straight to
			// tournament 7, and no code is asked for or sent.
			using var host = Open(h => h.Server.Replies["freebattle/"] = Map(("closed_id", "7")));
			Press("closed");
			Util.Open(host, SceneId.Tournament);
			Assert.Equal(7, host.Request("tournament/top/")["tid"]);
			Assert.DoesNotContain("tournament/closed/", host.Urls);
		}
	}
}
