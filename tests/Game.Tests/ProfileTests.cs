/*
 * Drives the profile and title screens through a Host and then checks three things: the requests
 * the fake server recorded, the labels shown, and the alert text raised. Each test gets its host
 * from OpenProfile, OpenTitles or LogIn and disposes it with using. When a test needs a different
 * answer, it sets the reply on host.Server.Replies before the action that makes the request.
 * Reloads are shown by taking Count for a URL before and after an action. Game.Wait(1f) gives
 * replies and scene changes time to settle before anything is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The profile (name, comment, favourite, friend request) and the titles (select, purchase).</summary>
	public class ProfileTests
	{
		/// <summary>
		/// Logs in, presses the My Page submenu button named "UserProfile" and waits with Open for
		/// the profile scene. The caller owns the returned host and must dispose it.
		/// </summary>
		static Host OpenProfile()
		{
			var host = LogIn();
			Find<MypageSubMenu>().OnPressSubMenu(Button("UserProfile"));
			Open(host, SceneId.CharacterProfile);
			return host;
		}

		[Fact]
		public void ProfileShowsThePlayerFromTheServer()
		{
			using var host = OpenProfile();
			// The profile request carries the logged-in uid, and every label checked below is
			// filled from that reply.
			Assert.Equal("100001", host.Request("home/profile/")["uid"]);
			Assert.Equal("Player One", Label("CharacterProfile/userName"));
			Assert.Equal("Hello from the east.", Label("CharacterProfile/commentLabel"));
			Assert.Equal("2024/05/01 CMN_UPDATE", Label("CharacterProfile/commentUpdateLabel"));
			Assert.Equal("4200", Label("CharacterProfile/totalPower"));
			// The label joins the front title "Novice" and the back title "of the Wind" with no
			// space between them.
			Assert.Equal("Noviceof the Wind", Label("CharacterProfile/userTitle/titleLabel"));
			Assert.True(((GameObject)Get(Find<CharacterProfile>(), "selfPanel")).activeSelf);
			// The slider value is compared to 3 decimal places, so small float error still passes.
			Assert.Equal(0.68f, ((UISlider)Get(Find<CharacterProfile>(), "levelSlider")).value, 3);
			Assert.Equal("c3", ((CharacterIconBase)Get(Find<CharacterProfile>(), "favIcon")).data.cid);
			Assert.Empty(host.Errors);
		}

		/// <summary>
		/// Opens the name popup from the profile and writes the name straight into its private
		/// nameInput field through Get. It then presses OK and returns the popup so callers can
		/// check whether it closed.
		/// </summary>
		static PopupProfileNameEdit EditName(string name)
		{
			Find<CharacterProfile>().OnPressNameEdit();
			var popup = Find<PopupProfileNameEdit>();
			((UIInputEx)Get(popup, "nameInput")).value = name;
			popup.OnPressOk(Button("ok"));
			return popup;
		}

		[Fact]
		public void ANewNameIsSentAndTheProfileReloaded()
		{
			using var host = OpenProfile();
			// Profile requests are counted before the rename, so the last assert can show that
			// exactly one reload followed it.
			int before = Count(host, "home/profile/");
			var popup = EditName("Rina");
			host.Game.Wait(1f);
			Assert.Equal("Rina", host.Request("home/profile/name/")["name"]);
			Assert.False(popup.gameObject.activeSelf);
			Assert.Equal(before + 1, Count(host, "home/profile/"));
		}

		[Fact]
		public void ANameWithAnNgWordOrTooLongIsRefusedBeforeSending()
		{
			using var host = OpenProfile();
			// "mybadword" trips the NG-word check and the nine-character "Ninechars" trips the
			// length check. Both alerts are raised before any request, so no name request is made
			// and the popup stays open for another try.
			EditName("mybadword");
			host.Game.Wait(1f);
			Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
			Assert.Contains(SceneId.Alert, SceneManager.instance.sceneIds);
			EditName("Ninechars");
			host.Game.Wait(1f);
			Assert.Equal("CHR_PROFILE_USERNAME_WITHIN", Alert.cautionDesc);
			Assert.DoesNotContain("home/profile/name/", host.Urls);
			Assert.True(Find<PopupProfileNameEdit>().gameObject.activeSelf);
		}

		[Fact]
		public void ANameTheServerRefusesKeepsThePopupOpen()
		{
			using var host = OpenProfile();
			// A reply with status "ng" makes the server refuse a name that was already sent. The
			// NG-word alert appears, the popup stays open and the profile is not reloaded.
			host.Server.Replies["home/profile/name/"] = new Dictionary<string, object> { { "status", "ng" } };
			int before = Count(host, "home/profile/");
			var popup = EditName("Rina");
			host.Game.Wait(1f);
			Assert.Contains("home/profile/name/", host.Urls);
			Assert.Equal("CMN_CANT_SET_NG_WORD", Alert.cautionDesc);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal(before, Count(host, "home/profile/"));
		}

		[Fact]
		public void ACommentIsSentUnlessItIsOverFortyCharacters()
		{
			using var host = OpenProfile();
			var profile = Find<CharacterProfile>();
			profile.OnPressTextEdit();
			var popup = Find<PopupProfileCommentEdit>();
			var input = (UIInputEx)Get(popup, "commentInput");
			Assert.Equal("Hello from the east.", input.value);
			// A 41-character comment raises the length alert without a request. The second,
			// shorter comment is then sent from the same popup, which still holds its input.
			input.value = new string('a', 41);
			popup.OnPressOk(Button("ok"));
			host.Game.Wait(1f);
			Assert.Equal("CHR_PROFILE_COMMENT_WITHIN", Alert.cautionDesc);
			Assert.DoesNotContain("home/profile/comment/", host.Urls);
			input.value = "Out questing.";
			popup.OnPressOk(Button("ok"));
			host.Game.Wait(1f);
			Assert.Equal("Out questing.", host.Request("home/profile/comment/")["comment"]);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void TheCharacterChosenInTheSelectionBecomesTheFavourite()
		{
			using var host = OpenProfile();
			// Call invokes a handler on the named object. The selection screen then requests
			// card/select/ and shows 3 characters held out of 100.
			host.Game.Call("CharacterProfile", "OnPressCharaChange");
			Open(host, SceneId.CharacterSelect);
			Assert.Contains("card/select/", host.Urls);
			Assert.Equal("3/100", Label("CharacterSelect/charCount"));
			// Icons with no data are skipped, so the lambda only reads cid on real entries.
			var icon = FindAll<CharacterIcon>().First(i => i.data != null && i.data.cid == "c2");
			Find<CharacterSelect>().OnSelect(icon);
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.CharacterSelect, SceneManager.instance.sceneIds);
			Assert.Equal("c2", host.Request("home/profile/favorite/")["cid"]);
		}

		[Fact]
		public void CancellingTheSelectionChangesNothing()
		{
			using var host = OpenProfile();
			host.Game.Call("CharacterProfile", "OnPressCharaChange");
			Open(host, SceneId.CharacterSelect);
			// Cancelling closes the selection and returns to the profile without sending a
			// favourite.
			host.Game.Call("CharacterSelect", "OnClickCancel");
			host.Game.Wait(1f);
			Assert.Equal(SceneId.CharacterProfile, host.Game.CurrentScene);
			Assert.DoesNotContain("home/profile/favorite/", host.Urls);
		}

		[Fact]
		public void AFriendRequestIsSentFromAnotherPlayersProfile()
		{
			using var host = LogIn();
			// This reply describes another player, Kai, and replaces the one for home/profile/.
			// With f_type 0 and f_status 0 the friend button offers a request. The profile scene
			// is opened with Kai's uid as its parameter.
			var reply = new Dictionary<string, object> {
				{ "uid", "200002" }, { "uname", "Kai" }, { "level", 20 }, { "guildinfo", new Dictionary<string, object>() },
				{ "f_type", 0 }, { "f_status", 0 },
			};
			host.Server.Replies["home/profile/"] = reply;
			host.Server.Replies["friend/appreq/"] = new Dictionary<string, object> { { "status", 0 } };
			SceneManager.instance.AddScene(SceneId.CharacterProfile, "200002");
			Open(host, SceneId.CharacterProfile);
			Assert.Equal("200002", host.Request("home/profile/")["uid"]);
			Assert.True(((GameObject)Get(Find<CharacterProfile>(), "otherPanel")).activeSelf);
			Assert.Equal("FRND_REQUEST", Label("CharacterProfile/friendBtnLabel"));
			host.Game.Call("CharacterProfile", "OnPressFriend");
			host.Game.Wait(1f);
			// The request goes out with Kai's uid as friendid, then an alert confirms it.
			Assert.Equal("200002", host.Request("friend/appreq/")["friendid"]);
			Assert.Equal("FRND_APPLY_FORMAT", Alert.cautionDesc);
			// The label now joins the request key and the pending key with no space between them.
			Assert.Equal("FRND_REQUESTCMN_WHILE", Label("CharacterProfile/friendBtnLabel"));
		}

		[Fact]
		public void RemovingAFriendAsksFirst()
		{
			using var host = LogIn();
			// f_type 1 marks Kai as a friend already, so the button offers release.
			host.Server.Replies["home/profile/"] = new Dictionary<string, object> {
				{ "uid", "200002" }, { "uname", "Kai" }, { "level", 20 }, { "guildinfo", new Dictionary<string, object>() }, { "f_type", 1 },
			};
			SceneManager.instance.AddScene(SceneId.CharacterProfile, "200002");
			Open(host, SceneId.CharacterProfile);
			Assert.Equal("FRND_RELEASE", Label("CharacterProfile/friendBtnLabel"));
			host.Game.Call("CharacterProfile", "OnPressFriend");
			host.Game.Wait(1f);
			// The first press only shows removeConfirmPopup; no friend/ request goes out until
			// OnConfirmRemove is called.
			Assert.DoesNotContain(host.Urls, u => u.StartsWith("friend/"));
			Assert.True(((GameObject)Get(Find<CharacterProfile>(), "removeConfirmPopup")).activeSelf);
			host.Game.Call("CharacterProfile", "OnConfirmRemove");
			host.Game.Wait(1f);
			Assert.Equal("200002", host.Request("friend/remove/")["friendid"]);
			Assert.Equal("FRND_CANCELED_REGISTER", Alert.cautionDesc);
			// No longer a friend: the button offers a request again, and the next press sends one.
			Assert.Equal("FRND_REQUEST", Label("CharacterProfile/friendBtnLabel"));
			host.Game.Call("CharacterProfile", "OnPressFriend");
			host.Game.Wait(1f);
			Assert.Equal("200002", host.Request("friend/appreq/")["friendid"]);
		}

		/// <summary>
		/// Opens the profile, presses the title edit button and waits for the title screen, which
		/// fetches home/title/.
		/// </summary>
		static Host OpenTitles()
		{
			var host = OpenProfile();
			host.Game.Call("CharacterProfile", "OnPressTitleEdit");
			Open(host, SceneId.CharacterTitle);
			return host;
		}

		/// <summary>
		/// Returns the first title item with that name that is visible in the hierarchy, so items
		/// in lists that are not showing are skipped.
		/// </summary>
		static TitleItem1 Item(string name)
		{
			return FindAll<TitleItem1>().First(i => i.data != null && i.data.title.name == name && i.gameObject.activeInHierarchy);
		}

		[Fact]
		public void ChosenTitlesAreSentAndTheProfileReloadedOnClose()
		{
			using var host = OpenTitles();
			Assert.Contains("home/title/", host.Urls);
			var title = Find<CharacterTitle>();
			title.OnPressTitleSelect(Button("front"));
			// The front list holds the owned titles that can go in front.
			Assert.Equal(new[] { "Brave", "Novice" }, FindAll<TitleItem1>().Where(i => i.data != null && i.gameObject.activeInHierarchy).Select(i => i.data.title.name).OrderBy(n => n).ToArray());
			Item("Brave").onItemTap(Item("Brave"));
			title.OnPressTitleSelect(Button("back"));
			Item("of the Wind").onItemTap(Item("of the Wind"));
			title.OnPressTitleSubmit();
			// The Player's call reaches the screen's confirmation, not a blank one of the list popups.
			host.Game.Call("PopupTitleConfirm", "OnPressButton", "yes");
			host.Game.Wait(1f);
			// Titles are sent by id as strings: Brave, chosen in front, goes as "2" and "of the
			// Wind", chosen in back, goes as "3".
			var request = host.Request("home/title/select/");
			Assert.Equal("2", request["front"]);
			Assert.Equal("3", request["back"]);
			int before = Count(host, "home/profile/");
			// Closing returns to the profile and reloads it exactly once.
			title.OnPressClose();
			host.Game.Wait(1f);
			Assert.Equal(SceneId.CharacterProfile, host.Game.CurrentScene);
			Assert.Equal(before + 1, Count(host, "home/profile/"));
		}

		[Fact]
		public void AFixedTitleInFrontClearsTheBack()
		{
			using var host = OpenTitles();
			var title = Find<CharacterTitle>();
			// Novice (fixed) is set in front: the back is cleared and can't be chosen.
			Assert.Equal("Novice", ((CharacterTitle.TitleInfo)Get(title, "nextTitle")).title);
			Assert.False(((Commons.LongTap)Get(title, "backButton")).isEnabled);
			Assert.Equal("FREE_BTL_NO_SETTING", ((CharacterTitle.TitleInfo)Get(title, "backtTitle")).title);
			title.OnPressTitleSubmit();
			((PopupTitleConfirm)Get(title, "titleConfirm")).OnPressButton(Button("yes"));
			host.Game.Wait(1f);
			// The cleared back slot is sent as "0".
			Assert.Equal("0", host.Request("home/title/select/")["back"]);
		}

		[Fact]
		public void ATitleIsBoughtAndTheTitlesFetchedAgain()
		{
			using var host = OpenTitles();
			var title = Find<CharacterTitle>();
			title.OnPressTitleShop();
			// Only Brave and of the Wind are listed and visible in the shop.
			Assert.Equal(new[] { "Brave", "of the Wind" }, FindAll<TitleItem1>().Where(i => i.data != null && i.gameObject.activeInHierarchy).Select(i => i.data.title.name).OrderBy(n => n).ToArray());
			var item = Item("Brave");
			Assert.True(item.isEnable);
			item.onItemTap(item);
			var confirm = (PopupTitlePurchaseConfirm)Get(Get(title, "titleShop"), "titlePurchaseConfirm");
			// Going from 32,000 held to 31,900 means Brave costs 100 in this data.
			Assert.Equal("32,000", ((UILabel)Get(confirm, "fromMoney")).text);
			Assert.Equal("31,900", ((UILabel)Get(confirm, "toMoney")).text);
			confirm.OnPressButton(Button("yes"));
			host.Game.Wait(1f);
			Assert.Equal("2", host.Request("home/title/purchase/")["tid"]);
			int before = Count(host, "home/title/");
			((PopupTitlePurchase)Get(confirm, "titlePurchase")).Hide(Button("ok"));
			host.Game.Wait(1f);
			Assert.Equal(before + 1, Count(host, "home/title/"));
		}

		[Fact]
		public void ATitleDearerThanTheMoneyHeldCannotBeBought()
		{
			using var host = OpenTitles();
			// With gran lowered to 60, Brave at 100 is disabled and tapping it leaves the
			// confirmation's name label empty, while of the Wind stays buyable.
			DataManager.instance.playerData.gran = 60;
			var title = Find<CharacterTitle>();
			title.OnPressTitleShop();
			var brave = Item("Brave");
			Assert.False(brave.isEnable);
			brave.onItemTap(brave);
			// The confirmation is not set up for it.
			Assert.True(string.IsNullOrEmpty(((UILabel)Get(Get(Get(title, "titleShop"), "titlePurchaseConfirm"), "titleName")).text));
			Assert.True(Item("of the Wind").isEnable);
		}
	}
}
