/*
 * Each test logs in through a fresh Host, which is disposed when the test ends, and then drives
 * the game by calling screen handlers or tapping named objects, waiting on conditions with
 * WaitFor. To steer a screen, a test edits a copy of a default reply from Data and stores it in
 * Server.Replies before the step that sends that request. It then checks what the game sent with
 * Request, and what the game shows through labels, SceneManager, SoundManager and objects found in
 * the scene. Two tests listen to Engine.Logged to see which page a web view or the browser was
 * given, and they unhook in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The parts every screen leans on: header, footer, loading, sound, web views, the debug Spine screen.</summary>
	public class CommonUiTests
	{
		[Fact]
		public void HeaderShowsTheCurrenciesAndStaminaOfTheReply()
		{
			using var host = LogIn();
			var header = SceneManager.instance.GetHeader();
			// The login reply's figures appear with thousands separators, and the stamina base
			// label carries its own slash.
			Assert.Equal("1,500", header._coin.text);
			Assert.Equal("32,000", header._gran.text);
			Assert.Equal("12", header._level.text);
			Assert.Equal("/30", header._questpBase.text);

			// Back on My Page, a reply with new figures and stamina still refilling (1000 s left at
			// 300 s a point: 30 - 3 - 1 points).
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			var home = Data("home/");
			var player = (Dictionary<string, object>)home["player"];
			player["coin"] = 2500;
			player["gran"] = 1234567;
			// rectime is a Unix time in seconds, set 1000 s ahead of now, so stamina is still
			// refilling.
			player["rectime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1000;
			host.Server.Replies["home/"] = home;
			host.Game.Call("Footer", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
			// The 1.5 s wait lets the header take the new reply before its labels are read.
			host.Game.Wait(1.5f);
			Assert.Equal("2,500", header._coin.text);
			Assert.Equal("1,234,567", header._gran.text);
			Assert.Equal(2500, DataManager.instance.playerData.coin);
			// 1000 / 300 gives 3 whole points with 100 s over, and those 100 s count as a fourth
			// missing point, so 26 is shown.
			Assert.Equal("26", header._questpVal.text);
			// 1000 s is 16 min 40 s; only the prefix is checked because the seconds keep ticking
			// down while the test waits.
			Assert.StartsWith("HEALTIME 00:16:", header._remain.text);
			// With points missing, the stamina bar sits below full.
			Assert.True(header._questp.value < 1f);
		}

		[Fact]
		public void FooterOpensEachMenuAndMarksTheScreenShown()
		{
			using var host = LogIn();
			var footer = SceneManager.instance.GetFooter();
			// Right after login, the Home button of My Page is the marked one.
			Assert.True(footer.buttons[(int)Footer.TYPE.HOME].value);
			// Each footer button is paired with the scene its tap must bring up; the last pair
			// returns to My Page.
			var expected = new[] {
				("QuestButton", SceneId.Quest), ("BattleButton", SceneId.BattleTop), ("PartyButton", SceneId.Party),
				("ShopButton", SceneId.Shop), ("GachaButton", SceneId.Gacha), ("HomeButton", SceneId.MyPage),
			};
			foreach (var (button, scene) in expected)
			{
				host.Game.Tap(button);
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == scene), button);
				// A short pause lets each transition settle before the next tap.
				host.Game.Wait(0.5f);
			}
			// lastTapType follows the last tap of the loop, which is Home.
			Assert.Equal(Footer.TYPE.HOME, footer.lastTapType);
			host.Game.Call("Footer", "OnPressQuest");
			Open(host, SceneId.Quest);
			// Once Quest is open only the second entry is marked, so the Quest button sits at
			// index 1 of buttons.
			Assert.Equal(new[] { false, true, false, false, false, false }, footer.buttons.Select(b => b.value));
		}

		[Fact]
		public void ALoadingFadedOutIsHiddenAtTheEndOfTheFade()
		{
			using var host = LogIn();
			// The REVOLVER style is shown with a 0.4 s fade.
			SceneManager.instance.ShowLoading(false, Loading.TYPE.REVOLVER, 0.4f);
			Assert.True(Shown("SceneManager/loading/REVOLVER"));
			var revolver = GameObject.Find("SceneManager/loading/REVOLVER");
			SceneManager.instance.HideLoading(0.4f);
			// Right after HideLoading the fade is still running, so loading still counts as
			// active.
			Assert.True(SceneManager.instance.isLoadingActive);
			// Waiting 0.5 s outlasts the 0.4 s fade; by then the flag is cleared and the object is
			// switched off.
			host.Game.Wait(0.5f);
			Assert.False(SceneManager.instance.isLoadingActive);
			Assert.False(revolver.activeSelf);
		}

		[Fact]
		public void TheSoundEffectsOfTheBootSceneAndThosePreloadedAtLoginAreRegistered()
		{
			using var host = LogIn();
			// Two effects are registered after login and a third is not.
			Assert.True(SoundManager.instance.ExistSE("79"));
			Assert.True(SoundManager.instance.ExistSE("90"));
			Assert.False(SoundManager.instance.ExistSE("102"));
		}

		[Fact]
		public void LoadingIsShownWhileTheReviewIsSentAndHiddenOnTheReply()
		{
			using var host = LogIn();
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			var home = Data("home/");
			// With both flags on in the home reply, My Page opens the review popup, and its first
			// step asks for a review.
			home["reviewpop"] = 1;
			home["facebookpop"] = 1;
			host.Server.Replies["home/"] = home;
			host.Game.Call("Footer", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
			var popup = UnityEngine.Object.FindObjectOfType<ReviewPopup>();
			Assert.True(host.WaitFor(() => popup.gameObject.activeSelf && Label("MyPage/reviewPopup/m_Accept") == "MYPG_REVIEW"));

			// Review, then the social page step: each answer goes out under its type.
			popup.OnTapButton(new GameObject("Review"));
			// Loading goes up as soon as the answer is sent and comes down when the reply arrives.
			Assert.True(SceneManager.instance.isLoadingActive);
			Assert.True(host.WaitFor(() => !SceneManager.instance.isLoadingActive));
			// The first answer goes out with status 2 and type 0; the popup then stays up and
			// moves to its second step.
			Assert.Equal(2, host.Request("home/review/")["status"]);
			Assert.Equal(0, host.Request("home/review/")["type"]);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("MYPG_FACEBOOK", Label("MyPage/reviewPopup/m_Accept"));

			// A reply of status 1 is set for the second answer; after it the popup closes, with
			// loading already down.
			host.Server.Replies["home/review/"] = new Dictionary<string, object> { { "status", 1 } };
			popup.OnTapButton(new GameObject("Later"));
			Assert.True(SceneManager.instance.isLoadingActive);
			Assert.True(host.WaitFor(() => !popup.gameObject.activeSelf));
			Assert.False(SceneManager.instance.isLoadingActive);
			Assert.Equal(1, host.Request("home/review/")["status"]);
			Assert.Equal(1, host.Request("home/review/")["type"]);
		}

		/// <summary>
		/// Opens an alert over the current scene through the locked battle button, closes it, and
		/// waits until the Alert id leaves the scene stack. The music checks of the callers run on
		/// the scene it returns to.
		/// </summary>
		static void OpenAndCloseAnAlert(Host host)
		{
			host.Game.Call("Footer", "OnPressBattleLock");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			host.Game.Call("Alert", "OnPressClose");
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void SceneMusicIsLoadedAndPlayedUnlessTheTitleSwitchesSoundOff()
		{
			using var host = LogIn();
			// The quest scene's file names its music (Quest): back on it, the music is loaded and played.
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			OpenAndCloseAnAlert(host);
			// After the alert closes, the music "5" of Quest is registered and exactly one source
			// of that name plays.
			Assert.True(SoundManager.instance.ExistBGM("5"));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundSource>(), s => s.name == "5");

			// Back to the title, sound switched off there: the music stops and nothing is registered.
			host.Game.Call("Footer", "OnPressBattleLock");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			host.Game.Call("Alert", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
			// Tapping soundToggle on the title switches sound off, which stops the music and
			// clears its registration.
			host.Game.Tap("Title/soundToggle");
			host.Game.Wait(1.5f);
			Assert.False(SoundManager.enableSound);
			// GetInt defaults to 1 here, so reading 0 proves the setting was written.
			Assert.Equal(0, PlayerPrefs.GetInt("ConfigMenu:Sound:4", 1));
			Assert.False(SoundManager.instance.ExistBGM("5"));
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<SoundSource>());

			// Tapping the title leads on to My Page; the Quest round trip is then repeated to show
			// that nothing is loaded while sound is off.
			host.Game.Tap("Title");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			OpenAndCloseAnAlert(host);
			Assert.False(SoundManager.instance.ExistBGM("5"));
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<SoundSource>());
		}

		[Fact]
		public void TheAccountsSoundSettingMutesAndSetsTheVolumeOfTheMusic()
		{
			using var host = new Host();
			var login = Data("auth/login/");
			// Traced through the checks below, "1" turns mute on, "50" becomes the music volume
			// 0.5, "40" the effect volume 0.4 and "80" the voice volume 0.8.
			login["sndconf"] = new object[] { "1", "50", "40", "80" };
			host.Server.Replies["auth/login/"] = login;
			host.LogIn();
			Assert.True(SoundManager.instance.isMute);
			// The third argument compares to three decimal places.
			Assert.Equal(0.4f, SoundManager.instance.SEVolume, 3);
			Assert.Equal(0.8f, SoundManager.instance.VoiceVolume, 3);
			host.Game.Call("Footer", "OnPressQuest");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));
			OpenAndCloseAnAlert(host);
			// The extra second lets the music source be created before it is looked up.
			host.Game.Wait(1f);
			var music = Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundSource>(), s => s.name == "5");
			Assert.True(music.mute);
			Assert.Equal(0.5f, music.volume, 3);
		}

		[Fact]
		public void HelpOpensTheWebViewOnTheUrlTheServerGives()
		{
			using var host = LogIn();
			var logs = new List<string>();
			// Engine.Logged is static, so the handler is removed in finally even when an assertion
			// throws, which keeps it out of later tests.
			Action<LogType, string> log = (t, s) => logs.Add(s);
			Engine.Logged += log;
			try
			{
				var help = new GameObject("HelpButton").AddComponent<HelpButton>();
				help.helpID = HelpButton.HelpId.SHOP;
				help.OnTap();
				// The web view scene opens with loading up while announce/url/ is pending, and
				// both conditions hold at once.
				Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CommonWebView && SceneManager.instance.isLoadingActive));
				Assert.True(host.WaitFor(() => !SceneManager.instance.isLoadingActive));
				var sent = host.Request("announce/url/");
				Assert.Equal(1, sent["type"]);
				// The SHOP button sends type 1 and url id 23.
				Assert.Equal(23, sent["urlid"]);
				Assert.Equal("Help", Label("CommonWebView/titleLabel"));
				// The web view logs its page as "WebView " followed by the URL; stripping the
				// prefix lets the line be compared with the help page of the server.
				Assert.Contains(host.Server.Url + "web/help/index.html", logs.Select(l => l.Replace("WebView ", "")));
				Assert.NotNull(GameObject.Find("CommonWebView/main"));

				// Cancel closes the web view and removes its id from the scene stack.
				host.Game.Call("CommonWebView", "OnClickCancel");
				Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.CommonWebView)));
			}
			finally { Engine.Logged -= log; }
		}

		[Fact]
		public void APageTheServerMarksExternalOpensInTheBrowserAndClosesTheWebView()
		{
			using var host = LogIn();
			var logs = new List<string>();
			Action<LogType, string> log = (t, s) => logs.Add(s);
			Engine.Logged += log;
			try
			{
				// Mode 1 in the reply marks the page as external.
				host.Server.Replies["announce/url/"] = new Dictionary<string, object> {
					{ "url", "https://example.com/rates/7" }, { "title", "Rates" }, { "mode", 1 } };
				var help = new GameObject("HelpButton").AddComponent<HelpButton>();
				help.helpID = HelpButton.HelpId.GACHA;
				help.OnTap();
				// The URL goes to Application.OpenURL, which logs it, and the web view closes
				// without loading any page.
				Assert.True(host.WaitFor(() => logs.Contains("Application.OpenURL https://example.com/rates/7")));
				Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.CommonWebView)));
				Assert.DoesNotContain(logs, l => l.StartsWith("WebView "));
				// The GACHA button sends url id 24.
				Assert.Equal(24, host.Request("announce/url/")["urlid"]);
				Assert.False(SceneManager.instance.isLoadingActive);

				// A help button without a page opens nothing.
				int asked = Count(host, "announce/url/");
				help.helpID = HelpButton.HelpId.NONE;
				help.OnTap();
				host.Game.Wait(1f);
				Assert.Equal(asked, Count(host, "announce/url/"));
			}
			finally { Engine.Logged -= log; }
		}

		[Fact]
		public void DebugSpineListsTheServersSkeletonsAndLoadsOne()
		{
			using var host = LogIn();
			// Opens the SpineDebug entry of the My Page sub menu.
			UnityEngine.Object.FindObjectOfType<MypageSubMenu>().OnPressDebugMenu(new GameObject("SpineDebug"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.DebugSpine));
			Assert.True(host.WaitFor(() => GameObject.Find("DebugSpine/main") != null));
			// The skeleton list comes from the debug/storyspine/ request, and loading is down once
			// it is shown.
			Assert.Contains("debug/storyspine/", host.Urls);
			Assert.False(SceneManager.instance.isLoadingActive);
			var debug = UnityEngine.Object.FindObjectOfType<DebugSpine>();
			// The list has thirteen entries, and "Battle Cutin" is the first.
			Assert.Equal(13, debug.spineList.items.Count);
			Assert.Equal("Battle Cutin", debug.spineList.items[0]);
			Assert.Contains("Story Miko 1002", debug.spineList.items);

			// Choosing an entry and calling the change handler loads that skeleton, with loading
			// up until it is ready.
			debug.spineList.value = "Story Boss 5001";
			debug.OnChangeSpineList();
			Assert.True(host.WaitFor(() => !SceneManager.instance.isLoadingActive));
			// The skeleton's animations are listed in order, the scale label reads 0.6, and the
			// skeleton sits 400 below centre.
			Assert.Equal(new[] { "appear", "attack", "idle" }, debug.animationList.items);
			Assert.Equal("0.6", debug.scaleLabel.text);
			Assert.Equal(new Vector3(0, -400, 0), debug.spine.transform.localPosition);
			Assert.True(debug.button.isEnabled);

			// Play: the button waits for the animation to end.
			debug.animationList.value = "attack";
			debug.OnPlay();
			// Playing disables the button until the animation ends; the wait allows up to 2 s.
			Assert.False(debug.button.isEnabled);
			Assert.True(host.WaitFor(() => debug.button.isEnabled, 2f));

			debug.spineList.value = "Story Miko 1001";
			debug.OnChangeSpineList();
			Assert.True(host.WaitFor(() => !SceneManager.instance.isLoadingActive));
			// A different skeleton replaces the animation list and selects its first entry.
			Assert.Equal(new[] { "idle", "talk" }, debug.animationList.items);
			Assert.Equal("idle", debug.animationList.value);
		}
	}
}
