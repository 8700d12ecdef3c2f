/*
 * Drives the share event screens on a logged-in host. Open enters the event from My Page. Tab
 * switches the event panel by passing the tab's number as the button's name. OpenBattle goes to
 * the guild tab and opens the battle entry of a shared enemy found by name. Each step ends with a
 * fixed game wait so the labels are filled from the reply before they are read. Tests set a status
 * 1 reply to check that sharing and battle handle a refusal.
 */
using System.Collections.Generic;
using System.Linq;
using ShareEvent;
using Xunit;

namespace Game.Tests
{
	/// <summary>The share event: its enemies, their detail, the guild's shared enemies, entry, battle and sharing.</summary>
	public class ShareEventTests
	{
		/// <summary>Logs in and opens the event from My Page's share event panel.</summary>
		static Host Open()
		{
			var host = Util.LogIn();
			host.Game.Call("MyPageShareEventInfo", "OnPressShareEvent");
			// The wait covers only the scene switch; the following second of game time lets the
			// event data arrive.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShareEvent));
			host.Game.Wait(1);
			return host;
		}

		static void Tab(Host host, ShareEventPanel.CONTENT tab)
		{
			Util.Find<ShareEvent.ShareEvent>().OnPressTab(Util.Button(((int)tab).ToString()));
			host.Game.Wait(1);
		}

