/*
 * Checks the protect event's history and its result popup. OpenHistory logs in, presses the
 * history button on My Page's event panel and waits for the history scene; the tests then read the
 * day rows cloned from a prefab, open one day's detail and close it. ShowResult flags a waiting
 * result in the home reply and visits BattleShip through the debug submenu, so My Page opens again
 * and shows the result popup. The last test builds the popup's non-public boot parameter by
 * reflection to check that the popup runs its callback.
 */
using System.Collections.Generic;
using System.Linq;
using ProtectEvent;
using Xunit;

namespace Game.Tests
{
	/// <summary>The protect event: the history opened from My Page's event panel, and the result popup.</summary>
	public class ProtectEventTests
	{
		static Host OpenHistory()
		{
			var host = Util.LogIn();
			host.Game.Call("MypageProtectEventInfo", "OnPressShowHistory");
			// The assert fails if the history scene never opens; the one-second wait then lets the
			// lists fill.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ProtectHistory));
			host.Game.Wait(1);
			return host;
		}

		/// <summary>The rows of a list of the history (the prefab clones), in order.</summary>
		static T[] Rows<T>() where T : UnityEngine.Component
		{
			// Unity names instantiated copies with "(Clone)", so this picks out the rows made from
			// the prefab.
			return Util.FindAll<T>("prefab(Clone)");
		}

		[Fact]
		public void HistoryListsTheDaysWithTheirResult()
		{
			using var host = OpenHistory();
			Assert.Contains("home/protect/history/", host.Urls);
			// Labels returns "path: text" entries; splitting on ": " keeps only the shown date.
			Assert.Equal(new[] { "5/12", "5/13", "5/14" }, host.Game.Labels().Where(l => l.Contains("prefab(Clone)/dateLabel: ")).Select(l => l.Split(": ")[1]));
			// Success, failure and still defending: one mark, the other, or none.
			var days = Rows<UnityEngine.MonoBehaviour>().Where(r => r.GetType().Name == "ProtectHistoryDatePrefab").ToArray();
			Assert.Equal(new[] { true, false, false }, days.Select(d => d.transform.Find("successMark").gameObject.activeSelf));
			Assert.Equal(new[] { false, true, false }, days.Select(d => d.transform.Find("failureMark").gameObject.activeSelf));
			// The gauge is the share of the goal reached: 12000, 6000 and 3000 of 12000.
			Assert.Equal(new[] { 252, 126, 63 }, days.Select(d => d.transform.Find("scoreGauge").GetComponent<UISprite>().width));
		}

		[Fact]
		public void DetailShowsTheWavesOfThatDay()
		{
			using var host = OpenHistory();
			// The first day row, 5/12, has two waves in this data.
			var day = Rows<UnityEngine.MonoBehaviour>().First(r => r.GetType().Name == "ProtectHistoryDatePrefab");
			Util.Invoke(day, "OnTapDetailButton");
			host.Game.Wait(1);
			Assert.Equal(new[] { "0:00-8:00", "8:00-16:00" }, Util.Labels("periodLabel"));
			Assert.Equal(new[] { "4200", "3900" }, Util.Labels("scoreLabel"));
			Assert.Equal(new[] { "12000", "11800" }, Util.Labels("totalLabel"));
			host.Game.Call("ProtectHistory", "OnTapCloseButton");
			// Closing leaves the history scene.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene != SceneId.ProtectHistory));
		}

		/// <summary>My Page opened again (not from the title) with a protect result waiting shows it.</summary>
		static Host ShowResult(Dictionary<string, object> result = null)
		{
			var host = Util.LogIn();
			var home = Util.Data("home/");
			// A nonzero protect_result in the home reply tells My Page that a result is waiting.
			home["protect_result"] = 1;
			host.Server.Replies["home/"] = home;
			if (result != null) host.Server.Replies["home/event/result/"] = result;
			// BattleShip is only a detour: returning from it loads My Page again, which then asks
			// for the result.
			UnityEngine.Object.FindObjectOfType<MyPage>()._submenu.OnPressDebugMenu(Util.Button("BattleShip"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.BattleShip));
			host.Game.Call("BattleShip", "OnTapReturnButton");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ProtectResultPopup));
			host.Game.Wait(1);
			return host;
		}

		[Fact]
		public void ResultPopupShowsTheRewardWhenMyPageOpensAgain()
		{
			using var host = ShowResult();
			Assert.Equal("Fort Defence results", Util.Label("titleLabel"));
			Assert.Equal("Gold Key x2", Util.Label("rewardLabel"));
			Assert.Equal("Sent to your present box.", Util.Label("noticeLabel"));
			Assert.Equal("The next defence starts on Friday.", Util.Label("announceLabel"));
			host.Game.Call("ProtectResultPopup", "OnRemoveScene");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
		}

		[Fact]
		public void ResultWithoutBonusOrAnnounceHidesThoseParts()
		{
			// The reply has only a title and reward text, so the bonus table and announce label
			// are never created and both lookups return null.
			using var host = ShowResult(new Dictionary<string, object> { { "title", "Fort Defence results" }, { "rewardtext", "unused" } });
			Assert.Equal("Fort Defence results", Util.Label("titleLabel"));
			Assert.Null(Util.Find<UITable>("baseTable"));
			Assert.Null(Util.Label("announceLabel"));
		}

		/// <summary>The popup hands on the callback My Page gives it (the popups shown after it).</summary>
		[Fact]
		public void ResultPopupRunsTheCallbackItWasGivenOnClose()
		{
			using var host = Util.LogIn();
			int called = 0;
			// BootParam is a non-public nested type, so its first non-public instance constructor
			// is invoked here with an Action that counts its calls.
			var param = typeof(ProtectResultPopup).GetNestedType("BootParam", System.Reflection.BindingFlags.NonPublic)
				.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)[0]
				.Invoke(new object[] { (System.Action)(() => called++) });
			SceneManager.instance.AddScene(SceneId.ProtectResultPopup, param);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ProtectResultPopup));
			host.Game.Wait(1);
			host.Game.Call("ProtectResultPopup", "OnRemoveScene");
			// Closing the popup must have run the callback at least once before the scene goes
			// away.
			Assert.True(called > 0);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene != SceneId.ProtectResultPopup));
		}
	}
}
