/*
 * Drives the friend screens of a logged-in hosted game and checks their rows, labels, popups and
 * the friend requests behind them. Open reaches the screen through the sub menu and waits for a
 * FriendListItem, so the list view is up first. Tab switches views by setting a tab toggle on, and
 * Search types an id into the search view and runs it. The tests rely on the server's usual
 * replies: three friends of a limit of 50, requests received from Haru and Nao, requests sent to
 * Sora and Yuki, and Tomo found by search. A test that needs another answer sets
 * host.Server.Replies just before the action that sends the request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Social;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The friend screen (opened from My Page's sub menu): its list, search, requests sent
	/// and received, the limit, and the invitation screen.</summary>
	public class FriendTests
	{
		internal static Friend Open(Host host)
		{
			SubMenu(host, "Friend");
			Wait<FriendListItem>(host);
			return Find<Friend>();
		}

		/// <summary>Taps the tab of that name (the toggle goes on and shows its view).</summary>
		static T Tab<T>(Host host, string tab) where T : FriendView
		{
			// The tab is found by the path "Friend/" + tab + "Tab", so "Approval" needs a
			// GameObject at Friend/ApprovalTab.
			GameObject.Find("Friend/" + tab + "Tab").GetComponent<UIToggle>().value = true;
			host.Game.Wait(1f);
			return Find<T>();
		}

		static FriendSearchView Search(Host host, string id)
		{
			var view = Tab<FriendSearchView>(host, "Search");
			// The id must be in the input before OnSearch, which sends it as the single entry of
			// friend/search/'s searchids.
			view.searchId.value = id;
			view.OnSearch();
			host.Game.Wait(1f);
			return view;
		}

		/// <summary>
		/// The footer joins the text key with the friend count and the limit, as in "FRND_NUM
		/// 3/50".
		/// </summary>
		static string Footer(Friend friend) { return Text(friend, "friendNumFooterLabel"); }

		// ---- the jobs ----

		[Fact]
		public void FriendListShowsTheFriendsAndTheCounts()
		{
			using var host = LogIn();
			var friend = Open(host);
			Assert.Contains("friend/", host.Urls);
			Assert.Equal(new[] { "Kaito", "Mina", "Ryo" }, FindAll<FriendListItem>().Select(r => r.userName.text).OrderBy(n => n));
			Assert.Equal("FRND_NUM 3/50", Footer(friend));
			// ApprovalNum counts the requests received, two here. The expand button shows on the
			// list but is hidden once the Approval tab is on.
			Assert.Equal(2, friend.ApprovalNum);
			Assert.True(friend.extentionBtn.activeSelf);
			// Last play: 45 minutes, 150 minutes in hours, 14400 minutes in days.
			Assert.Equal("45FRND_LASTPLAY_MINITES", Row<FriendListItem>("Kaito").lastPlay.text);
			// Minutes are shown as whole units: 150 minutes gives 2 hours, and 14400 minutes gives
			// 10 days.
			Assert.Equal("2FRND_LASTPLAY_HOURS", Row<FriendListItem>("Mina").lastPlay.text);
			Assert.Equal("10FRND_LASTPLAY_DAYS", Row<FriendListItem>("Ryo").lastPlay.text);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void SearchingAnIdShowsTheUserFound()
		{
			using var host = LogIn();
			Open(host);
			var view = Search(host, "HO5555");
			// The search sends the id as typed, HO5555, while the view shows the found user's own
			// id from the reply and swaps the search panel for the apply panel.
			Assert.Equal("HO7X2K9Q", view.userId.value);
			Assert.Equal(new object[] { "HO5555" }, (object[])host.Request("friend/search/")["searchids"]);
			Assert.True(view.friendApp.activeSelf);
			Assert.False(view.search.activeSelf);
			Assert.Equal("Tomo", view.applyItem.userName.text);
			Assert.False(view.applyItem.isBest);
		}

		[Fact]
		public void ApplyingSendsTheRequestForTheUserFound()
		{
			using var host = LogIn();
			Open(host);
			var view = Search(host, "HO5555");
			view.applyItem.OnApply();
			host.Game.Wait(1f);
			var req = host.Request("friend/appreq/");
			// Convert makes the check hold whichever numeric type the request was built with.
			Assert.Equal(100009L, System.Convert.ToInt64(req["friendid"]));
			Assert.Equal(1, System.Convert.ToInt32(req["friendtype"]));
			Assert.True(view.applyPopup.gameObject.activeSelf);
			// On success the apply popup holds the user applied to. On refusal it stays null, as
			// AnApplicationRefusedSaysWhy checks.
			Assert.Equal("Tomo", view.applyPopup.user.name);
		}

		[Fact]
		public void ApprovingARequestAddsAFriendAndTellsMyPage()
		{
			using var host = LogIn();
			var friend = Open(host);
			var view = Tab<FriendApprovalView>(host, "Approval");
			Assert.False(friend.extentionBtn.activeSelf);
			Assert.Equal(new[] { "Haru", "Nao" }, FindAll<FriendApprovalItem>().Select(r => r.userName.text).OrderBy(n => n));
			Row<FriendApprovalItem>("Haru").OnApproval();
			host.Game.Wait(0.2f);
			Assert.Equal(100007L, System.Convert.ToInt64(host.Request("friend/appok/")["friendid"]));
			// Approving Haru, id 100007, raises the footer from 3/50 to 4/50 without waiting for a
			// new list.
			Assert.Equal("FRND_NUM 4/50", Footer(friend));
			Assert.True(view.approvalPopup.gameObject.activeSelf);
			Assert.Equal("FRND_APPROVAL", view.approvalPopup.name.text);
			// My Page's badge takes the count left (2 - 1) at once; the list is asked for again.
			Assert.Equal("1", GameObject.Find("MyPage/submenu/friendApprovalNum/label").GetComponent<UILabel>().text);
			host.Game.Wait(1f);
			Assert.Equal(2, Count(host, "friend/apprecvlist/"));
		}

		[Fact]
		public void DenyingARequestLowersOnlyThePendingCount()
		{
			using var host = LogIn();
			var friend = Open(host);
			var view = Tab<FriendApprovalView>(host, "Approval");
			Row<FriendApprovalItem>("Nao").OnDeny();
			host.Game.Wait(0.2f);
			Assert.Equal(100008L, System.Convert.ToInt64(host.Request("friend/appng/")["friendid"]));
			// Denying Nao sends 100008 and leaves the friends at 3/50. Only ApprovalNum drops,
			// from 2 to 1.
			Assert.Equal("FRND_NUM 3/50", Footer(friend));
			Assert.Equal(1, friend.ApprovalNum);
			Assert.True(view.denyPopup.gameObject.activeSelf);
			Assert.Equal("FRND_APPLY_DENY", view.denyPopup.name.text);
		}

		[Fact]
		public void CancellingARequestSentAsksForTheListAgain()
		{
			using var host = LogIn();
			Open(host);
			var view = Tab<FriendAppView>(host, "App");
			Assert.Equal(new[] { "Sora", "Yuki" }, FindAll<FriendAppItem>().Select(r => r.userName.text).OrderBy(n => n));
			Row<FriendAppItem>("Yuki").OnCancel();
			// Cancel only opens the popup. Nothing is sent until OnYes, after which the popup
			// hides and appreqlist is read a second time.
			Assert.True(view.cancelPopup.gameObject.activeSelf);
			Assert.Equal("FRND_APPLY_CANCEL", view.cancelPopup.name.text);
			view.cancelPopup.OnYes();
			host.Game.Wait(1f);
			Assert.Equal(100006L, System.Convert.ToInt64(host.Request("friend/appreqremove/")["friendid"]));
			Assert.False(view.cancelPopup.gameObject.activeSelf);
			Assert.Equal(2, Count(host, "friend/appreqlist/"));
		}

		[Fact]
		public void RemovingAFriendFromTheListAsksFirstAndAsksForTheListAgain()
		{
			using var host = LogIn();
			Open(host);
			var view = Find<FriendListView>();
			Row<FriendListItem>("Mina").OnRemove();
			// The popup's name label joins the friend's name to the key, "Mina" followed by
			// "FRND_CANCEL".
			Assert.Equal("MinaFRND_CANCEL", view.popup.name.text);
			view.popup.OnYes();
			host.Game.Wait(1f);
			Assert.Equal(100003L, System.Convert.ToInt64(host.Request("friend/remove/")["friendid"]));
			Assert.False(view.popup.gameObject.activeSelf);
			// friend/ is counted twice: once when the screen opened and once after the removal.
			Assert.Equal(2, Count(host, "friend/"));
		}

		[Fact]
		public void ExpandingTheLimitShowsTheCostAndTheNewLimit()
		{
			using var host = LogIn();
			var friend = Open(host);
			host.Game.Tap("Friend/extentionBtn");
			var popup = Find<FriendExtentionPopup>();
			// The popup shows 1,500 stones before and 1,490 after, so this expansion costs 10. The
			// reply then raises the limit from 50 to 55.
			Assert.Equal("1,500", Text(popup, "beforeStoneNum"));
			Assert.Equal("1,490", Text(popup, "afterStoneNum"));
			popup.OnExtention();
			host.Game.Wait(1f);
			Assert.Contains("friend/maxplus/", host.Urls);
			Assert.Equal("FRND_NUM 3/55", Footer(friend));
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void CallingBackAnIdleFriendShowsTheServersWord()
		{
			using var host = LogIn();
			Open(host);
			var ryo = Row<FriendListItem>("Ryo");
			// Ryo, last played 10 days ago, has the comeback button; Kaito, at 45 minutes, does
			// not.
			Assert.True(((GameObject)Get(ryo, "comebackButton")).activeSelf);
			Assert.False(((GameObject)Get(Row<FriendListItem>("Kaito"), "comebackButton")).activeSelf);
			ryo.OnCallComeback();
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.Equal(100004L, System.Convert.ToInt64(host.Request("friend/callcomeback/")["target"]));
			// The alert shows the server's text unchanged. After the call, Ryo's row trades its
			// comeback button for the message button.
			Assert.Equal("Your call was sent. Ryo will get a comeback reward.", Alert.cautionDesc);
			Assert.False(((GameObject)Get(ryo, "comebackButton")).activeSelf);
			Assert.True(((GameObject)Get(ryo, "messageButton")).activeSelf);
		}

		[Fact]
		public void AFriendsProfileAndMessageRoomOpenFromTheList()
		{
			using var host = LogIn();
			Open(host);
			Row<FriendListItem>("Mina").OnDetail();
			Assert.True(host.WaitFor(() => host.Urls.Contains("home/profile/")));
			// The profile is asked for by uid "100003" and the room by cuid "100002". Once either
			// opens, the Friend scene is gone.
			Assert.Equal("100003", host.Request("home/profile/")["uid"]);
			Row<FriendListItem>("Kaito").OnMessage();
			Assert.True(host.WaitFor(() => host.Urls.Contains("message/room/")));
			Assert.Equal("100002", host.Request("message/room/")["cuid"]);
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.Friend, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void TheInvitationScreenShowsWhatIsLeftAndShares()
		{
			using var host = LogIn();
			SubMenu(host, "FriendInvitation");
			// Waits until the screen's main object is active, not just until the component exists.
			var screen = Wait<FriendInvitation>(host, s => ((GameObject)Get(s, "main")).activeSelf);
			Assert.Contains("invitation/", host.Urls);
			Assert.Equal("Invite 3 more friends to get every reward.", Text(screen, "remainLabel"));
			Assert.NotNull(((UITexture)Get(screen, "bannerTexture")).mainTexture);
			// Three friends still to invite: the last three of the five reward boxes stay closed.
			Assert.Equal(new[] { false, false, true, true, true }, Enumerable.Range(1, 5).Select(i => Shown("Box" + i + "/closeSprite")));
			// The open sprites are the exact opposite of the closed ones: the first two boxes open
			// and the last three closed.
			Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(1, 5).Select(i => Shown("Box" + i + "/openSprite")));
			screen.OnClose();
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.FriendInvitation, SceneManager.instance.sceneIds);
		}

		// ---- the rules they rest on ----

		[Fact]
		public void ASearchWithoutResultSaysTheIdIsInvalid()
		{
			using var host = LogIn();
			Open(host);
			var view = Search(host, "NOSUCH");
			// An unknown id keeps the search panel, leaves the apply panel hidden and shows
			// FRND_INVALID_ID in the popup.
			Assert.True(view.search.activeSelf);
			Assert.False(view.friendApp.activeSelf);
			Assert.True(view.popup.gameObject.activeSelf);
			Assert.Equal("FRND_INVALID_ID", view.popup.message.text);
		}

		[Theory]
		[InlineData(1, "FRND_REGISTER_ALREADY")]
		[InlineData(2, "FRND_MAX_MYSELF")]
		[InlineData(3, "FRND_MAX_OTHER")]
		[InlineData(4, "FRND_APPLY_PERIOD")]
		[InlineData(9, "FRND_APPLY_ERROR")]
		public void AnApplicationRefusedSaysWhy(int status, string text)
		{
			using var host = LogIn();
			Open(host);
			var view = Search(host, "HO5555");
			// The reply changes after the search and before the apply, so only friend/appreq/
			// answers with the status. Statuses 1 to 4 each have their own text, while 9 gets the
			// general FRND_APPLY_ERROR.
			host.Server.Replies["friend/appreq/"] = Map(("status", status));
			view.applyItem.OnApply();
			host.Game.Wait(1f);
			Assert.Null(view.applyPopup.user);
			Assert.Equal(text, view.popup.message.text);
		}

		[Theory]
		[InlineData(2, "FRND_MAX_MYSELF")]
		[InlineData(3, "FRND_MAX_OTHER")]
		[InlineData(4, "FRND_APPLY_PERIOD")]
		[InlineData(7, "FRND_APPLY_ERROR")]
		public void AnApprovalRefusedSaysWhyAndCountsNothing(int status, string text)
		{
			using var host = LogIn();
			var friend = Open(host);
			var view = Tab<FriendApprovalView>(host, "Approval");
			// A refused approval counts nothing: the footer stays 3/50, My Page's badge stays 2,
			// and the reason shows in the approval popup's name label.
			host.Server.Replies["friend/appok/"] = Map(("status", status));
			Row<FriendApprovalItem>("Haru").OnApproval();
			host.Game.Wait(0.2f);
			Assert.Equal("FRND_NUM 3/50", Footer(friend));
			Assert.Equal(text, view.approvalPopup.name.text);
			Assert.Equal("2", GameObject.Find("MyPage/submenu/friendApprovalNum/label").GetComponent<UILabel>().text);
		}

		[Fact]
		public void ExpandingPastTheTopAlertsAndWithoutStonesOffersTheShop()
		{
			using var host = LogIn();
			var friend = Open(host);
			host.Game.Tap("Friend/extentionBtn");
			var popup = Find<FriendExtentionPopup>();
			// Status 1 brings an alert with the format key. The footer stays at 3/50 even though
			// the reply carries friendmax 99.
			host.Server.Replies["friend/maxplus/"] = Map(("status", 1), ("friendmax", 99));
			popup.OnExtention();
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.Equal("FRND_EXTEND_MAX_FORMAT", Alert.cautionDesc);
			Assert.Equal("FRND_NUM 3/50", Footer(friend));

			// Status 2 hides the expansion popup and shows the shop popup. Show brings the
			// expansion popup back before this second try.
			host.Server.Replies["friend/maxplus/"] = Map(("status", 2));
			popup.Show();
			popup.OnExtention();
			host.Game.Wait(1f);
			Assert.True(ApplicationManager.instance.gotoShopPopup.gameObject.activeSelf);
			Assert.False(popup.gameObject.activeSelf);
		}
	}
}