		/// <summary>Opens the guild tab and the battle of the shared enemy of that name.</summary>
		static void OpenBattle(Host host, string enemy)
		{
			Tab(host, ShareEventPanel.CONTENT.GUILD);
			// First throws if no shared enemy has that name, which fails the test at once.
			UnityEngine.Object.FindObjectsOfType<GuildShareItem>().First(i => i.data != null && i.data.name == enemy).OnPressButton();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShareEventBattle));
			host.Game.Wait(1);
		}

		static void StartBattle(Host host)
		{
			// The first call opens the party selection and the second sends the battle request;
			// each wait gives its step time to finish.
			host.Game.Call("ShareEventBattle", "OnPressBattle");
			host.Game.Wait(0.5f);
			host.Game.Call("ShareEventBattle", "OnPressBattleStart");
			host.Game.Wait(1);
		}

		[Fact]
		public void TopShowsTheEventInfo()
		{
			using var host = Open();
			Assert.Contains("share/", host.Urls);
			Assert.Equal("CMN_EVENT_INFO", Util.Label("titleLabel"));
			Assert.Equal("2", Util.Text(host, "guildShareBadge/label"));
			// The event id comes from the "share/" reply.
			Assert.Equal(31, Util.Find<ShareEvent.ShareEvent>().eventData.info.evid);
		}

		[Fact]
		public void ListShowsTheEnemiesThreeARowAndTheirDetail()
		{
			using var host = Open();
			Tab(host, ShareEventPanel.CONTENT.LIST);
			// The first row holds the first three enemies in reply order.
			var row = Util.Find<EnemyListItem>("itemPrefab(Clone)");
			Assert.Equal(new[] { "Slime", "Goblin", "Stone Golem" }, row.data.Select(e => e.name));
			// The button's name selects the enemy within the row; here it leads to the detail of
			// seid 5002.
			row.OnPressButton(Util.Button("1"));
			host.Game.Wait(1);
			Assert.Equal("5002", host.Request("share/detail/")["seid"]);
			Assert.Equal("Thief of the Hills", Util.Text(host, "detailPopup/titleLabel"));
			// Battles are own and shared wins and losses: 1+0+5+3; wins 1+5.
			Assert.Equal("9", Util.Label("battleCount"));
			Assert.Equal("6", Util.Label("winCount"));
			Assert.Equal(new[] { "3/5", "1/1" }, Util.Labels("countLabel"));
			Assert.Equal(new[] { "Hill Road", "Bandit Camp" }, Util.Texts(host, "questItemPrefab(Clone)/label"));
			// Drops: sharers' only, then the finder's, then everyone's.
			Assert.Equal(new[] { "Stamina Potion", "Silver Ring", "Gold Key" }, Util.Texts(host, "dropIcon/name"));
		}

		[Fact]
		public void GuildListsTheSharedEnemiesAndMarksTheOwnOne()
		{
			using var host = Open();
			Tab(host, ShareEventPanel.CONTENT.GUILD);
			// Opening the guild tab requests "share/" a second time.
			Assert.Equal(2, host.Urls.Count(u => u == "share/"));
			var items = UnityEngine.Object.FindObjectsOfType<GuildShareItem>().Where(i => i.data != null).ToArray();
			Assert.Equal(new[] { "Goblin", "Stone Golem" }, items.Select(i => i.data.name));
			// The enemy the player found gets the blue window sprite; the other finder's enemy
			// gets the plain one.
			Assert.Equal(new[] { "black_window_02_blue", "black_window" }, items.Select(i => i.transform.Find("bgSprite").GetComponent<UISprite>().spriteName));
			Assert.Equal(new[] { "Player One", "Sora" }, Util.Labels("finderName"));
		}

		[Fact]
		public void EntryOfTheOwnEnemyOffersSharing()
		{
			using var host = Open();
			OpenBattle(host, "Goblin");
			// Entering a shared enemy's battle screen sends "share/entry/".
			Assert.Contains("share/entry/", host.Urls);
			Assert.Equal("Thief of the Hills", Util.Label("titleLabel"));
			Assert.Equal("It stole the guild's supplies.", Util.Label("infoLabel"));
			Assert.Equal("ESHARE_GUILD_SHARE", Util.Label("shareButtonLabel"));
			// Two shares remain before any is made.
			Assert.Equal("2", Util.Label("remainLabel"));
		}

		[Fact]
		public void EntryOfAnotherFindersEnemyHasNoSharing()
		{
			using var host = Open();
			OpenBattle(host, "Stone Golem");
			// For another finder's enemy the share button and the remain panel are not created at
			// all, so each Find returns null.
			Assert.Null(Util.Find<Commons.LongTap>("shareButton"));
			Assert.Null(Util.Find<UnityEngine.Transform>("remainPanel"));
		}

		[Fact]
		public void SharingSendsTheEnemyAndCountsDown()
		{
			using var host = Open();
			OpenBattle(host, "Goblin");
			host.Game.Call("ShareEventBattle", "OnPressShare");
			host.Game.Wait(1);
			var sent = host.Request("share/share/");
			Assert.Equal("5002", sent["seid"]);
			// Sharing lowers the remaining count from 2 to 1, switches the label to the finished
			// key and disables the button.
			Assert.Equal("1", sent["index"]);
			Assert.Equal("1", Util.Label("remainLabel"));
			Assert.Equal("ESHARE_GUILD_SHARE_FINISH", Util.Label("shareButtonLabel"));
			Assert.False(Util.Find<Commons.LongTap>("shareButton").isEnabled);
		}

		[Fact]
		public void RefusedSharingTellsSoAndKeepsTheButton()
		{
			using var host = Open();
			OpenBattle(host, "Goblin");
			// A status of 1 refuses the share: an error message shows, and the count and the
			// button stay as they were.
			host.Server.Replies["share/share/"] = new Dictionary<string, object> { { "status", 1 } };
			host.Game.Call("ShareEventBattle", "OnPressShare");
			host.Game.Wait(1);
			Assert.Equal("ESHARE_GUILD_SHARE_ERROR", Util.Label("messageLabel"));
			Assert.Equal("2", Util.Label("remainLabel"));
			Assert.True(Util.Find<Commons.LongTap>("shareButton").isEnabled);
		}

		[Fact]
		public void BattleWithThePartyShowsTheBonus()
		{
			using var host = Open();
			OpenBattle(host, "Goblin");
			host.Game.Call("ShareEventBattle", "OnPressBattle");
			host.Game.Wait(0.5f);
			// The pid is read after the party selection opens and before the start, and it must
			// equal the pid sent.
			int pid = Util.Find<Commons.PartySelector>().GetCurrentPartyData().pid;
			host.Game.Call("ShareEventBattle", "OnPressBattleStart");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle));
			var sent = host.Request("share/battle/");
			Assert.Equal(pid.ToString(), sent["pid"]);
			Assert.Equal("5002", sent["seid"]);
			// The result popup is filled after the scene switch, so the test waits for its item
			// name to appear.
			Assert.True(host.WaitFor(() => Util.Text(host, "resultPopup/icon/name") != null));
			Assert.Equal("Gacha Ticket", Util.Text(host, "resultPopup/icon/name"));
		}

		[Fact]
		public void EnemyGoneAwayReturnsToTheGuildTab()
		{
			using var host = Open();
			OpenBattle(host, "Goblin");
			// With a status 1 battle reply no battle starts. Closing the message then leads back
			// to the event on its guild tab.
			host.Server.Replies["share/battle/"] = new Dictionary<string, object> { { "status", 1 } };
			StartBattle(host);
			Assert.Equal("ESHARE_ESCAPE_FORMAT", Util.Label("messageLabel"));
			Assert.NotEqual(SceneId.Battle, host.Game.CurrentScene);
			Util.Find<UIPopup>("messagePopup").Close(null);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.ShareEvent));
			host.Game.Wait(1);
			Assert.Equal("ESHARE_GUILD_SHARE", Util.Label("titleLabel"));
		}
	}
}
