/*
 * Checks what My Page opens right after a login: the login bonus calendars, the weekly roulette,
 * the special bonus and a campaign present claim. Calendar and Weekly build the login data, and
 * LogInWith passes one key of it to the login. Each test then steps through a view by calling its
 * handlers and reading private fields with Util.Get. It stops once the next scene is on the stack
 * and the bonus scene has gone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The login bonus, the weekly bonus and the campaign present that My Page shows after a login.</summary>
	public class BonusTests
	{
		/// <summary>
		/// Builds one calendar day; is_gotten is sent as 1 or 0 rather than as a bool.
		/// </summary>
		static Dictionary<string, object> Bonus(int id, int mid, int num, bool gotten)
		{
			return new Dictionary<string, object> { { "category", 1 }, { "type", 1 }, { "mid", mid }, { "num", num }, { "name", "Item " + id }, { "is_gotten", gotten ? 1 : 0 } };
		}

		/// <summary>A calendar of ten days with the first claimed days given.</summary>
		static Dictionary<string, object> Calendar(int claimed, params (string key, object value)[] extra)
		{
			// Day i+1 gets mid 101, 102 and 103 in turn (101 + i % 3), num i+1 and the name Item
			// i+1. The first claimed days are marked gotten, so Calendar(3) marks Item 1 to Item
			// 3.
			var bonuses = Enumerable.Range(0, 10).Select(i => (object)Bonus(i + 1, 101 + i % 3, i + 1, i < claimed)).ToArray();
			var data = new Dictionary<string, object> { { "navi_id", 1 }, { "voice_id", 0 }, { "bonuses", bonuses }, { "first_speak", "Welcome back!" }, { "second_speak", "See you tomorrow." }, { "is_loop", 0 }, { "is_miko", 0 } };
			// Extra pairs are written last and override any default key of the same name.
			foreach (var (key, value) in extra) data[key] = value;
			return data;
		}

		static Host LogInWith(string key, object value)
		{
			var host = new Host();
			// Util.Map turns the single pair into the map that is passed to the login.
			Util.LogIn(host, Util.Map((key, value)));
			return host;
		}

		[Fact]
		public void LoginBonusShowsTodaysRewardThenGoesOnToTheNews()
		{
			using var host = LogInWith("loginbonus", new object[] { Calendar(3) });
			var bonus = Util.WaitFind<LoginBonus>(host);
			Assert.True(host.WaitFor(() => ((GameObject)Util.Get(Util.Get(bonus, "getPopup"), "baseObject")).activeSelf, 10f));
			var items = (List<LoginBonusItem>)Util.Get(bonus, "items");
			// With three days claimed, the fourth is today's: Item 4 at items[3], with items[4]
			// next and the day sprite common_text_4.
			Assert.Equal("Item 4", ((LoginBonusItem)Util.Get(bonus, "todayGetItem")).data.name);
			Assert.Same(items[4], Util.Get(bonus, "nextGetItem"));
			Assert.Equal("common_text_4", ((UISprite)Util.Get(bonus, "loginDaySprite")).spriteName);
			Assert.Equal(Localization.Format("CMN_ITEMS_FORMAT", "Item 4", 4), ((UILabel)Util.Get(Util.Get(bonus, "getPopup"), "bonusNameLabel")).text);
			// Today's item already shows its claimed mask while the popup is up.
			Assert.True(((GameObject)Util.Get(items[3], "alreadyGetMask")).activeSelf);

			// The popup is hidden and the bonus finished only after a 1.5 second wait.
			host.Game.Wait(1.5f);
			bonus.OnTapToHidePopup();
			bonus.OnTapToFinish();
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Announce), 3f));
			host.Game.Wait(0.5f);
			Assert.DoesNotContain(SceneId.LoginBonus, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void ASecondLoginBonusFollowsTheFirst()
		{
			// There are two calendars; the second has nothing claimed and a welcome count of 7.
			using var host = LogInWith("loginbonus", new object[] { Calendar(3), Calendar(0, ("welcome_count", 7)) });
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.LoginBonus), 5f));
			host.Game.Wait(4f);
			Util.Find<LoginBonus>().OnTapToFinish();
			host.Game.Wait(2f);
			var second = Util.Find<LoginBonus>();
			// With nothing claimed, the second shows Item 1. The news does not open while it is
			// up.
			Assert.Equal("Item 1", ((LoginBonusItem)Util.Get(second, "todayGetItem")).data.name);
			Assert.Equal("7", ((UILabel)Util.Get(second, "welcomeCountLabel")).text);
			Assert.DoesNotContain(SceneId.Announce, SceneManager.instance.sceneIds);
		}

		static Dictionary<string, object> Weekly()
		{
			// index 2 points at Gacha Ticket x1, the third of the five slots, which matches the
			// prize in result.
			return new Dictionary<string, object>
			{
				{ "index", 2 },
				{ "slots", new object[] { "Potion x1", "Gold Key x1", "Gacha Ticket x1", "500 coins", "Potion x3" } },
				{ "result", new Dictionary<string, object> { { "bonus", new Dictionary<string, object> { { "category", 1 }, { "type", 3 }, { "mid", 103 }, { "num", 1 }, { "name", "Gacha Ticket" } } }, { "seid", "18" } } },
				{ "banner_url", "img/banner/weekly.png" },
			};
		}

		[Fact]
		public void WeeklyBonusSpinsToTheWonSlotAndHandsOnToMyPage()
		{
			using var host = LogInWith("weeklogin", Weekly());
			var revolver = (WeeklyBonusRevolver)Util.Get(Util.WaitFind<WeeklyBonus>(host), "revolver");
			Assert.True(host.WaitFor(() => revolver.msgLabel.text == Localization.Get("MYPG_WEEKLY_TOUCH_START"), 5f));
			Assert.Equal("Gacha Ticket x1", revolver.items[2].name.text);
			// A sixth item, past the five slots, shows the no_ability1 sprite.
			Assert.Equal("no_ability1", revolver.items[5].noability.spriteName);
			// Two touches a second apart are needed before the prize popup shows.
			revolver.OnTouch();
			host.Game.Wait(1f);
			revolver.OnTouch();
			Assert.True(host.WaitFor(() => revolver.bonusPopup.gameObject.activeSelf, 10f));
			Assert.Equal(Localization.Format("CMN_GET_ITEMS_UNIT_FORMAT", "Gacha Ticket", 1), ((UILabel)Util.Get(revolver.bonusPopup, "bonusNameLabel")).text);
			// The popup's texture is set, not left null.
			Assert.NotNull(((UITexture)Util.Get(revolver.bonusPopup, "texture")).mainTexture);
			revolver.bonusPopup.OnPressClose();
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Announce), 3f));
			Assert.DoesNotContain(SceneId.WeeklyBonus, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void TheDaysFirstLoginOpensTheSpecialBonusWhichHandsOnToTheWeeklyOne()
		{
			using var host = new Host();
			// With bonuses on, the special bonus opens first, and the weekly one appears only
			// after it is closed.
			host.LogIn(bonuses: true);
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.SpecialLoginBonus), 3f));
			Assert.DoesNotContain(SceneId.WeeklyBonus, SceneManager.instance.sceneIds);
			host.Game.Wait(0.5f);
			Assert.NotNull(Util.Field<UITexture>(Util.Find<SpecialLoginBonus>(), "texture").mainTexture);
			host.Game.Call("SpecialLoginBonus", "OnClickClose");
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.WeeklyBonus), 3f));
		}

		[Fact]
		public void CampaignPresentIsClaimedOnceAfterTheLogin()
		{
			using var host = new Host();
			host.Game.Boot();
			// The campaign data is set after Boot and before the login, so the login flow finds
			// it.
			DataManager.instance.campaignData = new CampaignData { cid = "cp10", code = "SPRING26" };
			host.LogIn();
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.CampaignPresent), 3f));
			host.Game.Wait(0.5f);
			var request = host.Request("campaign/present/");
			Assert.Equal("cp10", request["cid"]);
			Assert.Equal("SPRING26", request["code"]);
			var campaign = Util.Find<CampaignPresent>();
			Assert.True(campaign.main.activeSelf);
			// The data is cleared once the claim is sent, so it is not claimed a second time.
			Assert.Null(DataManager.instance.campaignData);
			campaign.OnClose();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain(SceneId.CampaignPresent, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void AFailedCampaignClaimClosesAndIsNotTriedAgain()
		{
			using var host = new Host();
			// Status 2 makes the claim fail. No present scene opens, yet the data is still
			// cleared, so the claim is not tried again.
			host.Server.Replies["campaign/present/"] = new Dictionary<string, object> { { "status", 2 } };
			host.Game.Boot();
			DataManager.instance.campaignData = new CampaignData { cid = "cp10", code = "USED" };
			host.LogIn();
			host.Game.Wait(1f);
			Assert.Contains("campaign/present/", host.Urls);
			Assert.DoesNotContain(SceneId.CampaignPresent, SceneManager.instance.sceneIds);
			Assert.Null(DataManager.instance.campaignData);
		}
	}
}
