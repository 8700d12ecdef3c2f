/*
 * Walks the multi battle flow through its panels: home, room select, the ready lobby, wait, play
 * and result, plus the popups for party, invite, history and ability. The helpers build on each
 * other: Open enters the scene from the battle tab, FindRooms lists one kind of room, and Join
 * enters the lobby of the first listed room. Tests steer the flow by replacing server replies. For
 * example, Status sets the roomsts that the polled room status reports, and WaitFor then waits,
 * with a time limit, for requests or panels that the game produces on its own.
 */
using System.Collections.Generic;
using System.Linq;
using MultiBattle;
using Xunit;

namespace Game.Tests
{
	/// <summary>The multi battle: rooms, joining, party, ready, the battle and its result, popups and invitations.</summary>
	public class MultiBattleTests
	{
		/// <summary>Logs in and opens the multi battle from the battle tab.</summary>
		static Host Open()
		{
			// Reuses the battle tab's setup, presses its multi battle button and opens that scene.
			var host = BattleTopTests.Open();
			host.Game.Call("BattleTop", "OnPressMultiBattle");
			Util.Open(host, SceneId.MultiBattle);
			return host;
		}

		static T Panel<T>() where T : MultiBattlePanel
		{
			// Tests compare the result with null to tell whether a panel is on screen.
			return Util.Find<T>();
		}

		/// <summary>Home, "any" or "friend" rooms, then the room list.</summary>
		static void FindRooms(Host host, string kind = "any")
		{
			// Each press is followed by a wait so that the next panel exists and the room list has
			// loaded.
			Panel<MultiBattleHome>().OnPressButton(Util.Button(kind));
			host.Game.Wait(0.5f);
			Panel<MultiBattleRoomSelect>().OnPressButton(Util.Button("find"));
			host.Game.Wait(1);
		}

		/// <summary>Joins the first room listed: the room's lobby.</summary>
		static Host Join()
		{
			var host = Open();
			FindRooms(host);
			// Presses the first room item that FindObjectsOfType returns and checks that the lobby
			// panel has opened.
			UnityEngine.Object.FindObjectsOfType<MultiBattleRoomItem>().First().OnPressButton();
			host.Game.Wait(1);
			Assert.NotNull(Panel<MultiBattleBattleReady>());
			return host;
		}

		/// <summary>The room's status as the server tells it, in that state.</summary>
		static Dictionary<string, object> Status(int roomsts)
		{
			// Copies the canned start data and overrides only roomsts. In these tests, 1 leads to
			// the wait panel and 2 leads to the multibattle/result/ request.
			var reply = Util.Data("multibattle/start/");
			((Dictionary<string, object>)reply["status"])["roomsts"] = roomsts;
			return reply;
		}

		static MultiBattleMember Slot(string uname)
		{
			// Slots without data (empty places) are skipped; First throws if no member has that
			// name.
			return UnityEngine.Object.FindObjectsOfType<MultiBattleMember>().First(m => m.data != null && m.data.uname == uname);
		}

		[Theory]
		[InlineData("any", "0")]
		[InlineData("friend", "1")]
		public void RoomListShowsTheRoomsOfThatKind(string kind, string type)
		{
			using var host = Open();
			Assert.Contains("multibattle/", host.Urls);
			FindRooms(host, kind);
			// The room kind is sent as type: "0" for any room and "1" for friend rooms.
			Assert.Equal(type, host.Request("multibattle/room/")["type"]);
			Assert.Equal(new[] { "Sora's room", "Rin's room" }, Util.Texts(host, "itemPrefab(Clone)/nameLabel"));
			Assert.Equal(new[] { "Green Plains", "Ash Valley" }, Util.Texts(host, "itemPrefab(Clone)/areaLabel"));
		}

