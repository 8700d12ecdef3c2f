/*
 * Logs in with the canned home/ reply, or with some of its fields replaced, and checks how My Page
 * shows them: guild, party, characters, banners, notice badges, staff messages, menus, hand-over
 * and invitations. Most checks read private fields through Field and Get after LogIn returns the
 * page. Interaction goes either through taps on named objects via host.Game.Tap or through direct
 * calls to the page's handlers. The requests that follow are checked in host.Urls and
 * host.Request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>My Page: what the home/ reply shows, the banners, the messages, the menus and the hand-over.</summary>
	public class MyPageTests
	{
		/// <summary>
		/// Passes the optional home fields on to Util.LogIn and returns the My Page that results.
		/// </summary>
		static MyPage LogIn(Host host, Dictionary<string, object> home = null)
		{
			Util.LogIn(host, home);
			return Util.Find<MyPage>();
		}

		[Fact]
		public void HomeReplyFillsMyPage()
		{
			using var host = new Host();
			var page = LogIn(host);
			Assert.Equal("Dawn Riders", Field<UILabel>(page, "guildNameLabel").text);
			Assert.Equal("Dawn Squad", page._partydata._name.text);
			Assert.Equal("3", ((UILabel)Util.Get(Field<NoticeNumPrefab>(page, "menuButtonNoticeNumPrefab"), "_label")).text);
			Assert.Equal(1003, page.GetComponentsInChildren<CharacterIconBase>().First(i => i.name == "myCharIcon").data.mid);
			// The banners are named by index, 0 to 2, each must have its texture loaded, and the
			// pager holds one child per banner.
			Assert.Equal(new[] { "0", "1", "2" }, page._bannerParent.transform.Cast<Transform>().Select(t => t.name));
			Assert.All(page._bannerParent.GetComponentsInChildren<BannerSmall>(), b => Assert.NotNull(b.GetComponent<UITexture>().mainTexture));
			Assert.Equal(3, page._bannerPagingParent.GetChildList().Count);
			Assert.True(Field<GameObject>(page, "contactButton").activeSelf);
			// The server's UTC offset taken from the reply is nine hours.
			Assert.Equal(new System.TimeSpan(9, 0, 0), DataManager.instance.serverUtcOffset);
		}

		[Fact]
		public void ThePartysCharactersStandOnMyPageAndATappedOneOpensItsDetail()
		{
			using var host = new Host();
			var page = LogIn(host);
			// Only the first two of the five standing slots are active for the first party.
			Assert.Equal(new[] { true, true, false, false, false }, page.characters.Select(c => c.chara.gameObject.activeSelf));
			Assert.Equal(1002, page.characters[1].chara.data.mid);
			Assert.Equal(new[] { "1520", "-", "-" }, page._partydata._partyitems.Select(i => i._bpt.text));

			// Tapping Chara2 shows its info (Bram), and tapping the mask closes it, so the label
			// is no longer found.
			host.Game.Tap("Chara2");
			Assert.Equal("Bram", Label("charInfo/chardata/name"));
			host.Game.Tap("mask");
			Assert.Null(Label("charInfo/chardata/name"));
			host.Game.Tap("Chara1");
			// After Chara1 is tapped, the detail button opens CharacterDetail and requests card
			// c101.
			page.OnPressDetail();
			Open(host, SceneId.CharacterDetail);
			Assert.Equal("c101", host.Request("card/carddetail/")["cid"]);
		}

		[Fact]
		public void ThePartyPagerShowsThePartyOfTheTappedToggle()
		{
			using var host = new Host();
			var page = LogIn(host);
			// Toggle 1 shows an unnamed second party, which has no characters standing; toggle 0
			// brings back Dawn Squad.
			host.Game.Tap("toggles/1");
			Assert.Equal("NONAMEPARTY2", page._partydata._name.text);
			Assert.All(page.characters, c => Assert.False(c.chara.gameObject.activeSelf));
			Assert.True(page._partydata._partytoggles[1].value);
			host.Game.Tap("toggles/0");
			Assert.Equal("Dawn Squad", page._partydata._name.text);
			Assert.True(page.characters[0].chara.gameObject.activeSelf);
		}

		[Fact]
		public void BannerButtonsPageThroughTheStrip()
		{
			using var host = new Host();
			var page = LogIn(host);
			// Worked path over three banners: index 0 to 1 shows both buttons, 1 to 2 hides next,
			// and a third next stays at 2. Two presses of prev then return to 0 and hide prev.
			page.OnClickNextBanner();
			Assert.True(page._bannerPrevButton.activeSelf);
			Assert.True(page._bannerNextButton.activeSelf);
			page.OnClickNextBanner();
			Assert.False(page._bannerNextButton.activeSelf);
			page.OnClickNextBanner();
			Assert.Equal(2, (int)Util.Get(page, "_currentBannerIdx"));
			page.OnClickPrevBanner();
			page.OnClickPrevBanner();
			Assert.False(page._bannerPrevButton.activeSelf);
		}

		[Fact]
		public void OneBannerLeavesNothingToPage()
		{
			using var host = new Host();
			// With a single banner, the paging control is hidden.
			var page = LogIn(host, Map(("banners", new object[] { Map(("url", "img/banner/home_1.png")) })));
			Assert.False(page._bannerControl.activeSelf);
		}

		[Fact]
		public void GuildApplicationsShowAMarkInsteadOfTheUnreadCount()
		{
			using var host = new Host();
			// Any pending guild application shows "!" instead of a number.
			var page = LogIn(host, Map(("applycnt", 1)));
			Assert.Equal("!", ((UILabel)Util.Get(Field<NoticeNumPrefab>(page, "guildNoticeNumPrefab"), "_label")).text);
		}

		[Fact]
		public void MessagesFromTheStaffAreReadOneAtATime()
		{
			using var host = new Host();
			var page = LogIn(host);
			var popup = Field<ContactPopup>(page, "contactPopup");
			page.OnTapContact();
			Assert.Equal("Maintenance notice", Field<UILabel>(popup, "contactTitle").text);
			// Answering no leaves the message unread and sends no read request.
			popup.Hide(Util.Button("no"));
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("home/contact/read/", host.Urls);

			page.OnTapContact();
			// Each yes marks one message as read, 11 and then 12, and the next tap shows the next
			// message. Once both are read, the contact button hides.
			popup.Hide(Util.Button("yes"));
			host.Game.Wait(0.5f);
			Assert.Equal("11", host.Request("home/contact/read/")["number"]);
			page.OnTapContact();
			Assert.Equal("Compensation", Field<UILabel>(popup, "contactTitle").text);
			popup.Hide(Util.Button("yes"));
			host.Game.Wait(0.5f);
			Assert.Equal("12", host.Request("home/contact/read/")["number"]);
			Assert.False(Field<GameObject>(page, "contactButton").activeSelf);
		}

		[Fact]
		public void MenusOpenTheirScreens()
		{
			using var host = new Host();
			var page = LogIn(host);
			// Presses a menu, waits up to 3 seconds for its scene, then removes the scene so that
			// the next press starts again from My Page.
			void Opens(System.Action press, SceneId scene)
			{
				press();
				Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(scene), 3f), scene.ToString());
				host.Game.Wait(1f);
				SceneManager.instance.RemoveScene(scene);
				host.Game.Wait(0.5f);
			}
			Opens(() => page.OnPressBox(null), SceneId.Present);
			Opens(() => page.OnPressMenu(Util.Button("Mission")), SceneId.Mission);
			page.OnOpenSubMenu();
			Assert.True(page._submenu.gameObject.activeSelf);
			foreach (var (button, scene) in new[] { ("ItemList", SceneId.ItemList), ("Config", SceneId.ConfigMenu), ("SearchGameData", SceneId.SearchGameData), ("Serial", SceneId.Serial) })
				Opens(() => page._submenu.OnPressSubMenu(Util.Button(button)), scene);
			// After the sub menu entries have been pressed, the sub menu's main menu is inactive,
			// and the book menu is opened separately.
			Assert.False(page._submenu.mainMenu.activeSelf);
			page._submenu.ShowBookMenu();
			Opens(() => page._submenu.OnPressBookMenu(Util.Button("StoryBook")), SceneId.StoryBook);
			// Any errors collected are joined into the failure message.
			Assert.True(host.Errors.Count == 0, string.Join("\n----\n", host.Errors));
		}

		[Fact]
		public void HandOverShowsTheIdAndPassword()
		{
			using var host = new Host();
			var page = LogIn(host);
			page.OnOpenSubMenu();
			page._submenu.ShowHandOver();
			host.Game.Wait(0.5f);
			Assert.Contains("home/handover/", host.Urls);
			// The hand-over reply fills the id and the password, and the password field allows 8
			// characters.
			Assert.Equal("HO7X2K9Q", page._submenu.userId.value);
			Assert.Equal("p4ss7781", page._submenu.passwd.value);
			Assert.Equal(8, page._submenu.passwd.characterLimit);
			Assert.True(page._submenu.handOver.activeSelf);
		}

		[Fact]
		public void AnInvitationIsReportedOnce()
		{
			using var host = new Host();
			var page = LogIn(host);
			// The inviter id is sent once and then cleared, so the second check sends no request.
			DataManager.instance.invitaterHoid = "HOINV01";
			page.InvitationCheck();
			host.Game.Wait(1f);
			Assert.Equal("HOINV01", host.Request("invitation/access/")["hoid"]);
			Assert.Equal("You joined through an invitation." + System.Environment.NewLine + "Your inviter gets a reward.", Alert.cautionDesc);
			Assert.True(string.IsNullOrEmpty(DataManager.instance.invitaterHoid));
			page.InvitationCheck();
			host.Game.Wait(0.5f);
			Assert.Single(host.Urls, u => u == "invitation/access/");
		}

		[Fact]
		public void AnInvitationReplyWithoutTextIsTriedAgainLater()
		{
			using var host = new Host();
			// A reply without text keeps the inviter id, so a later check can try again.
			host.Server.Replies["invitation/access/"] = new Dictionary<string, object>();
			var page = LogIn(host);
			DataManager.instance.invitaterHoid = "HOINV01";
			page.InvitationCheck();
			host.Game.Wait(1f);
			Assert.Equal("HOINV01", DataManager.instance.invitaterHoid);
		}

		[Fact]
		public void HomeBadgeTextSetsThePresentAndMissionCounts()
		{
			using var host = new Host();
			var page = LogIn(host);
			// The part 3 sets the present count, while the mission count stays 0 with this text.
			page.RenewHomeNumNoticeBadge("3_x_9");
			Assert.Equal("3", ((UILabel)Util.Get(Field<NoticeNumPrefab>(page, "presentNoticeNumPrefab"), "_label")).text);
			Assert.Equal(0, Field<NoticeNumPrefab>(page, "clearedMissionNoticeNumPrefab").Num);
		}
	}
}
