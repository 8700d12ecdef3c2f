/*
 * Boots the game against a fake server and checks the login chain: a title tap sends
 * auth/version/, auth/zalvanor_login/ and auth/login/ in that order, then My Page loads. A failing
 * version check stops the chain at its first request and leaves the game on the title.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start: boot, the sign-in, the login chain and My Page.</summary>
	public class StartTests
	{
		[Fact]
		public void TapOnTitleLogsInAndOpensMyPage()
		{
			using var host = Util.LogIn();
			// GetRange(0, 3) checks only the first three requests; home/ is checked separately.
			Assert.Equal(new[] { "auth/version/", "auth/zalvanor_login/", "auth/login/" }, host.Urls.GetRange(0, 3));
			Assert.Equal("100001", host.Request("auth/zalvanor_login/")["zalvanor_id"]);
			Assert.Equal("local-key", host.Request("auth/login/")["token"]);
			Assert.True(ProtocolManager.instance.isLoggedIn);
			Assert.Equal("Player One", DataManager.instance.GetUserName());
			Assert.Contains("home/", host.Urls);
		}

		[Fact]
		public void VersionErrorStopsTheLogin()
		{
			using var host = new Host();
			host.Server.Replies["auth/version/"] = new Dictionary<string, object> { { "status", 3 } };
			host.Game.Boot();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title));
			// Two taps with a pause between them: neither gets past auth/version/, and the
			// protocol is left disabled.
			host.Game.Tap("Title");
			host.Game.Wait(0.5f);
			host.Game.Tap("Title");
			host.Game.Wait(3f);
			Assert.Equal(new[] { "auth/version/" }, host.Urls);
			Assert.False(ProtocolManager.instance.isLoggedIn);
			Assert.True(ProtocolManager.instance.IsDisabled());
			Assert.Equal(SceneId.Title, host.Game.CurrentScene);
		}
	}
}
