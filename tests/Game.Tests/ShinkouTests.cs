/*
 * Drives the companion screen end to end against a fake server: each test logs in, opens the top
 * from My Page, then taps hearts, buttons and popups, and checks both the labels shown and the
 * requests sent, counted by URL. Open lets a test rewrite the canned "shinkou/" reply before
 * login, so a different companion can come first. First builds such a list by moving one master id
 * to the front. Wait blocks until a URL has been requested an exact number of times and no scene
 * is loading, which is how the tests tell whether a reload happened or not.
 */
using System.Collections.Generic;
using System.Linq;
using Shinkou;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The companions (shinkou): the top, hearts and missions, the selection, the navi change and the presents.</summary>
	public class ShinkouTests
	{
		/// <summary>Logs in and opens the companion top from My Page; top changes the shinkou/ reply.</summary>
		static Host Open(System.Action<Dictionary<string, object>> top = null)
		{
			// The setup runs inside the callback given to Start, and the reply override is stored
			// before LogIn, so the top's very first "shinkou/" request already gets it.
			return Start(host =>
			{
				if (top != null)
				{
					// The default reply is fetched with Data, changed in place by top, and only
					// then registered for the URL.
					var reply = Data("shinkou/");
					top(reply);
					host.Server.Replies["shinkou/"] = reply;
				}
				host.LogIn();
				host.Game.Call("MyPage", "OnPressShinkou", "Shinkou");
				// The wait needs the scene id, a ShinkouTop present and loading ended; on timeout
				// the message lists host.Errors, so a failure shows what the game reported.
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Shinkou && Find<ShinkouTop>() != null && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
			});
		}

		/// <summary>
		/// Looked up afresh on each use, so it always gives the ShinkouTop now in the scene.
		/// </summary>
		static ShinkouTop Top { get { return Find<ShinkouTop>(); } }

		/// <summary>The reply with the companion of that master id first: the one the top shows.</summary>
		static Dictionary<string, object> First(long mid)
		{
			var reply = Data("shinkou/");
			// The key is 0 for the matching mid and 1 for the rest, so that companion moves to the
			// front; OrderBy is stable, so the others keep their order. For example, mids [1001,
			// 1002, 1003] with 1002 give [1002, 1001, 1003].
			var list = ((object[])reply["miko_list"]).OrderBy(m => System.Convert.ToInt64(((Dictionary<string, object>)m)["mid"]) == mid ? 0 : 1).ToArray();
			// If no entry has that mid, every key is 1 and the list keeps its order, so the first
			// companion stays first.
			reply["miko_list"] = list;
			return reply;
		}

		static void Wait(Host host, string url, int count)
		{
			// The count must match exactly, so both a missing request and an extra one keep the
			// condition false until the wait gives up.
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == url) == count && !SceneManager.instance.isLoadingActive), "errors: " + string.Join("\n", host.Errors));
		}

		[Fact]
		public void MyPageOpensTheTopOnTheFirstCompanion()
		{
			using var host = Open();
			// Opening from My Page sends mid 0, and the top shows the first companion of the
			// reply's list.
			Assert.Equal(0, host.Request("shinkou/")["mid"]);
			Assert.Equal("Aria", At<UILabel>(Top, "nameLabel").text);
			Assert.Equal("Blade of Dawn", At<UILabel>(Top, "bywordLabel").text);
			// The companion shown first is the one already selected, so its select button reads
			// SELECTED.
			Assert.Equal(SelectBtn.STATUS.SELECTED, At<SelectBtn>(Top, "selectBtn").status);
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void EachHeartIsAMissionAndATapShowsIt()
		{
			using var host = Open();
			// The hearts are read from the top's hearts field, one per mission slot, in slot
			// order.
			var hearts = At<List<ShinkouHeart>>(Top, "hearts");
			// Aria has three missions, the first one taken: the other two hearts glow.
			Assert.Equal(new[] { false, true, true }, hearts.Select(h => At<GameObject>(h, "glowObject").activeSelf));
			// A tap opens the top's single mission popup filled with that heart's mission, and
			// turns that heart's glow off, as the last assertion checks.
			hearts[1].OnTap();
			var popup = At<ShinkouMissionPopup>(Top, "missionPopup");
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("Win 5 colosseum battles", At<UILabel>(popup, "conditionLabel").text);
			Assert.Equal("3/5", At<UILabel>(popup, "progressLabel").text);
			Assert.Equal("Gold Key x1", At<UILabel>(popup, "bonusLabel").text);
			Assert.False(At<GameObject>(hearts[1], "glowObject").activeSelf);
		}

		[Fact]
		public void HeartsBeyondTheMissionsAreOff()
		{
			// Only miko_list is replaced, with the list from First(1002); the rest of the top
			// reply stays the default.
			using var host = Open(top => top["miko_list"] = ((object[])First(1002)["miko_list"]));
			var hearts = At<List<ShinkouHeart>>(Top, "hearts");
			// Bram has one mission.
			Assert.Equal(new[] { true, false, false }, hearts.Select(h => h.enabled));
		}

		[Fact]
		public void TheSelectionListsTheCompanionsAndAChoiceShowsIt()
		{
			using var host = Open();
			// The list button reloads "shinkou/", the second request, before the selection popup
			// lists the companions.
			Top.OnTapListButton();
			Wait(host, "shinkou/", 2);
			// Convert.ToString lets the check hold whether unsort was sent as a number or as a
			// string.
			Assert.Equal("1", System.Convert.ToString(host.Request("shinkou/")["unsort"]));
			// Items without data are skipped, so only filled rows count.
			var items = Object.FindObjectsOfType<ShinkouSelectItem>().Where(i => i.data != null).ToList();
			// Names are sorted before comparing, so the popup's own order does not matter.
			Assert.Equal(new[] { "Aria", "Bram", "Cyra" }, items.Select(i => i.data.name).OrderBy(n => n));
			Assert.Equal("Aria", items.Single(i => i.data.selected).data.name);
			// Choosing Bram sends a third "shinkou/" with his mid, after which the top redraws for
			// him and the popup closes.
			At<ShinkouSelectPopup>(Top, "selectPopup").OnSelect(items.First(i => i.data.name == "Bram"));
			Wait(host, "shinkou/", 3);
			// Convert.ToInt64 makes the check hold whether the mid was boxed as an int or a long.
			Assert.Equal(1002L, System.Convert.ToInt64(host.Request("shinkou/")["mid"]));
			Assert.Equal("Bram", At<UILabel>(Top, "nameLabel").text);
			Assert.False(At<ShinkouSelectPopup>(Top, "selectPopup").gameObject.activeSelf);
		}

		[Fact]
		public void ChoosingTheShownCompanionAgainSendsNothing()
		{
			using var host = Open();
			Top.OnTapListButton();
			Wait(host, "shinkou/", 2);
			var aria = Object.FindObjectsOfType<ShinkouSelectItem>().First(i => i.data != null && i.data.name == "Aria");
			// Choosing the companion already shown gives nothing to wait for, so only a fixed
			// half-second wait can show that no third request follows.
			At<ShinkouSelectPopup>(Top, "selectPopup").OnSelect(aria);
			host.Game.Wait(0.5f);
			// Still two requests: the open and the list reload.
			Assert.Equal(2, host.Urls.Count(u => u == "shinkou/"));
		}

		[Fact]
		public void SelectingTheShownCompanionMakesItTheNavi()
		{
			// Bram is put first, so the top shows a companion that is not the current selection
			// and whose button is SELECTABLE.
			using var host = Open(top => top["miko_list"] = ((object[])First(1002)["miko_list"]));
			var select = At<SelectBtn>(Top, "selectBtn");
			Assert.Equal(SelectBtn.STATUS.SELECTABLE, select.status);
			// The tap sends "shinkou/navi/change/" with the mid as the string "1002", and the same
			// button turns SELECTED.
			select.OnTap();
			Wait(host, "shinkou/navi/change/", 1);
			Assert.Equal("1002", host.Request("shinkou/navi/change/")["mid"]);
			Assert.Equal(SelectBtn.STATUS.SELECTED, select.status);
		}

		[Fact]
		public void ALockedCompanionShowsItsConditionInstead()
		{
			// With 1003 first, the select button is DISABLED; a tap on it opens the condition
			// popup instead of sending a request.
			using var host = Open(top => top["miko_list"] = ((object[])First(1003)["miko_list"]));
			var select = At<SelectBtn>(Top, "selectBtn");
			Assert.Equal(SelectBtn.STATUS.DISABLED, select.status);
			select.OnTap();
			host.Game.Wait(0.5f);
			var popup = At<ShinkouConditionPopup>(Top, "conditionPopup");
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("Reach player level 20", At<UILabel>(popup, "conditionLabel").text);
			Assert.DoesNotContain("shinkou/navi/change/", host.Urls);
		}

		[Fact]
		public void PresentsAreListedFromTheirReply()
		{
			using var host = Open();
			// With present_num left at its default, the tap requests "shinkou/present/" once and
			// opens the present list.
			Top.OnPressPresent();
			Wait(host, "shinkou/present/", 1);
			var popup = At<ShinkouPresentPopup>(Top, "presentPopup");
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("2", At<UILabel>(popup, "countLabel").text);
			// The count is the one the top has: closing does not reload it.
			popup.OnPressClose();
			host.Game.Wait(0.5f);
			// Only the opening request has been made, so closing the popup did not reload the top.
			Assert.Equal(1, host.Urls.Count(u => u == "shinkou/"));
		}

		[Fact]
		public void TheListAndThePresentsOpenAgainOnceClosed()
		{
			using var host = Open();
			// Each opening of the list is a new "shinkou/" request, so a reopen after closing
			// raises the count from 2 to 3.
			Top.OnTapListButton();
			Wait(host, "shinkou/", 2);
			At<ShinkouSelectPopup>(Top, "selectPopup").OnPressClose();
			host.Game.Wait(0.5f);
			Top.OnTapListButton();
			Wait(host, "shinkou/", 3);
			Assert.True(At<ShinkouSelectPopup>(Top, "selectPopup").gameObject.activeSelf);

			// Presents also reload on each opening: the second open makes the second
			// "shinkou/present/" request.
			Top.OnPressPresent();
			Wait(host, "shinkou/present/", 1);
			At<ShinkouPresentPopup>(Top, "presentPopup").OnPressClose();
			host.Game.Wait(0.5f);
			Top.OnPressPresent();
			Wait(host, "shinkou/present/", 2);
			Assert.True(At<ShinkouPresentPopup>(Top, "presentPopup").gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void WithoutPresentsTheButtonExplainsThem()
		{
			// present_num 0 in the top reply makes the present button open the description popup
			// without calling the server.
			using var host = Open(top => top["present_num"] = 0);
			Top.OnPressPresent();
			host.Game.Wait(0.5f);
			Assert.True(At<ShinkouPresentDescPopup>(Top, "descPopup").gameObject.activeSelf);
			Assert.DoesNotContain("shinkou/present/", host.Urls);
		}
	}
}
