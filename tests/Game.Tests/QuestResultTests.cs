using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The quest result: experience and rank-up, drops, the first-clear bonus, the chapter clear, and the way back.</summary>
	public class QuestResultTests
	{
		/// <summary>The normal quest Wolf Den (chapter 1, Misty Woods) played to its result.</summary>
		static void PlayNormalQuest(Host host)
		{
			QuestTests.ChooseInArea(host, 1, 0, 0);
			host.Game.Call("QuestArea", "OnClickDone");
			Assert.True(QuestPlayTests.PlayUntil(host, () => host.Game.CurrentScene == SceneId.QuestResult && Find<QuestResultUserView>() != null), "result; errors: " + string.Join("\n", host.Errors));
		}

		/// <summary>The rank bar filled: the rank-up popup plays, and a tap on it lets the cards' bars go.</summary>
		static void PassTheRankUp(Host host)
		{
			Assert.True(host.WaitFor(() => Find<UserRankup>() != null), "rank-up");
			host.Game.Wait(1.5f);
			Invoke(Find<UserRankup>(), "OnClick");
			Assert.True(host.WaitFor(() => Find<QuestResultUserView>().isFinishedRankup), "rank stage over");
		}

		[Fact]
		public void ClearShowsExperienceDropsBonusAndChapterClearThenTheArea()
		{
			using var host = new Host();
			PlayNormalQuest(host);
			Assert.Equal("+220", Text(host, "QuestResult/userView/exp"));
			// Rank 12 (340 of 500) to 13 (60 of 600): one level passed, 540 to go.
			PassTheRankUp(host);
			Assert.Equal("13", Text(host, "QuestResult/userView/rank"));
			Assert.Equal("540", Text(host, "QuestResult/userView/rankexp"));
			// The first card: 80 gained, level 20 to 21, then the friend bonus to 56 of 110.
			Assert.True(host.WaitFor(() => Text(host, "QuestResult/userView/expItem0/nextExpLabel") == "54"), "card bars");
			Assert.Equal("21", Text(host, "QuestResult/userView/expItem0/levelLabel"));
			Assert.Equal("+80", Text(host, "QuestResult/userView/expItem0/getExpLabel"));
			// Three boxes, opened one after another; the rare one goes on to its second stage.
			var drops = FindAll<QuestResultDropBonus>();
			Assert.Equal(new[] { "Stamina Potion", "Gold Key", "Bram" }, drops.Select(d => d.bonusItem.name));
			Assert.True(host.WaitFor(() => drops.All(d => d.content.activeSelf)), "boxes opened");
			Assert.True(drops[1].isHighRarity);
			Assert.Equal("2", Text(host, "QuestResult/dropBonusGrid/dropBonusPrefab(Clone)/numLabel"));
			// An item's box tells of the item.
			Invoke(drops[0], "OnTap");
			Assert.Equal("Recovers quest points.", Text(host, "QuestResult/itemPopup/descLabel"));
			host.Game.Call("QuestResultItemPopup", "OnClickCancel");

			// Done: the first-clear bonus, then the chapter clear with what it opened, then the chapter's areas.
			host.Game.Call("QuestResultUserView", "OnClickDone");
			Assert.True(Find<QuestResultClearBonus>() != null, "first-clear bonus");
			host.Game.Call("QuestResultClearBonus", "OnClickDone");
			Assert.True(host.WaitFor(() => Text(host, "openInfo0/label") == "Misty Woods: Old Mill"), "chapter clear");
			Assert.Equal("Chapter.01", Text(host, "QuestResult/chapterClear/cName"));
			Assert.Equal("The Wind Rises", Text(host, "QuestResult/chapterClear/title"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestArea && Find<QuestAreaMark>() != null), "back to the areas");
			Assert.Equal("1", host.Request("quest/")["qcid"].ToString());
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void EventQuestResultAsksTheSupportUserAsFriendThenGoesBackToTheEventQuests()
		{
			using var host = new Host();
			var boss = Data("quest/play/boss/", sent: QuestPlayTests.Support);
			var clear = (Dictionary<string, object>)boss["clear_info"];
			clear["user"] = ((object[])Data("quest/eventarea/")["users"])[1];
			host.Server.Replies["quest/play/boss/"] = boss;
			QuestPlayTests.StartQuest(host);
			Assert.True(QuestPlayTests.PlayUntil(host, () => host.Game.CurrentScene == SceneId.QuestResult && Find<QuestResultUserView>() != null), "result");
			// Otto is no friend yet: the request is offered, but taken only once the rank stage is over.
			host.Game.Call("QuestResultUserView", "OnTapFriendRequest");
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("friend/appreq/", host.Urls);
			PassTheRankUp(host);
			Assert.True(Shown("QuestResult/userView/friendRequestButton"));
			host.Game.Call("QuestResultUserView", "OnTapFriendRequest");
			Assert.True(host.WaitFor(() => host.Urls.Contains("friend/appreq/")), "friend request");
			Assert.Equal("200002", host.Request("friend/appreq/")["friendid"]);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert), "alert");
			Assert.Equal("FRND_APPLY_FORMAT", Alert.cautionDesc);
			SceneManager.instance.RemoveScene(SceneId.Alert);
			// No first-clear bonus, no chapter clear: straight back.
			host.Game.Call("QuestResultUserView", "OnClickDone");
			Assert.True(host.WaitFor(() => Count(host, "quest/eventarea/") == 2), "event quests");
			Assert.Equal("0", host.Request("quest/eventarea/")["special"]);
		}

		[Fact]
		public void ResumedSpecialQuestBeatsItsBossWithoutSupportThenGoesBackToTheSpecialQuests()
		{
			using var host = new Host();
			QuestTests.OpenEventQuests(host);
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(QuestPlayTests.PlayUntil(host, () => host.Game.CurrentScene == SceneId.QuestResult && Find<QuestResultUserView>() != null), "result; errors: " + string.Join("\n", host.Errors));
			Assert.Equal("0", host.Request("quest/play/boss/")["uid"]);
			PassTheRankUp(host);
			Assert.True(Shown("QuestResult/userView/NoSupportLabel"));
			Assert.False(Shown("QuestResult/userView/supportData"));
			// The first card gains experience but no level: its bar ends at level 30, 140 of 300, and reports finished.
			Assert.True(host.WaitFor(() => Text(host, "QuestResult/userView/expItem0/nextExpLabel") == "160"), "card bars finished");
			Assert.Equal("30", Text(host, "QuestResult/userView/expItem0/levelLabel"));
			host.Game.Call("QuestResultUserView", "OnClickDone");
			Assert.True(host.WaitFor(() => Count(host, "quest/eventarea/") == 2), "special quests");
			Assert.Equal("1", host.Request("quest/eventarea/")["special"]);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void LostBossGoesStraightBack()
		{
			using var host = new Host();
			// The boss lost without a retry: the reply holds no clear data, so the result goes straight back.
			var boss = Data("quest/play/boss/", sent: QuestPlayTests.Support);
			boss["next"] = 2;
			boss.Remove("clear_info");
			host.Server.Replies["quest/play/boss/"] = boss;
			QuestPlayTests.StartQuest(host);
			Assert.True(QuestPlayTests.PlayUntil(host, () => host.Urls.Contains("quest/play/boss/")), "boss");
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == "quest/eventarea/") == 2, 30f), "back to the event quests");
			Assert.Equal(SceneId.EventQuestSelect, host.Game.CurrentScene);
		}

		[Fact]
		public void SpecialQuestLostAtItsBossGoesBackToTheSpecialQuests()
		{
			using var host = new Host();
			// The special quest's boss lost without a retry and without a boss story: no result screen.
			var boss = Data("quest/play/boss@qid=4001");
			boss["next"] = 2;
			boss.Remove("clear_info");
			((Dictionary<string, object>)boss["battle"])["result"] = 0;
			host.Server.Replies["quest/play/boss/"] = boss;
			QuestTests.OpenEventQuests(host);
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(QuestPlayTests.PlayUntil(host, () => Count(host, "quest/eventarea/") == 2), "back to the special quests; errors: " + string.Join("\n", host.Errors));
			Assert.Contains("quest/play/boss/", host.Urls);
			Assert.Equal(SceneId.EventQuestSelect, host.Game.CurrentScene);
			Assert.Equal("1", host.Request("quest/eventarea/")["special"]);
		}

		[Fact]
		public void BreakOnTheFieldHandsBackToTheField()
		{
			using var host = new Host();
			// No boss at the end of this leg: a break result over the field, then the next leg is asked for.
			var start = Data("quest/play/start/", sent: QuestPlayTests.Support);
			start["bossflg"] = 0;
			host.Server.Replies["quest/play/start/"] = start;
			QuestPlayTests.StartQuest(host);
			Assert.True(QuestPlayTests.PlayUntil(host, () => Count(host, "quest/play/next/") == 4), "next leg");
			Assert.DoesNotContain("quest/play/boss/", host.Urls);
			Assert.Equal(new[] { SceneId.QuestPlay }, SceneManager.instance.sceneIds);
			Assert.True(host.Request("quest/play/next/").ContainsKey("cids"));
		}

		[Fact]
		public void SpecialQuestPlaysWithoutSupportAndRetiredShowsHowFarItGot()
		{
			using var host = new Host();
			var start = Data("quest/play/start/", sent: QuestPlayTests.Support);
			start["is_special"] = 1;
			start["qatype"] = 2;
			host.Server.Replies["quest/play/start/"] = start;
			QuestPlayTests.StartQuest(host);
			host.Game.Wait(1f);
			Assert.False(Find<QuestPlay>().support.gameObject.activeSelf);
			Assert.Equal("recovery_btn_off", GameObject.Find("QuestPlay/healButton").GetComponent<UISprite>().spriteName);
			host.Game.Call("QuestMenu", "OnRetire");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestResult && Find<QuestResultSpecialLastView>() != null), "result");
			Assert.Equal("Wind Plains", Text(host, "QuestResult/specialLastView/reachedAreaName"));
			Assert.True(Shown("QuestResult/specialLastView/eventRank"));
			Assert.False(Shown("QuestResult/userView"));
			host.Game.Call("QuestResultSpecialLastView", "OnClickDone");
			Assert.True(host.WaitFor(() => Count(host, "quest/eventarea/") == 2), "special quests");
			Assert.Equal("1", host.Request("quest/eventarea/")["special"]);
		}
	}
}
