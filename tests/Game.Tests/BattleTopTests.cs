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
			host.Game.Call("BattleTop", "OnPressGuildBattle");
			Util.Open(host, SceneId.GuildBattle);
			Assert.Contains("guildbattle/entry/", host.Urls);
		}
	}
}