		[Fact]
		public void JoiningARoomShowsItsMembers()
		{
			using var host = Join();
			Assert.Equal("7001", host.Request("multibattle/room/entry/")["roomid"]);
			// Two members of three places; the empty place shows no one.
			Assert.Equal(new[] { "Sora", "Player One", "" }, Util.Labels("nameLabel"));
			Assert.Equal(new[] { "MULTI_BTL_NOABILITY", "Twin Strike", "" }, Util.Labels("skillLabel"));
			Assert.True(Util.Find<Commons.LongTap>("readyButton").isEnabled);
		}

		[Fact]
		public void RefusedJoinShowsTheServersText()
		{
			using var host = Open();
			FindRooms(host);
			// A reply with a nonzero rcode and an err_info refuses the entry, and the popup shows
			// the server's text as is.
			host.Server.Replies["multibattle/room/entry/"] = new Dictionary<string, object> { { "rcode", 1 }, { "err_info", "The room is full." } };
			UnityEngine.Object.FindObjectsOfType<MultiBattleRoomItem>().First().OnPressButton();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(0.5f);
			Assert.Equal("The room is full.", Util.Label("msgLabel"));
			// A refused entry leaves the game outside the lobby, so no ready panel exists.
			Assert.Null(Panel<MultiBattleBattleReady>());
		}

