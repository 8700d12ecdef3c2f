using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The battle tab: the footer's battle button opens it, its buttons open the battle scenes,
	/// and the colosseum and the multi battle return to it.</summary>
	public class BattleTopTests
	{
		/// <summary>Logs in and opens the battle tab with the footer's battle button.</summary>
		internal static Host Open()
		{
			return Start(host =>
			{
				host.LogIn();
				host.Game.Call("Footer", "OnPressBattle");
				Util.Open(host, SceneId.BattleTop);
			});
		}

		[Fact]
		public void EachButtonOpensItsScene()
		{
			using var host = Open();
			var expected = new[] {
				("OnPressColosseum", SceneId.Colosseum, "colosseum/top/"), ("OnPressMultiBattle", SceneId.MultiBattle, "multibattle/"),
				("OnPressFreeBattle", SceneId.FreeBattle, "freebattle/"), ("OnPressGuildBattle", SceneId.GuildBattle, "guildbattle/entry/"),
			};
			foreach (var (method, scene, url) in expected)
			{
				host.Game.Call("BattleTop", method);
				Util.Open(host, scene);
				Assert.Contains(url, host.Urls);
				host.Game.Call("Footer", "OnPressBattle");
				Util.Open(host, SceneId.BattleTop);
			}
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void TheColosseumAndTheMultiBattleReturnHere()
		{
			using var host = Open();
			host.Game.Call("BattleTop", "OnPressColosseum");
			Util.Open(host, SceneId.Colosseum);
			host.Game.Call("Colosseum", "OnClickReturn");
			Util.Open(host, SceneId.BattleTop);
			host.Game.Call("BattleTop", "OnPressMultiBattle");
			Util.Open(host, SceneId.MultiBattle);
			host.Game.Call("MultiBattle", "OnPressReturn");
			Util.Open(host, SceneId.BattleTop);
		}
	}
}
