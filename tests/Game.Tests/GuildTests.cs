/*
 * Drives the guild screens through a logged-in game, setting server replies per test and checking
 * the URLs and parameters sent and the texts shown. Home presses My Page's guild menu and, with
 * the default guild/ reply, lands in the guild home. Entry first replaces the guild/ reply with
 * NoGuild's, so the same press lands in the entry screen with its search list. GuildPopup reaches
 * another player's profile through the friend list. Its guild popup offers invite, approval or
 * removal depending on that player. Failure tests set their replies before the action they check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Social;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>
	/// The guild: the entry screen My Page opens (the player's guild state; for one without a guild its
	/// search, a guild's detail, applying to it), the guild actions of another player's profile
	/// (invite, approve, remove, bookmark), and the guild home a guild member goes on to, with its
	/// members, chat, events, tournament rewards and disbanding.
	/// </summary>
	public class GuildTests
	{
		/// <summary>The guild state of a player without a guild, scouted by two guilds.</summary>
		static Dictionary<string, object> NoGuild() { return Map(("status", 0), ("scoutcnt", 2)); }

		/// <summary>The guild home My Page's guild button leads a guild member to, once its chat log is shown.</summary>
		internal static GuildHome Home(Host host)
		{
			// Which scene follows this press depends on the guild/ reply; for a guild member it is
			// the guild home.
			host.Game.Call("MyPage", "OnPressMenu", "Guild");
			Open(host, SceneId.GuildHome);
			var home = Find<GuildHome>();
			Assert.True(host.WaitFor(() => ((GameObject)Get(home, "main")).activeSelf), "guild home; errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(0.5f);
			return home;
		}

		static List<string> TopMessages(GuildHome home)
		{
			// Only active topMessages count, each read as "name: message" in slot order. The list
			// is empty when the chat log has no messages.
			return home.topMessages.Where(m => m.gameObject.activeSelf).Select(m => Text(m, "nameLabel") + ": " + Text(m, "msgLabel")).ToList();
		}

		/// <summary>A friend's profile, opened from the friend list, and its guild button's popup.</summary>
		static PopupGuildConfirm GuildPopup(Host host, string friend)
		{
			SubMenu(host, "Friend");
			Wait<FriendListItem>(host);
			Row<FriendListItem>(friend).OnDetail();
			// The guild button is pressed only after the profile's mainPanel is active.
			var profile = Wait<CharacterProfile>(host, p => ((GameObject)Get(p, "mainPanel")).activeSelf);
			profile.OnPressGuild();
			return Find<PopupGuildConfirm>();
		}

		static PopupMessageDialog Dialog(PopupGuildConfirm popup) { return (PopupMessageDialog)Get(popup, "msgDialog"); }

		/// <summary>The entry screen My Page's guild button opens for a player without a guild, once its
		/// search rows are built.</summary>
		static GuildEntry Entry(Host host)
		{
			// Set before the press, so guild/ answers as a player without a guild with two scouts.
			host.Server.Replies["guild/"] = NoGuild();
			host.Game.Call("MyPage", "OnPressMenu", "Guild");
			Open(host, SceneId.GuildEntry);
			return Find<GuildEntry>();
		}

		/// <summary>The guild names of the search rows shown.</summary>
		static List<string> SearchRows()
		{
			// Empty while a guild's detail covers the list, as the detail test checks.
			return FindAll<GuildSearchList>().Select(r => Text(r, "_guild_name")).ToList();
		}

		/// <summary>A finger on the search row of that guild: its detail opens.</summary>
		static GuildPopupDetail TapGuild(string name)
		{
			// First throws if no row has that name. The row's LongTap onTap delegates are run as a
			// tap would run them.
			var row = FindAll<GuildSearchList>().First(r => Text(r, "_guild_name") == name);
			EventDelegate.Execute(row.GetComponent<Commons.LongTap>().onTap);
			return Find<GuildPopupDetail>();
		}

		// ---- the jobs ----

		[Fact]
		public void TheEntryScreenListsTheGuildsFoundAndShowsOnesDetail()
		{
			using var host = LogIn();
			var entry = Entry(host);
			// Entering sends guild/ and then guild/search/, and no other guild/ URL.
			Assert.Equal(new[] { "guild/", "guild/search/" }, host.Urls.Where(u => u.StartsWith("guild/")));
			// scoutNum reads 2, the scoutcnt in NoGuild's reply.
			Assert.Equal("2", Text(Get(entry, "scoutNum"), "_label"));
			Assert.Equal(new[] { "Dawn Lancers", "Quiet Harbor", "Iron Wolves" }, SearchRows());
			var detail = TapGuild("Quiet Harbor");
			// Opening a detail empties the search rows, and Cancel brings all three back.
			Assert.Empty(SearchRows());
			Assert.Equal("7", Text(detail, "guildLevel"));
			Assert.Equal("Yui", Text(detail, "masterName"));
			Assert.Equal("GLD_POLICY_CHAT_QUIET_OK", Text(detail, "policyChat"));
			detail.OnClickCancel();
			Assert.Equal(3, SearchRows().Count);
		}

		[Fact]
		public void ApplyingToAGuildSendsItsIdAndTakesItOffTheList()
		{
			using var host = LogIn();
			Entry(host);
			var detail = TapGuild("Quiet Harbor");
			detail.OnClickEntry();
			host.Game.Wait(1f);
			// Applying to Quiet Harbor sends its gid, 502.
			Assert.Equal("502", host.Request("guild/apply/")["gid"]);
			var dialog = (GuildMessageDialog)Get(detail, "msgDialog");
			Assert.Equal("GLD_APPLIED", dialog.labelMessage.text);
			// OK on the GLD_APPLIED dialog closes the detail and drops that guild, leaving two
			// rows; ARefusedApplicationKeepsTheGuildListed keeps three.
			dialog.OnTapOk();
			host.Game.Wait(0.1f);
			Assert.False(detail.gameObject.activeSelf);
			Assert.Equal(new[] { "Dawn Lancers", "Iron Wolves" }, SearchRows());
		}

		[Fact]
		public void InvitingAPlayerSendsTheInviteAndRefreshesTheProfile()
		{
			using var host = LogIn();
			var popup = GuildPopup(host, "Kaito");
			// For Kaito the popup asks GLD_SOLICITATION and shows the bookmark sprite, with favHp
			// 1500.
			Assert.Equal("GLD_SOLICITATION", Text(popup, "labelMsg"));
			Assert.True(((UISprite)Get(popup, "spriteBookmark")).gameObject.activeSelf);
			Assert.Equal("1500", Text(popup, "favHp"));
			popup.OnClickOk();
			host.Game.Wait(1f);
			var req = host.Request("guild/invite/");
			// uid 100002 is Kaito, and ctrl_flg 1 sends the invite;
			// CancellingAnInviteSendsFlagZero sends 0 to the same URL.
			Assert.Equal("100002", req["uid"]);
			Assert.Equal("1", req["ctrl_flg"]);
			Assert.Equal("GLD_INVITED", Dialog(popup).labelMessage.text);
			// Tapping the dialog closes the popup, and the profile is fetched a second time.
			Dialog(popup).OnTap();
			host.Game.Wait(1f);
			Assert.False(popup.gameObject.activeSelf);
			// The profile is asked for again after OK.
			Assert.Equal(2, Count(host, "home/profile/"));
		}

		[Fact]
		public void ApprovingAndRejectingAnApplicant()
		{
			using var host = LogIn();
			var popup = GuildPopup(host, "Mina");
			// Mina is an applicant, and her popup has no bookmark sprite.
			Assert.Equal("GLD_RECEIVE_APPLY_SUBSCRIPTION", Text(popup, "labelMsg"));
			Assert.False(((UISprite)Get(popup, "spriteBookmark")).gameObject.activeSelf);
			popup.OnClickOk();
			host.Game.Wait(1f);
			// OK approves with ctrl_flg 1. The dialog text is her name joined directly to the key.
			Assert.Equal("1", host.Request("guild/approval/")["ctrl_flg"]);
			Assert.Equal("MinaGLD_MEMBER_JOINED", Dialog(popup).labelMessage.text);
			// Cancel sends a second guild/approval/, and host.Request reads the latest one:
			// ctrl_flg 0 for uid 100003.
			popup.OnClickCancel();
			host.Game.Wait(1f);
			Assert.Equal("0", host.Request("guild/approval/")["ctrl_flg"]);
			Assert.Equal("100003", host.Request("guild/approval/")["uid"]);
			Assert.Equal("MinaGLD_MEMBER_DENY", Dialog(popup).labelMessage.text);
		}

		[Fact]
		public void RemovingAMember()
		{
			using var host = LogIn();
			var popup = GuildPopup(host, "Ryo");
			// Ryo is a member, so OK removes him.
			Assert.Equal("GLD_DROP_CONFIRM", Text(popup, "labelMsg"));
			popup.OnClickOk();
			host.Game.Wait(1f);
			Assert.Equal("100004", host.Request("guild/deletemember/")["uid"]);
			// The removal carries only the uid, with no ctrl_flg key.
			Assert.False(host.Request("guild/deletemember/").ContainsKey("ctrl_flg"));
			Assert.Equal("GLD_DROPPED", Dialog(popup).labelMessage.text);
		}

		[Fact]
		public void CancellingAnInviteSendsFlagZero()
		{
			using var host = LogIn();
			SubMenu(host, "Friend");
			Wait<FriendListItem>(host);
			// Switches the friend screen to its AppTab, where Sora's guild popup offers to cancel
			// the scout.
			GameObject.Find("Friend/AppTab").GetComponent<UIToggle>().value = true;
			Wait<FriendAppItem>(host);
			Row<FriendAppItem>("Sora").OnDetail();
			Wait<CharacterProfile>(host, p => ((GameObject)Get(p, "mainPanel")).activeSelf).OnPressGuild();
			var popup = Find<PopupGuildConfirm>();
			Assert.Equal("GLD_CANCEL_SCOUT_CONFIRM", Text(popup, "labelMsg"));
			popup.OnClickOk();
			host.Game.Wait(1f);
			Assert.Equal("0", host.Request("guild/invite/")["ctrl_flg"]);
			Assert.Equal("100005", host.Request("guild/invite/")["uid"]);
			Assert.Equal("GLD_CANCELED_SCOUT", Dialog(popup).labelMessage.text);
		}

		[Fact]
		public void BookmarkingAPlayer()
		{
			using var host = LogIn();
			var popup = GuildPopup(host, "Kaito");
			// Before the tap, the bookmark sprite's label reads GLD_ADD_FAVORITE.
			Assert.Equal("GLD_ADD_FAVORITE", ((UISprite)Get(popup, "spriteBookmark")).GetComponentInChildren<UILabel>().text);
			popup.OnClickBookmark();
			host.Game.Wait(1f);
			// ctrl_flg 1 adds Kaito, uid 100002, to the favorites.
			Assert.Equal("1", host.Request("guild/bookmark/")["ctrl_flg"]);
			Assert.Equal("100002", host.Request("guild/bookmark/")["uid"]);
			Assert.Equal("GLD_ADDED_FAVORITE", Dialog(popup).labelMessage.text);
		}

		[Fact]
		public void AGuildMemberGoesOnToTheGuildHomeWithTheLatestChatNewestFirst()
		{
			using var host = LogIn();
			var home = Home(host);
			// A member goes straight to the home, and guild/search/ is never requested.
			Assert.DoesNotContain("guild/search/", host.Urls);
			// The chat log is fetched for the player's guild, gid 501.
			Assert.Equal("501", host.Request("guild/chatlog/")["gid"]);
			// The one who left keeps a name; the player's own words come first.
			Assert.Equal(new[] { "Player One: On my way.", "Kaito: Let's take field 4!", "Ken: Good luck, everyone." }, TopMessages(home));
			Assert.True(((Commons.LongTap)Get(home, "eventButton")).gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AChatLogWithNoMessagesStillShowsTheHomeAndJoinsTheChat()
		{
			using var host = LogIn();
			// An empty chatlog reply still opens the home with no top messages, and the SocketIO
			// chat still connects.
			host.Server.Replies["guild/chatlog/"] = Map();
			var home = Home(host);
			Assert.Empty(TopMessages(home));
			Assert.True(Find<SocketIO.SocketIOComponent>().IsConnected);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void GuildMembersAreListedFromTheServer()
		{
			using var host = LogIn();
			var home = Home(host);
			home.OnClickGuildMember();
			// Gives 1.5 s for the member reply and the rows built from it.
			host.Game.Wait(1.5f);
			// type is converted before comparing with 0, because the parameter's stored type is
			// not fixed; the applicant list sends type 1.
			Assert.Equal(0, System.Convert.ToInt32(host.Request("guild/member/")["type"]));
			// Only rows under the object named grid count, so other GuildMemberUserInfo objects in
			// the scene are left out.
			var rows = FindAll<Guild.GuildMemberUserInfo>().Where(r => r.transform.parent.name == "grid").Select(r => r.Name).ToList();
			Assert.Equal(new[] { "Player One", "Kaito", "Aoi" }, rows);
		}

		[Fact]
		public void GuildChatSendsAndShowsTheMessage()
		{
			using var host = LogIn();
			var home = Home(host);
			host.Game.Tap("ChatButton");
			// chatPopup belongs to the home's chatRoom; the test fills its input and invokes
			// OnSend itself.
			var popup = Get(home.chatRoom, "chatPopup");
			Assert.Equal("GLD_GUILD_CHAT_1", Text(popup, "titleLabel"));
			((UIInputEx)Get(popup, "input")).value = "Field 4 is ours";
			Invoke(popup, "OnSend");
			host.Game.Wait(0.5f);
			// The sent message becomes the first top message.
			Assert.Equal("Player One: Field 4 is ours", TopMessages(home)[0]);
			// Chat rows are ordered by object name and empty ones dropped, giving the log oldest
			// first: Ken, Kaito, the player, then the new message.
			var rows = FindAll<MessageItem>().Where(m => m.gameObject.name.StartsWith("Row") && m.msg.text.Length > 0).OrderBy(m => m.gameObject.name).ToList();
			Assert.Equal(new[] { "Good luck, everyone.", "Let's take field 4!", "On my way.", "Field 4 is ours" }, rows.Select(r => r.msg.text));
			// rows[3], the player's own message, carries the master mark, and rows[1], Kaito's,
			// the sub-master mark.
			Assert.True(rows[3].masterMark.activeSelf);
			Assert.True(rows[1].subMasterMark.activeSelf);
		}

		[Fact]
		public void AnApplicantApprovedFromTheGuildMenuLeavesTheList()
		{
			using var host = LogIn();
			var home = Home(host);
			home.OnClickGuildMenu();
			host.Game.Call("GuildHomeMenu", "OnClickApplicant");
			host.Game.Wait(1f);
			// type 1 lists applicants, where the members list sends type 0.
			Assert.Equal("1", host.Request("guild/member/")["type"].ToString());
			var list = Find<GuildHomeMemberList>();
			// The rows are found again at each use, since approving changes the list.
			var rows = new System.Func<Guild.GuildMemberUserInfo[]>(() => FindAll<Guild.GuildMemberUserInfo>());
			Assert.Equal(new[] { "Rin", "Mei" }, rows().Select(r => Text(r, "nameLabel")));
			list.OnClickMember(rows()[0]);
			var approval = (GuildHomeApprovalConfirm)Get(list, "approvalConfirm");
			Assert.True(approval.gameObject.activeInHierarchy);
			approval.OnClickOk();
			host.Game.Wait(1f);
			// uid 100012 is Rin, the first applicant.
			Assert.Equal("100012", host.Request("guild/approval/")["uid"]);
			var dialog = (GuildMessageDialog)Get(approval, "msgDialog");
			Assert.True(dialog.gameObject.activeInHierarchy);
			Assert.Equal("RinGLD_MEMBER_JOINED", dialog.labelMessage.text);
			// The dialog's OK takes Rin off the list, leaving Mei alone.
			approval.OnClickDialogOk();
			host.Game.Wait(0.1f);
			Assert.Equal(new[] { "Mei" }, rows().Select(r => Text(r, "nameLabel")));
		}

		[Fact]
		public void DisbandingTheGuildGoesToTheEntryScreen()
		{
			using var host = LogIn();
			var home = Home(host);
			home.OnClickGuildMenu();
			// breakup is taken from the menu before OnClickBreakup opens it.
			var breakup = (GuildHomeBreakup)Get(Get(home, "guildHomeMenu"), "breakup");
			((GuildHomeMenu)Get(home, "guildHomeMenu")).OnClickBreakup();
			breakup.OnClickOk();
			host.Game.Wait(1f);
			Assert.Contains("guild/delete/", host.Urls);
			var dialog = (GuildMessageDialog)Get(breakup, "msgDialog");
			Assert.Equal("GLD_BROKE_UP", dialog.labelMessage.text);
			// The first guild/ after the disband answers a player without a guild.
			dialog.OnTapOk();
			// Waits for the entry scene after the dialog's OK; the search request shows the entry
			// loaded.
			Open(host, SceneId.GuildEntry);
			Assert.Contains("guild/search/", host.Urls);
		}

		[Fact]
		public void TheEventListShowsTheGuildsEventsAndOneOpensItsScene()
		{
			using var host = LogIn();
			var home = Home(host);
			home.OnClickEventButton();
			host.Game.Wait(1f);
			Assert.Contains("guild/event/", host.Urls);
			// Showing the event list hides the home's topContents.
			Assert.False(((GameObject)Get(home, "topContents")).activeSelf);
			var rows = FindAll<GuildEventItem>();
			// Four rows come back, with event ids 51, 31, 11 and 21 in that order.
			Assert.Equal(new[] { "51", "31", "11", "21" }, rows.Select(r => At<string>(r, "_data", "eventId")));
			// The last row has no bottom line; an event that is not open shows its button greyed.
			Assert.Equal(new[] { true, true, true, false }, rows.Select(r => ((GameObject)Get(r, "bottomLine")).activeSelf));
			// rows[3], event 21, is the one that is not open.
			Assert.False(((Commons.LongTap)Get(rows[3], "eventBtn")).isEnabled);
			// Event 31, the second row, opens the ShareEvent scene.
			rows[1].OnTapEvent();
			Open(host, SceneId.ShareEvent);
		}

		[Fact]
		public void TheTournamentRewardsAreShownAndReceived()
		{
			using var host = LogIn();
			var home = Home(host);
			var popup = (GuildTournamentRewardsPopup)Get(home, "tournamentRewardPopup");
			// The rewards popup is up as soon as the home shows, before any tap.
			Assert.True(popup.gameObject.activeSelf);
			var row = Find<GuildTournamentRankerPrefab>();
			Assert.Equal("Kaito", Text(row, "rankerName"));
			Assert.Equal("Wins 12", Text(row, "rankerPoint"));
			popup.OnClickReceiveButton();
			host.Game.Wait(1f);
			Assert.Contains("guild/tournamentreward/", host.Urls);
			// The received text is read from resultLabel inside recievedPopup.
			Assert.Equal("5 Stamina Potions were sent to your present box.", At<UILabel>(popup, "recievedPopup", "resultLabel").text);
		}

		// ---- the rules they rest on ----

		[Fact]
		public void ARefusedApplicationKeepsTheGuildListed()
		{
			using var host = LogIn();
			// appstatus 5 refuses the application: the dialog shows GLD_ERROR, and after OK all
			// three guilds stay listed.
			host.Server.Replies["guild/apply/"] = Map(("appstatus", 5));
			Entry(host);
			var detail = TapGuild("Iron Wolves");
			detail.OnClickEntry();
			host.Game.Wait(1f);
			var dialog = (GuildMessageDialog)Get(detail, "msgDialog");
			Assert.Equal("GLD_ERROR", dialog.labelMessage.text);
			dialog.OnTapOk();
			host.Game.Wait(0.1f);
			Assert.Equal(3, SearchRows().Count);
		}

		[Fact]
		public void NoGuildFoundSaysSoAndOkClosesThePopup()
		{
			using var host = LogIn();
			// An empty guilds array makes the search list show GLD_NOT_FOUND at once, and its OK
			// hides the entry's popup.
			host.Server.Replies["guild/search/"] = Map(("guilds", new object[0]));
			var entry = Entry(host);
			var list = Find<GuildPopupSearchList>();
			var dialog = (GuildMessageDialog)Get(list, "msgDialog");
			Assert.Equal("GLD_NOT_FOUND", dialog.labelMessage.text);
			dialog.OnTapOk();
			Assert.False(((GameObject)Get(entry, "popup")).activeSelf);
		}

		[Fact]
		public void ALockedGuildShowsTheServersMessage()
		{
			using var host = LogIn();
			// With guildlock locked at 1, the dialog shows the server's own message text instead
			// of a text key; invstatus here is 0.
			host.Server.Replies["guild/invite/"] = Map(("invstatus", 0), ("guildlock", Map(("locked", 1), ("message", "The guild is in battle."))));
			var popup = GuildPopup(host, "Kaito");
			popup.OnClickOk();
			host.Game.Wait(1f);
			Assert.Equal("The guild is in battle.", Dialog(popup).labelMessage.text);
		}

		[Theory]
		[InlineData(2, "GLD_INVITE_ALREADY")]
		[InlineData(6, "GLD_CANT_INVITE_MEMBER_MAX")]
		[InlineData(8, "GLD_USER_NOT_FOUND")]
		[InlineData(99, "GLD_ERROR")]
		public void AnInviteRefusedSaysWhy(int invstatus, string text)
		{
			using var host = LogIn();
			// Each invstatus gives its own key; 99, which has none of its own, gives GLD_ERROR.
			host.Server.Replies["guild/invite/"] = Map(("invstatus", invstatus));
			var popup = GuildPopup(host, "Kaito");
			popup.OnClickOk();
			host.Game.Wait(1f);
			Assert.Equal(text, Dialog(popup).labelMessage.text);
		}

		[Fact]
		public void AnErrorStatusLeadsBackToTheEntryScreen()
		{
			using var host = LogIn();
			// status 3 in the approval reply leads back to the guild entry after the dialog tap.
			// NoGuild's guild/ reply makes that the entry screen.
			host.Server.Replies["guild/approval/"] = Map(("status", 3));
			host.Server.Replies["guild/"] = NoGuild();
			var popup = GuildPopup(host, "Mina");
			popup.OnClickOk();
			host.Game.Wait(1f);
			Dialog(popup).OnTap();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.GuildEntry));
		}

		[Fact]
		public void ANonMemberAskingForMembersGoesToTheEntryScreen()
		{
			using var host = LogIn();
			var home = Home(host);
			// Set after Home, so the home itself loaded as normal; status 1 on the member reply
			// then sends the player to the entry screen.
			host.Server.Replies["guild/member/"] = Map(("status", 1));
			host.Server.Replies["guild/"] = NoGuild();
			home.OnClickGuildMember();
			Open(host, SceneId.GuildEntry);
			// Three search rows show the entry loaded its search.
			Assert.Equal(3, SearchRows().Count);
		}

		[Fact]
		public void DisbandingRefusedStaysInTheGuild()
		{
			using var host = LogIn();
			// delstatus 2 refuses the disband, with the text GLD_CANT_BREAKUP_REST_MEMBER.
			host.Server.Replies["guild/delete/"] = Map(("delstatus", 2));
			var home = Home(host);
			home.OnClickGuildMenu();
			var breakup = (GuildHomeBreakup)Get(Get(home, "guildHomeMenu"), "breakup");
			// Show is called directly here, where DisbandingTheGuildGoesToTheEntryScreen goes
			// through OnClickBreakup.
			breakup.Show();
			breakup.OnClickOk();
			host.Game.Wait(1f);
			var dialog = (GuildMessageDialog)Get(breakup, "msgDialog");
			Assert.Equal("GLD_CANT_BREAKUP_REST_MEMBER", dialog.labelMessage.text);
			dialog.OnTapOk();
			host.Game.Wait(1f);
			// After the dialog's OK the game does not move to the entry scene.
			Assert.NotEqual(SceneId.GuildEntry, host.Game.CurrentScene);
		}
	}
}
