using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The title menu (cache clear, report) and the name entry of a new account.</summary>
	public class TitleTests
	{
		static Title BootToTitle(Host host)
		{
			host.Game.Boot();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
			host.Game.Wait(0.5f);
			return Util.Find<Title>();
		}

		[Fact]
		public void MenuAsksTheServerThenOffersTheCacheClear()
		{
			using var host = new Host();
			var title = BootToTitle(host);
			host.Game.Call("Title", "OnClickMenu");
			host.Game.Wait(1f);
			Assert.Equal(new[] { "tutorial/util/" }, host.Urls);
			Assert.True(((GameObject)Util.Get(title, "cacheClearConfirmView")).activeSelf);
			Assert.True(((GameObject)Util.Get(title, "undebugGroup")).activeSelf);
			Assert.False(ProtocolManager.instance.debugMode);
		}

		[Fact]
		public void AnyDebugKeyInTheMenuReplyTurnsDebugModeOn()
		{
			using var host = new Host();
			// A debug value of 0 still turns debug mode on: the key's presence counts, not its
			// value.
			host.Server.Replies["tutorial/util/"] = new Dictionary<string, object> { { "debug", 0 } };
			var title = BootToTitle(host);
			host.Game.Call("Title", "OnClickMenu");
			host.Game.Wait(1f);
			Assert.True(ProtocolManager.instance.debugMode);
			Assert.True(((GameObject)Util.Get(title, "debugGroup")).activeSelf);
			Assert.False(((GameObject)Util.Get(title, "undebugGroup")).activeSelf);
		}

		[Fact]
		public void CacheClearDeletesTheAccountAndClosesTheView()
		{
			using var host = new Host();
			var title = BootToTitle(host);
			DataManager.instance.acc = "100001";
			host.Game.Call("Title", "OnClickMenu");
			host.Game.Wait(1f);
			host.Game.Call("Title", "OnPressClear");
			host.Game.Wait(1f);
			Assert.Equal(string.Empty, DataManager.instance.acc);
			Assert.False(((GameObject)Util.Get(title, "cacheClearConfirmView")).activeSelf);
		}

		[Fact]
		public void ReportOpensTheUrlTheServerGives()
		{
			using var host = new Host();
			var logs = new List<string>();
			// The engine host only logs OpenURL, so the test listens to the log. The handler is
			// removed before the asserts.
			System.Action<LogType, string> log = (type, text) => logs.Add(text);
			Engine.Logged += log;
			BootToTitle(host);
			host.Game.Call("Title", "OnTapReport");
			host.Game.Wait(1f);
			Engine.Logged -= log;
			Assert.Contains("tutorial/report/", host.Urls);
			// The report URL is the server base plus report/ with the signed-in uid.
			Assert.Contains("Application.OpenURL " + host.Server.Url + "report/?uid=100001", logs);
		}

		/// <summary>Signs in with an account the server does not know: the title asks whether to skip the tutorial.</summary>
		static Title SignInAsNew(Host host)
		{
			var title = BootToTitle(host);
			// The sign-in callback takes the id and key in one comma-separated string. An account
			// the server does not know makes the title offer the skip before any auth/login/.
			host.Game.Call("DataManager", "OnZalvanorLogin", "200001,new-key");
			host.Game.Tap("Title");
			host.Game.Wait(1f);
			Assert.Equal("200001", host.Request("auth/zalvanor_login/")["zalvanor_id"]);
			Assert.True(((GameObject)Util.Get(title, "skipConfirmDialog")).activeSelf);
			// The flag is still false here; only the skip dialog marks the account as new.
			Assert.False(DataManager.instance.isNewAccount);
			Assert.DoesNotContain("auth/login/", host.Urls);
			return title;
		}

		/// <summary>A new account that skips the tutorial: the title asks for a name over itself.</summary>
		static TutorialNickname OpenNameEntry(Host host)
		{
			SignInAsNew(host).OnSkipConfirm(Util.Button("OKBtn"));
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.TutorialNickname)));
			host.Game.Wait(0.5f);
			return Util.Find<TutorialNickname>();
		}

		[Fact]
		public void NewAccountThatDoesNotSkipGoesToTheTutorial()
		{
			using var host = new Host();
			// Cancel goes to the tutorial. It logs in with the new account's id and starts at
			// phase 1.
			SignInAsNew(host).OnSkipConfirm(Util.Button("CancelBtn"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Tutorial));
			Assert.Equal("200001", host.Request("auth/login/")["acc"]);
			Assert.Equal(Tutorial.PHASE.PHASE_1, ProtocolManager.instance.tutorial);
		}

		static void Enter(TutorialNickname entry, string name)
		{
			((UIInputEx)Util.Get(entry, "nickname")).value = name;
			entry.OnClickDone();
		}

		[Fact]
		public void NewAccountEntersANameAndReachesMyPage()
		{
			using var host = new Host();
			var entry = OpenNameEntry(host);
			Enter(entry, "Rin");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
			Assert.Equal("Rin", host.Request("tutorial/username/")["name"]);
			Assert.Contains("tutorial/done/", host.Urls);
			Assert.Equal("Rin", DataManager.instance.userName);
			Assert.Equal(Tutorial.PHASE.DONE, ProtocolManager.instance.tutorial);
			Assert.DoesNotContain(SceneId.TutorialNickname, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void EmptyBannedOrLongNamesAreRefusedBeforeAnyRequest()
		{
			using var host = new Host();
			var entry = OpenNameEntry(host);
			// An empty name is caught locally. The warning clears itself within three seconds.
			Enter(entry, "");
			Assert.True(((TweenAlpha)Util.Get(entry, "warning")).gameObject.activeSelf);
			Assert.Equal(Localization.Get("TTRL_NOT_INPUT_NAME"), ((UILabel)Util.Get(entry, "warnLabel")).text);
			host.Game.Wait(3f);
			Assert.False((bool)Util.Get(entry, "isWarn"));

			Enter(entry, "xbadwordx");
			Assert.Equal(Localization.Get("CMN_CANT_SET_NG_WORD"), Alert.cautionDesc);
			// "Rinnosuke", nine letters, is over the name limit, while "Rin" passes.
			Enter(entry, "Rinnosuke");
			Assert.Equal(Localization.Get("CMN_USERNAME_WITHIN"), Alert.cautionDesc);
			host.Game.Wait(1f);
			Assert.Contains(SceneId.Alert, SceneManager.instance.sceneIds);
			// None of the refused names reached the server.
			Assert.DoesNotContain("tutorial/username/", host.Urls);
		}

		[Fact]
		public void ANameTheServerRefusesKeepsTheEntryOpen()
		{
			using var host = new Host();
			// A status of "ng" from the server gives the same NG word caution as the local check,
			// and the entry stays open without tutorial/done/.
			host.Server.Replies["tutorial/username/"] = new Dictionary<string, object> { { "status", "ng" } };
			var entry = OpenNameEntry(host);
			Enter(entry, "Rin");
			host.Game.Wait(1f);
			Assert.Equal(Localization.Get("CMN_CANT_SET_NG_WORD"), Alert.cautionDesc);
			Assert.Contains(SceneId.TutorialNickname, SceneManager.instance.sceneIds);
			Assert.DoesNotContain("tutorial/done/", host.Urls);
		}
	}
}
