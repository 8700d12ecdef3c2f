/*
 * Drives the game into its Alert and ErrorDialog scenes by replacing the server's reply to a
 * request, then checks the labels, the views shown and the scene stack that follow. xUnit builds a
 * new instance of the class for each test, so every test gets its own Host and disposes it through
 * Dispose. Most tests log in and then tap the shop's help button, whose announce/url/ request
 * receives a reply made by Reply: a header dictionary carrying the status, plus any top-level
 * fields. The constructor gives Localization a small CSV, so the tests can compare label texts
 * exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The Alert scene: server errors, session timeout, maintenance, retry, confirm and cancel replies, cautions.</summary>
	public class AlertTests : IDisposable
	{
		readonly Host host = new Host();

		public AlertTests()
		{
			// The texts the alert words its views with, as the game's localization file holds them.
			var csv = "KEY,English\n" +
				"ALERT_APPLICATION_ERROR,Application error\n" +
				"ALERT_UNEXPECTED_ERROR,Unexpected error\n" +
				"ALERT_ERRORCODE_FORMAT,Error code: {0}\n" +
				"CMN_PERIOD_FORMAT,{0} - {1}\n" +
				"CMN_BATTLE_LOCK,Battles open{0}at level 5\n";
			// Every load Localization makes gets the same CSV bytes, whatever it asks for. The
			// game fills the placeholders itself: ALERT_ERRORCODE_FORMAT with E4012 gives "Error
			// code: E4012", and CMN_PERIOD_FORMAT joins the start and end times with " - ".
			Localization.loadFunction = _ => Encoding.UTF8.GetBytes(csv);
		}

		public void Dispose()
		{
			// Localization is static, so the loader is cleared before the host goes; otherwise
			// this class's CSV would stay set after the test.
			Localization.loadFunction = null;
			host.Dispose();
		}


		/// <summary>
		/// Each (key, value) pair becomes a top-level field, and the header goes under "header". A
		/// duplicate key in fields makes ToDictionary throw, and a field named "header" is
		/// overwritten. For example, Reply(h, ("title", "Not now")) gives { title: "Not now",
		/// header: h }.
		/// </summary>
		static Dictionary<string, object> Reply(Dictionary<string, object> header, params (string key, object value)[] fields)
		{
			var reply = fields.ToDictionary(f => f.key, f => f.value);
			reply["header"] = header;
			return reply;
		}

		/// <summary>Opens the help page of the shop: its request (announce/url/) gets the reply set.</summary>
		void OpenHelp()
		{
			// A new button on a new GameObject for every call, so calling this again opens help
			// again. Each tap sends announce/url/, the request whose reply the tests replace.
			var help = new GameObject("HelpButton").AddComponent<HelpButton>();
			help.helpID = HelpButton.HelpId.SHOP;
			help.OnTap();
		}

		/// <summary>
		/// Steps frames for up to WaitFor's default of 10 seconds. It is false if the Alert scene
		/// never becomes current with its main view shown, and callers assert that it is true.
		/// </summary>
		bool AlertShown() { return host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert && Shown("Alert/main")); }

		[Fact]
		public void ServerErrorShowsItsCodeAndGoesBackToTheTitle()
		{
			host.LogIn();
			// Status "1" with an error code and a description. The test expects the error-code
			// view and noRetry, the loading indicator hidden, and the protocol manager disabled
			// until the title is passed again.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> {
				{ "status", "1" }, { "errorcode", "E4012" }, { "errordesc", "The page could not be found." } });
			OpenHelp();
			Assert.True(AlertShown());
			Assert.True(Shown("Alert/errorCodeView"));
			Assert.Equal("Application error", Label("Alert/errorTitle"));
			Assert.Equal("Error code: E4012", Label("Alert/errorCodeLabel"));
			Assert.Equal("The page could not be found.", Label("Alert/errorDescLabel"));
			Assert.True(Shown("Alert/noRetry"));
			Assert.False(Shown("Alert/retryable"));
			Assert.False(SceneManager.instance.isLoadingActive);
			Assert.True(ProtocolManager.instance.IsDisabled());

			host.Game.Call("Alert", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
			// Removing the reply lets the next login get the server's normal data. Reaching My
			// Page again is what the last assertion checks for the protocol manager being enabled
			// once more.
			host.Server.Replies.Remove("announce/url/");
			host.Game.Tap("Title");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.MyPage));
			Assert.False(ProtocolManager.instance.IsDisabled());
		}

		[Fact]
		public void SessionTimeoutOffersOnlyTheWayBackToTheTitle()
		{
			host.LogIn();
			// Status "2" alone selects the session-timeout view. Going home must also leave no
			// CommonWebView on the scene stack.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> { { "status", "2" } });
			OpenHelp();
			Assert.True(AlertShown());
			Assert.True(Shown("Alert/sessionTimeoutView"));
			Assert.False(Shown("Alert/errorCodeView"));
			Assert.False(Shown("Alert/retryable"));
			host.Game.Call("Alert", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
			Assert.DoesNotContain(SceneId.CommonWebView, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void MaintenanceShowsTheServersTitleAndPeriod()
		{
			host.LogIn();
			// mainte_start and mainte_end are arrays of year, month, day, hour and minute. With
			// mainte_notime_flg 0, they are formatted as zero-padded dates and times and joined by
			// CMN_PERIOD_FORMAT in the time label.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> {
				{ "status", "100" }, { "mainte_title", "Scheduled maintenance" }, { "mainte_desc", "New quests are on the way." },
				{ "mainte_notime_flg", 0 }, { "mainte_start", new object[] { 2024, 5, 1, 10, 0 } }, { "mainte_end", new object[] { 2024, 5, 1, 12, 30 } } });
			OpenHelp();
			Assert.True(AlertShown());
			Assert.True(Shown("Alert/maintenaunceView"));
			Assert.Equal("Scheduled maintenance", Label("Alert/mainteTitleLabel"));
			Assert.Equal("2024/05/01 10:00 - 2024/05/01 12:30", Label("Alert/mainteTimeLabel"));
			Assert.Equal("New quests are on the way.", Label("Alert/mainteDescLabel"));
			Assert.False(Shown("Alert/mainteNoTimeLabel"));
			Assert.False(Shown("Alert/retryable"));
			host.Game.Call("Alert", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
		}

		[Fact]
		public void MaintenanceWithoutTheTimeFlagShowsOnlyTheText()
		{
			host.LogIn();
			// This reply has no mainte_notime_flg and no mainte_end. The description then goes to
			// mainteNoTimeLabel, and the time label stays hidden.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> {
				{ "status", "100" }, { "mainte_title", "Emergency maintenance" }, { "mainte_desc", "Back soon." },
				{ "mainte_start", new object[] { 2024, 5, 1, 10, 0 } } });
			OpenHelp();
			Assert.True(AlertShown());
			Assert.Equal("Back soon.", Label("Alert/mainteNoTimeLabel"));
			Assert.False(Shown("Alert/mainteTimeLabel"));
		}

		[Fact]
		public void TimedOutRequestIsRetriedWithItsLoadingBack()
		{
			host.LogIn();
			// The answer comes later than the time the game allows.
			ProtocolManager.instance.requestTimeout = -1;
			OpenHelp();
			Assert.True(AlertShown());
			Assert.True(Shown("Alert/requestTimeoutView"));
			Assert.True(Shown("Alert/retryable"));
			Assert.False(Shown("Alert/noRetry"));
			Assert.False(SceneManager.instance.isLoadingActive);
			Assert.False(ProtocolManager.instance.IsDisabled());

			// Put back before the retry so that the retried request can be answered in time.
			ProtocolManager.instance.requestTimeout = 60;
			host.Game.Call("Alert", "OnPressRetry");
			// The loading indicator is back as soon as Retry is pressed, before the retried
			// request answers.
			Assert.True(SceneManager.instance.isLoadingActive);
			Assert.True(host.WaitFor(() => !SceneManager.instance.isLoadingActive));
			// The news after the login, the help page and its retry.
			Assert.Equal(3, host.Urls.Count(u => u == "announce/url/"));
			Assert.Equal("Help", Label("CommonWebView/titleLabel"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CommonWebView));
		}

		[Fact]
		public void ConfirmReplyIsSentAgainWithTheConfirmFlag()
		{
			host.LogIn();
			// Status "9" turns the reply into a confirm dialog. The dialog's title, message and
			// button texts come from the top-level fields, and the request that got this reply
			// carried no _confirm_ field.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> { { "status", "9" } },
				("title", "Open the page?"), ("msg", "It leaves the game."), ("oktxt", "Open"), ("notxt", "Stay"));
			OpenHelp();
			Assert.True(AlertShown());
			Assert.Equal("Open the page?", Label("Alert/confirmTitle"));
			Assert.Equal("It leaves the game.", Label("Alert/confirmMessage"));
			Assert.Equal("Open", Label("Alert/confirmOKLabel"));
			Assert.Equal("Stay", Label("Alert/confirmCancelLabel"));
			Assert.False(ProtocolManager.instance.IsDisabled());
			Assert.False(host.Request("announce/url/").ContainsKey("_confirm_"));

			// Removed before OK so that the resent request gets the normal reply and the help page
			// can open. The resent request is the last announce/url/ and carries _confirm_ "1".
			host.Server.Replies.Remove("announce/url/");
			host.Game.Call("Alert", "OnConfirmOK");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CommonWebView && !SceneManager.instance.isLoadingActive));
			Assert.Equal("1", host.Request("announce/url/")["_confirm_"]);
			Assert.Equal("Help", Label("CommonWebView/titleLabel"));
		}

		[Fact]
		public void CancelReplyClosesTheScreensTheServerNames()
		{
			host.LogIn();
			// Status "8" with remv naming CommonWebView: closing removes that scene along with the
			// alert, and My Page stays underneath.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> { { "status", "8" } },
				("title", "Not now"), ("msg", "Help is being updated."), ("remv", (int)SceneId.CommonWebView));
			OpenHelp();
			Assert.True(AlertShown());
			Assert.Equal("Not now", Label("Alert/cancelTitle"));
			Assert.Equal("Help is being updated.", Label("Alert/cancelMessage"));
			host.Game.Call("Alert", "OnPressClose");
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.DoesNotContain(SceneId.CommonWebView, SceneManager.instance.sceneIds);
			Assert.Contains(SceneId.MyPage, SceneManager.instance.sceneIds);

			// With a next scene the game goes there instead; an empty message gets the fallback title.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> { { "status", "8" } },
				("title", "Not now"), ("next", (int)SceneId.Quest));
			OpenHelp();
			Assert.True(AlertShown());
			Assert.Equal("Unexpected error", Label("Alert/cancelTitle"));
			host.Game.Call("Alert", "OnPressHome");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Quest));

			// Closing an alert whose next scene is the one under it: the removal reaches that scene
			// first, and the screen takes taps again.
			host.Server.Replies["announce/url/"] = Reply(new Dictionary<string, object> { { "status", "8" } },
				("msg", "Help is being updated."), ("remv", (int)SceneId.Alert), ("next", (int)SceneId.CommonWebView));
			OpenHelp();
			Assert.True(AlertShown());
			host.Game.Wait(1);
			host.Game.Call("Alert", "OnPressClose");
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			host.Game.Wait(1);
			Assert.Equal(SceneId.CommonWebView, host.Game.CurrentScene);
			// At fetches SceneManager's block object. Its being inactive is how the test sees that
			// taps are no longer held back.
			Assert.False(At<GameObject>(SceneManager.instance, "block").activeSelf);
		}

		[Fact]
		public void CautionShowsItsTextAndRunsTheCloseCallbackOnce()
		{
			host.LogIn();
			int closed = 0;
			// The callback counts its runs. After closing, the test expects exactly one run, the
			// callback cleared to null and cautionDesc reset to empty.
			Alert.onCloseCaution = () => closed++;
			host.Game.Call("Footer", "OnPressBattleLock");
			Assert.True(AlertShown());
			Assert.True(Shown("Alert/caution"));
			// CMN_BATTLE_LOCK's {0} is filled with Environment.NewLine, and the whole text is
			// wrapped in the bracket tags shown.
			Assert.Equal("[4C1D00]Battles open" + Environment.NewLine + "at level 5[-]", Label("Alert/cautionDescLabel"));
			Assert.False(Shown("Alert/noRetry"));
			Assert.False(Shown("Alert/retryable"));
			host.Game.Call("Alert", "OnPressClose");
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.Equal(1, closed);
			Assert.Null(Alert.onCloseCaution);
			Assert.Equal(string.Empty, Alert.cautionDesc);
		}

		[Fact]
		public void CacheUpdateConfirmGoesBackToTheTitleOnlyOnYes()
		{
			host.LogIn();
			// The confirm popup is MypageSubMenu's cacheUpdatePopup field. Hide is passed
			// GameObjects named "no" and "yes" as the pressed button: "no" only closes the popup,
			// while "yes" leads back to the title.
			var menu = UnityEngine.Object.FindObjectOfType<MypageSubMenu>();
			var popup = Field<UIPopup>(menu, "cacheUpdatePopup");
			menu.OnPressSubMenu(new GameObject("CacheUpdate"));
			Assert.True(popup.gameObject.activeSelf);
			popup.Hide(new GameObject("no"));
			// One second of frames before the check, so the popup has time to close.
			host.Game.Wait(1f);
			Assert.False(popup.gameObject.activeSelf);
			Assert.NotEqual(SceneId.Title, host.Game.CurrentScene);

			menu.OnPressSubMenu(new GameObject("CacheUpdate"));
			popup.Hide(new GameObject("yes"));
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
		}

		[Fact]
		public void FreeChargeItemIsRefusedInTheErrorDialog()
		{
			host.LogIn();
			// The one shop item has a trade_price of 0. The test expects the game to refuse it
			// itself: the ErrorDialog opens with code 2005 and no noRetry-free way on, and
			// shop/stone/check/ is never requested.
			host.Server.Replies["shop/stone/"] = new Dictionary<string, object> {
				{ "products", new object[] { "gem_60" } },
				{ "shopdata", new object[] { new Dictionary<string, object> {
					{ "shop_id", "309" }, { "product_id", "gem_free" }, { "name", "Free Gems" }, { "trade_price", 0 }, { "is_ticket", 0 },
					{ "icondata", new Dictionary<string, object> { { "category", 4 }, { "mid", 0 }, { "num", 60 }, { "name", "Gem" } } } } } } };
			// The header's plus button opens the charge popup. The wait also covers the loading
			// indicator going away, so that the lineup item exists before it is tapped.
			SceneManager.instance.GetHeader().OnTapPlusBtn();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShopChargePopup && !SceneManager.instance.isLoadingActive));
			UnityEngine.Object.FindObjectOfType<ShopLineupItem>().OnTapBuyButton();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ErrorDialog && Shown("ErrorDialog/main")));
			Assert.DoesNotContain("shop/stone/check/", host.Urls);
			Assert.True(Shown("ErrorDialog/errorCodeView"));
			Assert.Equal("Unexpected error", Label("ErrorDialog/errorTitle"));
			Assert.Equal("Error code: 2005", Label("ErrorDialog/errorCodeLabel"));
			Assert.True(Shown("ErrorDialog/noRetry"));
		}
	}
}
