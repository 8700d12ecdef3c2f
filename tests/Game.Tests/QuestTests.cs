/*
 * Tests for choosing quests, driven through a Host harness: the event quest screen reached from My
 * Page, and the normal chapter and area screens reached from the footer. The internal helpers log
 * in, move between scenes and pick rows by their index in component lists. Other test classes,
 * such as the result tests, reuse them. The tests check shown labels and the parameters that the
 * host recorded for each requested URL. host.WaitFor polls a condition and Game.Wait lets time
 * pass, so a popup is open before the next helper reads its children. Each test builds its own
 * Host inside a using block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>Quests, choosing: event quest areas, quests and their detail, support users and parties, quest points.</summary>
	public class QuestTests
	{
		/// <summary>My Page with a protect event (its banner leads to the event quests), then its "go to quest" button.</summary>
		internal static void OpenEventQuests(Host host)
		{
			// The login data carries a protect event, so My Page shows the event info whose
			// go-to-quest handler is called on the next line.
			LogIn(host, Map(("protect", Map(("bname", "Goblin Raid"), ("mhp", 1000), ("chp", 400), ("remain", 3600), ("numbering", 1)))));
			host.Game.Call("MypageProtectEventInfo", "OnPressGoToQuest");
			// The wait also requires area rows under startPopup, not just the scene change, so
			// callers can index Areas() as soon as this returns.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuestSelect && Page<EventQuestTopPopup>("startPopup").GetComponentsInChildren<EventQuestItem>().Length > 0), "EventQuestSelect");
		}

		/// <summary>A page of the event quest screen, by its field name.</summary>
		internal static T Page<T>(string name) where T : Component
		{
			// GameObject.Find returns only active objects, so this finds a page only while it is
			// shown. A missing page makes GetComponent fail with a null reference.
			return GameObject.Find("EventQuestSelect/" + name).GetComponent<T>();
		}

		/// <summary>
		/// GetComponentsInChildren without its include-inactive flag skips hidden rows and keeps
		/// hierarchy order, which is the order the tests index by.
		/// </summary>
		internal static EventQuestItem[] Areas() { return Page<EventQuestTopPopup>("startPopup").GetComponentsInChildren<EventQuestItem>(); }
		internal static QuestSelectItem[] Quests() { return Page<PopupEventQuestSelect>("questPopup").GetComponentsInChildren<QuestSelectItem>(); }
		internal static QuestSupportUser[] Users() { return Page<PopupEventQuestSupportSelect>("supportPopup").GetComponentsInChildren<QuestSupportUser>(); }

		/// <summary>A tap on a quest row (its collider's OnClick).</summary>
		internal static void Tap(QuestSelectItem row)
		{
			Invoke(row, "OnClick");
		}

		/// <summary>Area, quest and support user chosen by their place in the lists: the party page shows.</summary>
		internal static void Choose(Host host, int area, int quest, int user)
		{
			Areas()[area].OnTap();
			// Each half-second wait lets the popup opened by a tap come up before the next list is
			// read; without it Quests() or Users() could find no page.
			host.Game.Wait(0.5f);
			Tap(Quests()[quest]);
			host.Game.Wait(0.5f);
			Users()[user].OnTap();
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void AreasAndTheirQuestsAreListed()
		{
			using var host = new Host();
			OpenEventQuests(host);
			// The ordinary event list is requested with special "0"; the special quest paths below
			// expect "1".
			Assert.Equal("0", host.Request("quest/eventarea/")["special"]);
			// The locked third area is still counted; it is active, only masked, as
			// LockedAndEndingAreasShowTheirState checks.
			Assert.Equal(3, Areas().Length);
			Assert.Equal("3", Text(host, "EventQuestSelect/startPopup/unlockItemNum"));
			Areas()[0].OnTap();
			host.Game.Wait(0.5f);
			var rows = Quests();
			Assert.Equal(new[] { "Slime Meadow", "Goblin Camp", "Golem Gate" }, rows.Select(r => r.Data.name));
			// Captions come from the chapter master; 1 of 3 stamps cleared.
			Assert.Equal("Raiders by the river", rows[1].Data.caption);
			// One cleared stamp out of three is 33.3 percent, which shows as 33%.
			Assert.Equal("33%", Text(host, "EventQuestSelect/questPopup/stampClearRate"));
			Assert.Equal("12,345pt", Text(host, "EventQuestSelect/questPopup/eventPoint"));
		}

		[Fact]
		public void QuestDetailShowsTheQuestAndGivesTheListBack()
		{
			using var host = new Host();
			OpenEventQuests(host);
			Areas()[0].OnTap();
			host.Game.Wait(0.5f);
			// The list page is captured before the detail opens because it goes inactive then, and
			// Page could no longer find it through GameObject.Find.
			var list = Page<PopupEventQuestSelect>("questPopup");
			Quests()[1].OnClickQuestDetail();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestDetail));
			host.Game.Wait(0.5f);
			Assert.Equal("Goblin Camp", Text(host, "QuestDetail/popup/questSelectItem/questName"));
			Assert.Equal("8", Text(host, "QuestDetail/popup/questSelectItem/questPtLabel"));
			Assert.False(list.gameObject.activeSelf);
			host.Game.Call("QuestDetail", "OnClickClose");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuestSelect));
			Assert.True(list.gameObject.activeSelf);
		}

		[Fact]
		public void SupportUserAndPartyChosenStartTheQuest()
		{
			using var host = new Host();
			OpenEventQuests(host);
			// Area 0, its second quest Goblin Camp, and the second support user.
			Choose(host, 0, 1, 1);
			Assert.Equal("Otto", Text(host, "EventQuestSelect/decidePartyPopup/support/nickname"));
			// Labels come as "path: text"; the filter keeps the partySelector labels whose path
			// ends in "/bpt", and each label's last word is its battle point value.
			Assert.Equal(new[] { "3200", "2800" }, host.Game.Labels().Where(l => l.Contains("/partySelector/") && l.EndsWith("/bpt: " + l.Split(' ').Last())).Select(l => l.Split(' ').Last()));
			// The second party page.
			host.Game.Call("PartySelector", "OnTapNext");
			host.Game.Call("PopupEventQuestConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay));
			// The last-check request for the chosen quest goes out first; the start request is
			// waited for separately on the next line.
			Assert.Equal("1002", host.Request("quest/area/lastcheck/")["qid"].ToString());
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/play/start/")));
			var start = host.Request("quest/play/start/");
			Assert.Equal("1", start["qcid"].ToString());
			Assert.Equal("1002", start["qid"].ToString());
			// pid 2 is the second party, reached by OnTapNext.
			Assert.Equal("2", start["pid"].ToString());
			// uid is compared as a string with no ToString, unlike the numeric fields above.
			Assert.Equal("200002", start["uid"]);
		}

		[Fact]
		public void LockedQuestIsNotChosenAndTellsItsTerms()
		{
			using var host = new Host();
			OpenEventQuests(host);
			Areas()[0].OnTap();
			host.Game.Wait(0.5f);
			var locked = Quests()[2];
			Tap(locked);
			locked.OnClickLock();
			host.Game.Wait(0.5f);
			// The support page counts as shown only when it is both active and slid to x 0; both
			// conditions must hold for the assertion to fail.
			Assert.False(Page<PopupEventQuestSupportSelect>("supportPopup").gameObject.activeSelf && Page<PopupEventQuestSupportSelect>("supportPopup").transform.localPosition.x == 0);
			// No quest was recorded as selected on the area's data after the tap on the locked
			// row.
			Assert.Null(Page<PopupEventQuestConfirm>("questPopup").GetComponentInParent<EventQuestArea>().GetAreaData().selectedQuest);
			Assert.Equal("Clear Goblin Camp", Text(host, "EventQuestSelect/lockInfo/lockInfoDetail"));
			// A tap elsewhere hides the terms.
			locked.OnClickOther();
			// Text is expected to give null once the terms label is hidden.
			Assert.Null(Text(host, "lockInfoDetail"));
		}

		[Fact]
		public void LockedAndEndingAreasShowTheirState()
		{
			using var host = new Host();
			OpenEventQuests(host);
			var areas = Areas();
			// 7 days left, 5 hours left, locked with two reasons.
			Assert.Equal("CMN_REMAIN_DAYS_FORMAT", areas[0].endDateLabel.text);
			Assert.Equal("CMN_REMAIN_HOURS_FORMAT", areas[1].endDateLabel.text);
			// A locked area has its mask shown and its collider disabled, so taps cannot reach it;
			// the test calls OnDownLock directly instead.
			Assert.True(areas[2].lockMask.activeSelf);
			Assert.False(areas[2].GetComponent<BoxCollider>().enabled);
			areas[2].OnDownLock();
			// Removing carriage returns lets the check hold whether the two reasons are split by
			// \r\n or \n.
			Assert.Equal("Clear Storm Peak\nRank 20 or above", Text(host, "EventQuestSelect/lockInfo/lockInfoDetail").Replace("\r", ""));
		}

		/// <summary>Slime Meadow costs more quest points than are left: the recovery opens.</summary>
		static QuestAreaRecoveryQuestPointPopup OpenRecovery(Host host)
		{
			OpenEventQuests(host);
			// Area 0, quest 0 (Slime Meadow) and the first support user; confirming reaches the
			// recovery instead of play.
			Choose(host, 0, 0, 0);
			host.Game.Call("PopupEventQuestConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPointRecovery && Object.FindObjectOfType<ItemListPrefab>() != null), "QuestPointRecovery");
			return Object.FindObjectOfType<QuestAreaRecoveryQuestPointPopup>();
		}

		static ItemListPrefab[] RecoveryItems(QuestAreaRecoveryQuestPointPopup popup)
		{
			// Inactive rows are included here so the row indices stay the same while parts of the
			// popup are hidden.
			return popup.GetComponentsInChildren<ItemListPrefab>(true);
		}

		[Fact]
		public void QuestPointsAreRecoveredWithAnItem()
		{
			using var host = new Host();
			var popup = OpenRecovery(host);
			Assert.Equal("1001", host.Request("quest/area/lastcheck/")["qid"].ToString());
			// A shortage of quest points stops the flow after last-check, so no start request is
			// sent.
			Assert.DoesNotContain("quest/play/start/", host.Urls);
			// The full recovery with coins first, then the potion held; the key held 0 times is left out.
			var rows = RecoveryItems(popup);
			Assert.Equal(new[] { "QST_PT_RECOVER_ALL_FORMAT", "Stamina Potion" }, rows.Select(r => r._name.text));
			rows[1].OnTap();
			// Row choice, confirmation, then use must come in this order; OnClickUseItem sends the
			// request for the row that is chosen.
			popup.OnClickToGoConfirm();
			popup.OnClickUseItem();
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/area/recovery/")));
			var use = host.Request("quest/area/recovery/");
			Assert.Equal("101", use["mid"].ToString());
			Assert.Equal("1", use["consume_num"].ToString());
			Assert.Equal("1001", use["qid"].ToString());
			// The potion's count becomes what the server says remains.
			Assert.True(host.WaitFor(() => RecoveryItems(popup)[1]._num.text == "1"), "remains");
			Assert.Equal("QST_PT_RECOVER_CHANGE_FORMAT", Text(host, "QuestPointRecovery/label"));
			popup.OnClickClose();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuestSelect));
		}

		[Fact]
		public void RecoveryRefusedWhenPointsAreFullOrTheItemIsOut()
		{
			using var host = new Host();
			// Every recovery reply here carries status 0, which the popup shows as points already
			// full.
			host.Server.Replies["quest/area/recovery/"] = new Dictionary<string, object> { { "status", 0 } };
			var popup = OpenRecovery(host);
			// Coins: the full recovery at the coin price (1,500 coins held, enough).
			RecoveryItems(popup)[0].OnTap();
			popup.OnClickUseItem();
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.QuestPointRecovery)), "closed");
			// The coin row sends 100 as consume_num.
			Assert.Equal("100", host.Request("quest/area/recovery/")["consume_num"].ToString());
			Assert.Equal("QST_PT_MAX_ALREADY", Alert.cautionDesc);

			// An item the server marks unusable is not sent.
			host.Server.Replies["quest/area/lastcheck/"] = new Dictionary<string, object> { { "shortage_qpt", 2 }, { "coin_price", 100 },
				{ "qpt_recovery_items", new object[] { new Dictionary<string, object> { { "mid", 101 }, { "num", 2 }, { "ef_val", 50 }, { "is_enable", 0 } } } } };
			// The first recovery closed, so confirming the quest again asks for last-check and
			// reopens the recovery with the new reply.
			host.Game.Call("PopupEventQuestConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPointRecovery && Object.FindObjectOfType<ItemListPrefab>() != null));
			popup = Object.FindObjectOfType<QuestAreaRecoveryQuestPointPopup>();
			// Row 0 is the coin recovery, so row 1 is the one listed item.
			RecoveryItems(popup)[1].OnTap();
			popup.OnClickToGoConfirm();
			// A recovery request was already sent in the first half, so the test counts requests
			// before and after instead of checking Contains.
			int sent = host.Urls.Count(u => u == "quest/area/recovery/");
			popup.OnClickUseItem();
			host.Game.Wait(0.5f);
			Assert.Equal(sent, host.Urls.Count(u => u == "quest/area/recovery/"));
			Assert.Equal("QST_NOT_ENOUGH_ITEM", Alert.cautionDesc);
		}

		/// <summary>The unlock popup (which points at the screen's area list, as the scene holds it).</summary>
		static EventQuestUnlockConfirmPopup UnlockPopup()
		{
			// The popup is hidden until a lock tap, so it is found with inactive children included
			// and taken before OnTapLock.
			return Object.FindObjectOfType<EventQuestArea>().GetComponentsInChildren<EventQuestUnlockConfirmPopup>(true).First();
		}

		static string ResultText(EventQuestUnlockConfirmPopup popup)
		{
			return Text(popup, "resultDesc");
		}

		[Fact]
		public void AreaIsUnlockedForAWhileWithAnItem()
		{
			using var host = new Host();
			OpenEventQuests(host);
			var popup = UnlockPopup();
			Areas()[1].OnTapLock();
			// Three unlock items held, two after the unlock: one item is spent.
			Assert.Equal("3", Text(host, "EventQuestSelect/unlockConfirmPopup/beforeNumLabel"));
			Assert.Equal("2", Text(host, "EventQuestSelect/unlockConfirmPopup/afterNumLabel"));
			popup.OnClickExecuteUnlock();
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/eventarea/unlocktemp/")));
			var unlock = host.Request("quest/eventarea/unlocktemp/");
			// The second area of the list is sent as qcid 2 and qaid 201.
			Assert.Equal("2", unlock["qcid"].ToString());
			Assert.Equal("201", unlock["qaid"].ToString());
			Assert.True(host.WaitFor(() => ResultText(popup) == "EQUEST_CAN_CHALLENGE"));
			// The start page's item count follows the spent item, from 3 to 2.
			Assert.Equal("2", Text(host, "EventQuestSelect/startPopup/unlockItemNum"));
		}

		[Fact]
		public void UnlockTellsWhyItFailed()
		{
			using var host = new Host();
			// Every unlock reply here has status 2, which the popup shows as not enough items.
			host.Server.Replies["quest/eventarea/unlocktemp/"] = new Dictionary<string, object> { { "status", 2 } };
			OpenEventQuests(host);
			var popup = UnlockPopup();
			// A locked area offers no unlock.
			Areas()[2].OnTapLock();
			// A null label means the third area, locked by its terms, opened no unlock
			// confirmation.
			Assert.Null(Text(host, "EventQuestSelect/unlockConfirmPopup/beforeNumLabel"));
			Areas()[0].OnTapLock();
			Assert.Equal("3", Text(host, "EventQuestSelect/unlockConfirmPopup/beforeNumLabel"));
			popup.OnClickExecuteUnlock();
			Assert.True(host.WaitFor(() => ResultText(popup) == "EQUEST_UNLOCK_NOT_ENOUGH_ITEM"));
			// After the failed unlock the held count stays at 3.
			Assert.Equal("3", Text(host, "EventQuestSelect/startPopup/unlockItemNum"));
		}

		[Fact]
		public void ComebackQuestOpensOnItsArea()
		{
			using var host = new Host();
			// The comeback entry names chapter 2 and area 201, and the popup's button leads to
			// that area's quest list in the EventQuest scene.
			LogIn(host, Map(("comeback_quest", Map(("qcid", 2), ("qaid", 201)))));
			host.Game.Call("MyPageComebackQuestPopup", "OnClickGotoQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuest && GameObject.Find("EventQuest/questPopup") != null), "quest list");
			var rows = GameObject.Find("EventQuest/questPopup").GetComponentsInChildren<QuestSelectItem>();
			Assert.Equal(new[] { "Windy Ridge" }, rows.Select(r => r.Data.name));
		}

		[Fact]
		public void SpecialQuestIsChosenFromTheSpecialListWithABattalion()
		{
			using var host = new Host();
			OpenEventQuests(host);
			// The quest left in the middle is a special one: given up, its result goes back to the special quests.
			host.Game.Call("QuestRestartConfirmPopup", "OnClickRestart");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && GameObject.Find("QuestPlay/main") != null), "QuestPlay");
			host.Game.Call("QuestPlay", "OnRetire");
			// Retiring a special quest shows the special last view, not the normal result.
			WaitFind<QuestResultSpecialLastView>(host).OnClickDone();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.EventQuestSelect && Areas().Length > 0), "special areas");
			// After a special quest the list comes back with special "1", so the areas are now the
			// special ones.
			Assert.Equal("1", host.Request("quest/eventarea/")["special"]);
			Areas()[0].OnTap();
			host.Game.Wait(0.5f);
			Assert.Equal(new[] { "Flame Trial", "Ember Trial" }, Quests().Select(r => r.Data.name));
			// A special quest that cannot be played today is not chosen.
			Tap(Quests()[1]);
			host.Game.Wait(0.5f);
			// The unplayable quest's tap opens no special confirm popup, so Find gives null.
			Assert.Null(Find<PopupSpecialQuestConfirm>());
			Tap(Quests()[0]);
			host.Game.Wait(0.5f);
			// The battalions instead of support users and a party.
			Assert.Equal(new[] { "First Legion", "PARTY_BATTALION_FORMAT" }, Texts(host, "partyBnName"));
			host.Game.Call("PopupSpecialQuestConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && host.Urls.Contains("quest/play/start/")), "QuestPlay");
			var start = host.Request("quest/play/start/");
			Assert.Equal("4001", start["qid"].ToString());
			// A special quest is started with pgid, the battalion, in place of pid.
			Assert.Equal("1", start["pgid"].ToString());
			// uid "0" is sent because special quests take no support user.
			Assert.Equal("0", start["uid"]);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AreaScreenReturnsToTheChapters()
		{
			using var host = new Host();
			OpenArea(host);
			host.Game.Call("QuestArea", "OnClickReturn");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest && Object.FindObjectOfType<QuestChapterInfo>() != null), "chapters");
		}

		[Fact]
		public void QuestTopListsTheChapters()
		{
			// LogIn() here builds the host itself; OpenArea instead takes a new Host and calls its
			// LogIn.
			using var host = LogIn();
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			Assert.True(host.WaitFor(() => Object.FindObjectOfType<QuestChapterInfo>() != null), "chapters");
			Assert.Contains("quest/", host.Urls);
			var cards = Object.FindObjectsOfType<QuestChapterInfo>();
			Assert.Equal(new[] { "Chapter.01", "Chapter.02" }, cards.Select(c => c.data.cname));
			Assert.Equal(new[] { "The Wind Rises", "Eye of the Storm" }, cards.Select(c => c.data.title));
			Assert.Contains("Quest/chapterSelector/centerOnChild/chapterInfoPrefab(Clone)/compRate: 45%", host.Game.Labels());
			// A chapter cleared to its true end shows the true mark; the one in progress shows none.
			Assert.Equal("quest_clearbar_true", cards[0].clearMark.spriteName);
			Assert.False(cards[1].clearMark.gameObject.activeSelf);
			// The selector starts on chapter 2, the one in progress, not on the first card.
			Assert.Equal(2, Object.FindObjectOfType<QuestChapterSelector>().GetSelected().id);
			Assert.Empty(host.Errors);
		}

		/// <summary>The quest top, then a tap on the chapter card of that place: its area screen shows its marks.</summary>
		internal static QuestAreaMark[] OpenArea(Host host, int chapter = 0)
		{
			host.LogIn();
			host.Game.Call("Footer", "OnPressQuest");
			// The wait is for both chapter cards, so the index passed as chapter is valid for 0
			// and 1.
			Assert.True(host.WaitFor(() => Object.FindObjectsOfType<QuestChapterInfo>().Length == 2), "chapters");
			Invoke(Object.FindObjectsOfType<QuestChapterInfo>()[chapter], "OnClick");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestArea && Object.FindObjectOfType<QuestAreaMark>() != null), "QuestArea; errors: " + string.Join("\n", host.Errors));
			return Object.FindObjectsOfType<QuestAreaMark>();
		}

		internal static QuestSelectItem[] AreaQuests() { return GameObject.Find("QuestArea/questList").GetComponentsInChildren<QuestSelectItem>(); }
		internal static QuestSupportUser[] AreaUsers() { return GameObject.Find("QuestArea/supportList").GetComponentsInChildren<QuestSupportUser>(); }

		/// <summary>Area, quest and support user of the chapter's area screen chosen by their place: the parties show.</summary>
		internal static void ChooseInArea(Host host, int area, int quest, int user)
		{
			// OpenArea logs in again, so ChooseInArea must be the first step on a fresh host. It
			// has no waits between steps, unlike Choose; the area lists are read straight after
			// each press.
			OpenArea(host)[area].OnPressMark();
			Tap(AreaQuests()[quest]);
			AreaUsers()[user].OnTap();
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void NormalQuestIsChosenByChapterAreaAndQuestAndStarted()
		{
			using var host = new Host();
			var marks = OpenArea(host);
			// The quest top asks for chapter 1, and the first chapter card opens it.
			Assert.Equal("1", host.Request("quest/")["qcid"].ToString());
			// Names from the chapter master; the sub area's campaign shows on its mark.
			Assert.Equal(new[] { "Wind Plains", "Misty Woods" }, marks.Select(m => Text(m, "_name")));
			Assert.Equal("EXP x2", Text(marks[1], "_eventMarkLabel"));
			marks[1].OnPressMark();
			var rows = AreaQuests();
			Assert.Equal(new[] { "Wolf Den", "Old Mill" }, rows.Select(r => r.Data.name));
			Assert.Equal("Howls in the fog", rows[0].Data.caption);
			Tap(rows[0]);
			// The support list fills only after a quest row is tapped.
			Assert.Equal(new[] { "Lina", "Otto" }, AreaUsers().Select(u => u.data.name));
			AreaUsers()[1].OnTap();
			host.Game.Wait(0.5f);
			// The party used last opens first; the next page is the second party.
			Assert.Equal("Vanguard", Text(host, "QuestArea/partySelector/currentName"));
			// The next button moves to the second party, whose battle points are 2800, and it is
			// sent as pid 2.
			host.Game.Call("QuestPartySelector", "OnClickNextButton");
			host.Game.Wait(0.5f);
			Assert.Equal("2800", Text(host, "QuestArea/partySelector/currentBpt"));
			host.Game.Call("QuestArea", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPlay && host.Urls.Contains("quest/play/start/")), "QuestPlay");
			Assert.Equal("1011", host.Request("quest/area/lastcheck/")["qid"].ToString());
			var start = host.Request("quest/play/start/");
			Assert.Equal("1", start["qcid"].ToString());
			Assert.Equal("1011", start["qid"].ToString());
			Assert.Equal("2", start["pid"].ToString());
			Assert.Equal("200002", start["uid"]);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void PartyToggleTappedChoosesThatPartyForTheQuest()
		{
			using var host = new Host();
			ChooseInArea(host, 1, 0, 0);
			Assert.Equal("Vanguard", Text(host, "QuestArea/partySelector/currentName"));
			// The second party's toggle.
			host.Game.Call("QuestPartySelector", "OnClickPartyToggle", "1");
			host.Game.Wait(0.5f);
			Assert.Equal("2800", Text(host, "QuestArea/partySelector/currentBpt"));
			host.Game.Call("QuestArea", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/play/start/")), "start");
			Assert.Equal("2", host.Request("quest/play/start/")["pid"].ToString());
		}

		[Fact]
		public void LockedNormalQuestIsNotChosenAndQuestPointsShortOpenTheRecovery()
		{
			using var host = new Host();
			OpenArea(host)[1].OnPressMark();
			// Old Mill is locked: the tap chooses nothing.
			Tap(AreaQuests()[1]);
			// transform.Find is used because GameObject.Find would return nothing for the hidden
			// support list.
			Assert.False(GameObject.Find("QuestArea").transform.Find("supportList").gameObject.activeSelf);
			// Slime Meadow costs more quest points than are left.
			Object.FindObjectsOfType<QuestAreaMark>()[0].OnPressMark();
			Tap(AreaQuests()[0]);
			AreaUsers()[0].OnTap();
			host.Game.Wait(0.5f);
			host.Game.Call("QuestArea", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestPointRecovery && Object.FindObjectOfType<ItemListPrefab>() != null), "QuestPointRecovery");
			Assert.Equal("1001", host.Request("quest/area/lastcheck/")["qid"].ToString());
			Assert.DoesNotContain("quest/play/start/", host.Urls);
			// The return button is found through its parent's transform, which also works while it
			// is hidden, and kept to check it again after the recovery closes.
			var returnBtn = GameObject.Find("QuestArea").transform.Find("returnBtn").gameObject;
			Assert.False(returnBtn.activeSelf);
			Object.FindObjectOfType<QuestAreaRecoveryQuestPointPopup>().OnClickClose();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestArea));
			Assert.True(returnBtn.activeSelf);
		}

		[Fact]
		public void AreaAndQuestOfTheBootParamAreChosenAtOnce()
		{
			using var host = LogIn();
			// As a share event's battle sends its player back to the quest's area.
			SceneManager.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(1, 102, 1011));
			// The boot parameter picks the quest already, so the support users appear with no taps
			// on marks or rows.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.QuestArea && Object.FindObjectOfType<QuestSupportUser>() != null), "support users");
			Assert.Equal(new[] { "Wolf Den", "Old Mill" }, AreaQuests().Select(r => r.Data.name));
			AreaUsers()[0].OnTap();
			host.Game.Call("QuestArea", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Urls.Contains("quest/play/start/")), "start");
			// The start request carries quest 1011, taken from the boot parameter.
			Assert.Equal("1011", host.Request("quest/play/start/")["qid"].ToString());
		}
	}
}
