using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>Playing a quest: the stops on the field, the battles BattleData computes and BattleAnimation shows, the boss, retire and restart.</summary>
	public class QuestPlayTests
	{
		/// <summary>The params of a quest's start and boss that pick the support user (the first, Lina), for a copy of their replies.</summary>
		internal static readonly Dictionary<string, object> Support = Map(("uid", "200001"));

		/// <summary>Event quest "Goblin Camp" with the first support user and the first party: the field shows.</summary>
		internal static void StartQuest(Host host)
		{
			QuestTests.OpenEventQuests(host);
			QuestTests.Choose(host, 0, 1, 0);
			host.Game.Call("PopupEventQuestConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && GameObject.Find("QuestPlay/main") != null), "QuestPlay");
		}

		/// <summary>Runs the quest, tapping the field whenever it waits for a tap, until the condition holds.</summary>
		internal static bool PlayUntil(Host host, System.Func<bool> condition, float seconds = 60f)
		{
			for (float t = 0; t < seconds; t += 0.5f)
			{
				if (condition()) return true;
				var play = Object.FindObjectOfType<QuestPlay>();
				if (play != null && SceneManager.instance.sceneIds.Count == 1) play.OnClickBackGround();
				host.Game.Wait(0.5f);
			}
			return condition();
		}

		static BattleAnimation CurrentBattle()
		{
			return Object.FindObjectsOfType<BattleAnimation>().FirstOrDefault(b => b.players.Count > 0);
		}

		[Fact]
		public void QuestWalksItsStopsThenFightsTheBossAsTheReplyComputesIt()
		{
			using var host = new Host();
			StartQuest(host);
			Assert.Equal("Cyra", Text(host, "QuestPlay/party/support/icon/name"));
			Assert.Equal("Goblin Camp", Text(host, "QuestPlay/menu/questDetail/questName"));
			// One outcome asked per stop (battle, treasure, battle), each with the party order.
			Assert.True(PlayUntil(host, () => host.Urls.Count(u => u == "quest/play/next/") == 3), "third stop");
			Assert.Equal(new object[] { "c-1", "c-2", "0", "0", "0", "c-200001" }, (object[])host.Request("quest/play/next/")["cids"]);
			// Three outcomes of 250 gran each.
			Assert.True(PlayUntil(host, () => Text(host, "QuestPlay/gran") == "32,750"), "gran");
			Assert.True(PlayUntil(host, () => host.Urls.Contains("quest/play/boss/")), "boss");
			Assert.Equal(3, host.Urls.Count(u => u == "quest/play/next/"));
			var boss = host.Request("quest/play/boss/");
			Assert.Equal("1002", boss["qid"].ToString());
			Assert.Equal("1", boss["pid"].ToString());
			Assert.Equal("200001", boss["uid"]);
			// The boss battle is shown as the reply computes it.
			Assert.True(PlayUntil(host, () => host.Game.CurrentScene == SceneId.Battle && SceneManager.instance.sceneIds.Contains(SceneId.QuestBoss) && CurrentBattle() != null), "boss battle");
			var battle = CurrentBattle();
			// Fighters' names: players from the character master, the monster from the reply.
			Assert.Equal(new[] { "Aria", "Bram", "Cyra" }, battle.players.Values.Select(c => c.Data.name));
			Assert.Equal("Stone Golem", battle.enemies[1].Data.name);
			Assert.True(host.WaitFor(() => Text(host, "Battle/battleAnimation/player_skill/name") == "Gale"), "skill shown");
			var golem = battle.enemies[1];
			Assert.True(host.WaitFor(() => golem.Data.hp == 0, 30f), "golem falls");
			Assert.True(PlayUntil(host, () => host.Game.CurrentScene == SceneId.QuestResult), "result");
		}

		[Fact]
		public void RetireFromTheMenuEndsTheQuest()
		{
			using var host = new Host();
			StartQuest(host);
			Assert.True(PlayUntil(host, () => host.Urls.Count(u => u == "quest/play/next/") == 2), "second stop");
			host.Game.Call("QuestPlay", "OnClickMenu");
			// Drops so far by rarity: 2 of rarity 1, 1 of rarity 3.
			Assert.Equal(new[] { "2", "0", "1", "0" }, new[] { 1, 2, 3, 4 }.Select(r => Text(host, "QuestPlay/menu/rare" + r)));
			host.Game.Call("QuestMenu", "OnRetire");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuestSelect), "back to the areas");
			Assert.Contains("quest/play/retire/", host.Urls);
		}

		[Fact]
		public void LostBattleEndsTheQuest()
		{
			using var host = new Host();
			host.Server.Replies["quest/play/next/"] = new Dictionary<string, object>
			{
				{ "battle", new Dictionary<string, object> {
					{ "result", 0 },
					{ "players", new object[] { new Dictionary<string, object> { { "index", 1 }, { "mid", 1001 }, { "hp", 100 }, { "mhp", 1300 } } } },
					{ "enemies", new object[] { new Dictionary<string, object> { { "index", 1 }, { "mid", 5002 }, { "type", 1 }, { "name", "Goblin" }, { "hp", 900 }, { "mhp", 900 } } } },
					{ "start_param", new Dictionary<string, object>() },
					{ "actions", new object[] { new Dictionary<string, object> { { "party", "0" }, { "src", 1 }, { "turn", 1 }, { "slot_no", -1 }, { "action", new Dictionary<string, object> { { "id", 1 } } },
						{ "params", new object[] { new Dictionary<string, object> { { "effects", new object[] { new Dictionary<string, object> {
							{ "party", "1" }, { "target", 1 }, { "type", 1 }, { "value", 100 }, { "endflg", 1 }, { "effect", new Dictionary<string, object> { { "id", 1 } } } } } } } } } } } },
				} },
			};
			StartQuest(host);
			Assert.True(PlayUntil(host, () => host.Game.CurrentScene == SceneId.EventQuestSelect), "back to the areas");
			Assert.DoesNotContain("quest/play/boss/", host.Urls);
		}

		[Fact]
		public void SuspendedQuestIsResumed()
		{
			using var host = new Host();
			QuestTests.OpenEventQuests(host);
			// The area reply says a quest was left in the middle.
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && GameObject.Find("QuestPlay/main") != null), "QuestPlay");
			Assert.False(host.Request("quest/play/restart/").ContainsKey("qid"));
			Assert.DoesNotContain("quest/play/start/", host.Urls);
			// The run goes on from the stop it was left at (evno 2: the first stop is played again).
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/play/next/")));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle, 5f), "battle of the first stop");
			Assert.True(host.WaitFor(() => Text(host, "QuestPlay/gran") == "32,250"), "gran so far");
		}

		[Fact]
		public void QuestSuspendedBeforeItsFirstStopIsResumedFromTheStart()
		{
			using var host = new Host();
			var restart = Data("quest/play/restart/");
			((Dictionary<string, object>)restart["quest_info"])["evno"] = 1;
			host.Server.Replies["quest/play/restart/"] = restart;
			QuestTests.OpenEventQuests(host);
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && GameObject.Find("QuestPlay/main") != null), "QuestPlay; errors: " + string.Join("\n", host.Errors));
			// The walk goes on to the first stop.
			Assert.True(PlayUntil(host, () => host.Urls.Contains("quest/play/next/")), "first stop");
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void SuspendedQuestCanBeGivenUp()
		{
			using var host = new Host();
			QuestTests.OpenEventQuests(host);
			var popup = Object.FindObjectOfType<QuestRestartConfirmPopup>();
			popup.OnClickRetire();
			Assert.True(host.WaitFor(() => !popup.gameObject.activeSelf));
			Assert.Contains("quest/play/retire/", host.Urls);
			Assert.Equal(SceneId.EventQuestSelect, host.Game.CurrentScene);
		}

		[Fact]
		public void SecondBossFollowsWhenTheReplySaysSo()
		{
			using var host = new Host();
			var first = Data("quest/play/boss/", sent: Support);
			first["next"] = 1;
			host.Server.Replies["quest/play/boss/"] = first;
			StartQuest(host);
			Assert.True(PlayUntil(host, () => host.Urls.Contains("quest/play/boss/")), "boss");
			host.Server.Replies["quest/play/boss/"] = Data("quest/play/boss/", sent: Support);
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == "quest/play/boss/") == 2, 30f), "second boss");
			Assert.Equal("1002", host.Request("quest/play/boss/")["qid"].ToString());
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestResult, 30f), "result");
		}

		[Fact]
		public void BattleKeepsAtMostFiveFightersASide()
		{
			using var host = new Host();
			var boss = Data("quest/play/boss/", sent: Support);
			var battle = (Dictionary<string, object>)boss["battle"];
			var golem = (Dictionary<string, object>)((object[])battle["enemies"])[0];
			battle["enemies"] = Enumerable.Range(1, 6).Select(i => (object)new Dictionary<string, object>(golem) { ["index"] = i }).ToArray();
			host.Server.Replies["quest/play/boss/"] = boss;
			StartQuest(host);
			Assert.True(PlayUntil(host, () => host.Game.CurrentScene == SceneId.Battle && SceneManager.instance.sceneIds.Contains(SceneId.QuestBoss) && CurrentBattle() != null), "boss battle");
			var shown = CurrentBattle();
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, shown.enemies.Keys.OrderBy(k => k));
			// Slots 1-5 stand front, back, front, back, front.
			Assert.Equal(new[] { 0, 1, 0, 1, 0 }, shown.enemies.Values.OrderBy(c => c.Data.index).Select(c => c.Data.pos));
		}

		[Fact]
		public void SkippedBattleEnds()
		{
			using var host = new Host();
			StartQuest(host);
			Assert.True(PlayUntil(host, () => host.Game.CurrentScene == SceneId.Battle && CurrentBattle() != null && CurrentBattle().actions.Count > 0), "battle");
			host.Game.Call("BattleAnimation", "OnBattleExit");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay, 15f), "battle over");
		}

		[Fact]
		public void AutoModePlaysTheQuestThroughWithoutATap()
		{
			using var host = new Host();
			StartQuest(host);
			host.Game.Call("QuestPlay", "OnTapAutoButton");
			Assert.Equal("STOP", Text(host, "QuestPlay/autoButtonLabel"));
			// The boss battle skips to its end at once (autoSkip).
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestResult, 60f), "result");
			Assert.Contains("quest/play/boss/", host.Urls);
		}

		/// <summary>A boss lost and left: waiting for the retry goes to the result; in auto mode the battle
		/// is continued (BattleContinue) and skipped through first.</summary>
		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void QuestLeftAtALostBossIsResumedWithoutAskingTheBossAgain(int retryStatus)
		{
			using var host = new Host();
			var restart = Data("quest/play/restart/");
			// Every stop was passed (evno past the three stops) and the boss was lost.
			((Dictionary<string, object>)restart["quest_info"])["evno"] = 5;
			restart["retry_info"] = new Dictionary<string, object> { { "retrystatus", retryStatus }, { "battalion", new Dictionary<string, object> { { "b_pid", 1 }, { "a_pid", 1 } } } };
			host.Server.Replies["quest/play/restart/"] = restart;
			QuestTests.OpenEventQuests(host);
			var scenes = new List<SceneId>();
			host.Game.SceneChanged += scenes.Add;
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestResult, 20f), "result");
			Assert.Equal(retryStatus == 2, scenes.Contains(SceneId.Battle));
			Assert.Contains("quest/play/restart/", host.Urls);
			Assert.DoesNotContain("quest/play/next/", host.Urls);
			Assert.DoesNotContain("quest/play/boss/", host.Urls);
		}
	}
}