		[Fact]
		public void JoiningWithNoStampsOwnedStillConnectsTheStampChat()
		{
			using var host = Open();
			FindRooms(host);
			var entry = Util.Data("multibattle/room/entry/");
			((Dictionary<string, object>)entry["status"])["mystamps"] = new object[0];
			host.Server.Replies["multibattle/room/entry/"] = entry;
			UnityEngine.Object.FindObjectsOfType<MultiBattleRoomItem>().First().OnPressButton();
			host.Game.Wait(1);
			// The stamp bar is set up closed and the chat's socket joins the room.
			var chat = Util.FindAll<UnityEngine.MonoBehaviour>().First(b => b.GetType().Name == "MultiBattleChatStamp");
			Assert.Equal("stamp_btn_off", Util.At<UISprite>(chat, "showListButtonSprite").spriteName);
			Assert.True(Util.At<SocketIO.SocketIOComponent>(chat, "chatManager", "socket").IsConnected);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void ReadyIsSentOnceAndThenLocked()
		{
			using var host = Join();
			// The owner has not started the matching yet: the room still waits.
			var waiting = Util.Data("multibattle/ready/");
			((Dictionary<string, object>)waiting["status"])["roomsts"] = 0;
			host.Server.Replies["multibattle/ready/"] = waiting;
			Panel<MultiBattleBattleReady>().OnPressButton(Util.Button("ready"));
			host.Game.Wait(1);
			Assert.Equal("7001", host.Request("multibattle/ready/")["roomid"]);
			// Once ready has been sent, the ready button is disabled, so it cannot be sent twice.
			Assert.False(Util.Find<Commons.LongTap>("readyButton").isEnabled);
		}

		[Fact]
		public void PartyChangeSendsThePartyPicked()
		{
			using var host = Join();
			Slot("Player One").OnClickChange();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(1);
			Assert.Contains("multibattle/party/", host.Urls);
			// The pid is read before the select is pressed, so the party shown is the one expected
			// in the request.
			int pid = Util.Find<Commons.PartySelector>().GetCurrentPartyData().pid;
			host.Game.Call("MultiBattlePopupParty", "OnPressSelect");
			Assert.True(host.WaitFor(() => host.Urls.Contains("multibattle/party/change/")));
			Assert.Equal(pid.ToString(), host.Request("multibattle/party/change/")["pid"]);
		}

		[Fact]
		public void FriendInviteSendsTheFriendPicked()
		{
			using var host = Join();
			Slot("Player One").OnClickInvite();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(1);
			// The friend popup lists Sora and Rin. The last item is picked, and its id 100004 is
			// sent as target.
			Assert.Equal(new[] { "Sora", "Rin" }, Util.Texts(host, "itemPrefab(Clone)/nameLabel"));
			UnityEngine.Object.FindObjectsOfType<MultiBattleFriendItem>().Last().OnClickFriend();
			Assert.True(host.WaitFor(() => host.Urls.Contains("multibattle/invite/execute/")));
			Assert.Equal("100004", host.Request("multibattle/invite/execute/")["target"]);
			// The invite sent, the room's status is polled again after the interval (10 s).
			int polls = Util.Count(host, "multibattle/room/status/");
			Assert.True(host.WaitFor(() => Util.Count(host, "multibattle/room/status/") > polls, 12));
		}

		[Fact]
		public void BattleWaitsForTheOwnerThenPlaysAndShowsTheResult()
		{
			using var host = Join();
			// The next poll reports roomsts 1, and the wait panel may take up to 20 seconds to
			// appear.
			host.Server.Replies["multibattle/room/status/"] = Status(1);
			Assert.True(host.WaitFor(() => Panel<MultiBattleBattleWait>() != null, 20));
			host.Game.Wait(3);
			Assert.Equal(new[] { "5000", "5000" }, Util.Texts(host, "player/powerLabel"));
			// The enemy of a pair: its info asks for that index of the room.
			Util.Find<MultiBattleStartAnim>("1").OnPressEnemyButton();
			Assert.True(host.WaitFor(() => host.Urls.Contains("multibattle/room/npc/")));
			// The enemy button belongs to the object named "1", and that same index is sent in the
			// npc request.
			Assert.Equal("1", host.Request("multibattle/room/npc/")["index"]);
			host.Game.Wait(1);
			Assert.Equal("Goblin", Util.Text(host, "nameLabel"));
			host.Game.Call("MultiBattlePopupInfo", "OnPressClose");
			// Switching the status to 2 leads to the result request, and then to the result panel
			// after up to 30 seconds.
			host.Server.Replies["multibattle/room/status/"] = Status(2);
			Assert.True(host.WaitFor(() => host.Urls.Contains("multibattle/result/"), 20));
			Assert.Equal("7001", host.Request("multibattle/result/")["roomid"]);
			Assert.True(host.WaitFor(() => Panel<MultiBattleBattleResult>() != null, 30));
			host.Game.Wait(1);
			// The names are read side by side, from result groups 0 and 1.
			Assert.Equal(new[] { "Sora", "Player One" }, Util.Texts(host, "MultiBattleBattleResult/0/nameLabel").Concat(Util.Texts(host, "MultiBattleBattleResult/1/nameLabel")));
			Panel<MultiBattleBattleResult>().OnPressButton(Util.Button("touch"));
			// After the "touch" press, the total rewards list the potion and coins, the coins by
			// their key CMN_COIN.
			Assert.Equal(new[] { "Stamina Potion", "CMN_COIN" }, Util.Texts(host, "totalItemPrefab(Clone)/icon/name"));
			Panel<MultiBattleBattleResult>().OnPressButton(Util.Button("ok"));
			Assert.True(host.WaitFor(() => Panel<MultiBattleHome>() != null));
			// Returning home requests multibattle/ again, on top of the request made on first
			// opening, for two in all.
			Assert.Equal(2, host.Urls.Count(u => u == "multibattle/"));
		}

		[Fact]
		public void BattleShowsEachPairEvenAfterAnEmptyPlace()
		{
			using var host = Join();
			// The first place of the result is empty; the pairs after it both fight.
			var result = Util.Data("multibattle/result/");
			var results = (object[])((Dictionary<string, object>)result["result"])["results"];
			((Dictionary<string, object>)result["result"])["results"] = new[] { results[2], results[0], results[1] };
			host.Server.Replies["multibattle/result/"] = result;
			host.Server.Replies["multibattle/room/status/"] = Status(2);
			// Waits up to 40 seconds, until the play panel shows Player One's pair.
			Assert.True(host.WaitFor(() => Panel<MultiBattleBattlePlay>() != null && Util.Texts(host, "playerLabel").Contains("Player One"), 40));
			Assert.Equal(new[] { "Sora", "Player One" }, Util.Texts(host, "playerLabel"));
		}

		[Fact]
		public void InvitationFromMyPageJoinsThatRoom()
		{
			using var host = Util.LogIn();
			// The header's multi battle alert opens the invitation popup without going through the
			// battle tab.
			host.Game.Call("Header", "OnPressMultiAlert");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(1);
			Assert.Equal(new[] { "Sora's friends", "Rin's friends" }, Util.Texts(host, "itemPrefab(Clone)/nameLabel"));
			UnityEngine.Object.FindObjectsOfType<MultiBattleInviteRoomItem>().Last().OnPressButton();
			Assert.True(host.WaitFor(() => host.Urls.Contains("multibattle/room/entry/")));
			// The invitation enters the multi battle scene directly at the ready panel, sent as
			// cont, and joins room 7004, the last listed invitation.
			Assert.Equal(((int)MultiBattlePanel.CONTENT.BATTLEREADY).ToString(), host.Request("multibattle/")["cont"]);
			Assert.Equal("7004", host.Request("multibattle/room/entry/")["roomid"]);
		}

		[Fact]
		public void HistoryPopupListsThePlayersFoughtBeside()
		{
			using var host = Open();
			Panel<MultiBattleHome>().OnPressButton(Util.Button("history"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(0.5f);
			Assert.Contains("multibattle/history/", host.Urls);
			Assert.Equal(new[] { "Sora", "Aoi" }, Util.Texts(host, "itemPrefab(Clone)/nameLabel"));
			// A player with no guild shows the key GLD_NOT_BELONG. Time labels join a number to a
			// key, such as 45 with the minutes key.
			Assert.Equal(new[] { "Dawn Riders", "GLD_NOT_BELONG" }, Util.Texts(host, "itemPrefab(Clone)/gnameLabel"));
			Assert.Equal(new[] { "45FRND_LASTPLAY_MINITES", "1FRND_LASTPLAY_DAYS" }, Util.Texts(host, "itemPrefab(Clone)/timeLabel"));
			// A friend already is offered no request.
			var rows = UnityEngine.Object.FindObjectsOfType<MultiBattleHistoryItem>();
			// Only the second player, who is not yet a friend, can be sent a request, and the
			// request carries friendid 100010.
			Assert.Equal(new[] { false, true }, rows.Select(r => Util.At<Commons.LongTap>(r, "friendButton").isEnabled));
			rows.Last().OnClickFriend();
			Assert.True(host.WaitFor(() => host.Urls.Contains("friend/appreq/")));
			Assert.Equal("100010", host.Request("friend/appreq/")["friendid"]);
		}

		[Fact]
		public void AbilityPopupOffersOnlyOwnedSkills()
		{
			using var host = Open();
			Panel<MultiBattleHome>().OnPressButton(Util.Button("ability"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattlePopup));
			host.Game.Wait(0.5f);
			Assert.Contains("multibattle/ability/", host.Urls);
			// Only one skill is listed. The label path uses the lowercase "namelabel" as the
			// prefab names it.
			Assert.Equal(new[] { "Twin Strike" }, Util.Texts(host, "itemPrefab(Clone)/namelabel"));
			host.Game.Call("MultiBattlePopupAbility", "OnPressClose");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MultiBattle));
		}

		[Fact]
		public void NewRoomStartsFromTheAreasOfTheModePicked()
		{
			using var host = Open();
			Panel<MultiBattleHome>().OnPressButton(Util.Button("friend"));
			host.Game.Wait(0.5f);
			Panel<MultiBattleRoomSelect>().OnPressButton(Util.Button("create"));
			host.Game.Wait(1);
			// The remain label joins the key and the remaining time as text.
			Assert.Equal("MULTI_BTL_REMAIN2 days", Util.Label("remainLabel"));
			Panel<MultiBattleModeSelect>().OnPressButton(Util.Button("normal"));
			host.Game.Wait(1);
			// Only area items that carry data are counted, and the normal mode offers 2 of them.
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<MultiBattleAreaItem>().Count(a => a.data != null));
		}
	}
}
