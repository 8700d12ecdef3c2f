/*
 * Runs the battleship event, opened from My Page's debug menu, through entry, party battle,
 * ranking and result, checking requests, labels and alerts. Open can replace the battleship/top/
 * reply before the event opens. Entered builds such a reply from the entry data, with its state
 * and remaining battles set, and Enter picks an area and presses entry. Refusals are checked
 * through Alert.cautionDesc and the Alert scene opening in place of the next view.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The battleship event: top, entry, party battle, ranking and result.</summary>
	public class BattleShipTests
	{
		/// <summary>Logs in (the server's debug flag shows the debug menu) and opens the event from My Page's debug menu.</summary>
		static Host Open(Dictionary<string, object> top = null)
		{
			var host = Util.LogIn();
			// The reply is replaced before the debug menu is pressed, so the event's first request
			// already gets it.
			if (top != null) host.Server.Replies["battleship/top/"] = top;
			UnityEngine.Object.FindObjectOfType<MyPage>()._submenu.OnPressDebugMenu(Util.Button("BattleShip"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShip));
			host.Game.Wait(1);
			return host;
		}

		static void Enter(Host host, string area)
		{
			// The area list is tapped open first, then the named area, then the entry button.
			host.Game.Tap("areaList");
			host.Game.Tap(area);
			host.Game.Call("BattleShipEntryView", "OnTapEntryButton");
			host.Game.Wait(1);
		}

		/// <summary>The entry data of a state: the top reply with the player entered.</summary>
		static Dictionary<string, object> Entered(int state, int remain)
		{
			// Each call takes the entry data and changes it. In these tests state 2 with remain
			// above 0 is the only case where a battle goes ahead, as the theory below shows.
			var top = Util.Data("battleship/entry/");
			top["state"] = state;
			((Dictionary<string, object>)top["userdata"])["remain"] = remain;
			return top;
		}

		[Fact]
		public void TopShowsTheAreasAndEntryOpensTheMainView()
		{
			using var host = Open();
			Assert.Contains("battleship/top/", host.Urls);
			Assert.Equal("BTLSHP_DESC_MANY_STAGE", Util.Label("entryDescLabel"));
			Enter(host, "South Sea");
			// Picking South Sea sends area id 2.
			Assert.Equal(2, host.Request("battleship/entry/")["aid"]);
			Assert.Equal("15", Util.Label("myRankLabel"));
			Assert.Equal("4200", Util.Label("myScoreLabel"));
			// The top rankers are shown by rank, whatever the order sent.
			Assert.Equal(new[] { "Kai", "Sora", "Rin" }, Util.Labels("userNameLabel"));
		}

		[Fact]
		public void EntryNeedsAnAreaPicked()
		{
			using var host = Open();
			host.Game.Call("BattleShipEntryView", "OnTapEntryButton");
			host.Game.Wait(1);
			Assert.DoesNotContain("battleship/entry/", host.Urls);
		}

		[Fact]
		public void EntryAfterTheEventIsRefused()
		{
			var top = Util.Data("battleship/top/");
			// State 3 is after the event, so entry is refused before any request goes out.
			top["state"] = 3;
			using var host = Open(top);
			Enter(host, "North Sea");
			Assert.DoesNotContain("battleship/entry/", host.Urls);
			Assert.Equal("BTLSHP_OUT_OF_TERM", Alert.cautionDesc);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
		}

		[Fact]
		public void PartyBattleShowsTheResult()
		{
			using var host = Open(Entered(2, 3));
			host.Game.Call("BattleShip", "OnTapSelectPartyButton");
			host.Game.Wait(1);
			// The pid is read from the party selector before the battle, so the request is checked
			// against the party that was shown.
			int pid = Util.Find<Commons.PartySelector>().GetCurrentPartyData().pid;
			host.Game.Call("BattleShipPartyView", "OnTapExecuteBattleButton");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle));
			Assert.Equal(pid, host.Request("battleship/battle/")["pid"]);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShipResult));
			host.Game.Wait(1);
			Assert.Equal("5150pt", Util.Label("totalScoreLabel"));
			Assert.Equal("+500", Util.Label("perfectWinLabel"));
			Assert.Equal("12", Util.Label("currentRankLabel"));
			Assert.Equal("Ghost Fleet", Util.Label("userName"));
		}

		/// <summary>
		/// State 1 is refused as entry-only and state 2 with no battles left as out of count. State
		/// 3 is refused as out of term. In each case no party selector opens.
		/// </summary>
		[Theory]
		[InlineData(1, 3, "BTLSHP_DISABLE_BATTLE_ENTRY_ONLY_TERM")]
		[InlineData(2, 0, "BTLSHP_DISABLE_BATTLE_NO_REMAIN_COUNT")]
		[InlineData(3, 3, "BTLSHP_DISABLE_BATTLE_OUT_OF_TERM")]
		public void BattleIsRefusedOutOfSessionOrWithNoBattlesLeft(int state, int remain, string message)
		{
			using var host = Open(Entered(state, remain));
			host.Game.Call("BattleShip", "OnTapSelectPartyButton");
			Assert.Equal(message, Alert.cautionDesc);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			Assert.Null(Util.Find<Commons.PartySelector>());
		}

		[Fact]
		public void RefusedBattleShowsTheServersText()
		{
			using var host = Open(Entered(2, 3));
			// A reply holding only failure makes the battle fail with that text, and the event
			// view stays up.
			host.Server.Replies["battleship/battle/"] = new Dictionary<string, object> { { "failure", "The fleet is resting." } };
			host.Game.Call("BattleShip", "OnTapSelectPartyButton");
			host.Game.Call("BattleShipPartyView", "OnTapExecuteBattleButton");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			Assert.Equal("The fleet is resting.", Alert.cautionDesc);
			Assert.NotNull(Util.Find<BattleShip.BattleShip>());
		}

		[Fact]
		public void RankingShowsTheDayAskedFor()
		{
			using var host = Open(Entered(2, 3));
			host.Game.Call("BattleShip", "OnTapRankingButton");
			host.Game.Wait(1);
			// The first ranking request carries no day key.
			Assert.False(host.Request("battleship/ranking/").ContainsKey("day"));
			Assert.Equal("15", Util.Label("myOldRankLabel"));
			Assert.Equal(new[] { "Kai", "Sora", "Rin" }, host.Game.Labels().Where(l => l.Contains("rankingView/") && l.Contains("/userNameLabel: ")).Select(l => l.Split(": ")[1]));
			// Picking day 2 of the list asks for that day.
			var days = Util.Find<UIScrollablePopupList>("dayList");
			// items[1] is renamed and value is then set to the same text, which picks the list's
			// second entry; the request that follows asks for day 2.
			days.items[1] = "day 2";
			days.value = "day 2";
			host.Game.Wait(1);
			Assert.Equal(2, host.Request("battleship/ranking/")["day"]);
		}

		[Fact]
		public void ResultGoesOnWithTheSamePartyOrBackToTheEvent()
		{
			using var host = Open(Entered(2, 3));
			host.Game.Call("BattleShip", "OnTapSelectPartyButton");
			host.Game.Call("BattleShipPartyView", "OnTapExecuteBattleButton");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShipResult));
			host.Game.Wait(1);
			// Continue starts the next battle straight from the result, with no party view in
			// between.
			host.Game.Call("BattleShipResult", "OnResultContinue");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle));
			// The result's pid (1) fights again.
			Assert.Equal(1, host.Request("battleship/battle/")["pid"]);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShipResult));
			// Done returns to the event's main view.
			host.Game.Call("BattleShipResult", "OnResultDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShip));
		}
	}
}
