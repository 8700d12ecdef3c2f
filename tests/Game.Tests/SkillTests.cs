/*
 * Opens the skill and ability books, the skill detail and the chat stamp detail against a fake
 * server, and checks the requests and the labels shown. Book tests press My Page's book menu, wait
 * for the scene with Open, then read the plates. Plates returns the names of SkillInfo objects
 * with data whose parent name starts with containerPrefab, so only list rows count. Detail scenes
 * can also be pushed directly with AddScene and a BootParam; ChatStampDetail's BootParam is built
 * by reflection because it is not public.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The skill and ability books, the skill detail and the chat stamp detail.</summary>
	public class SkillTests
	{
		static string[] Plates()
		{
			// The parent name test keeps only rows of the book's list and leaves out SkillInfo
			// objects placed elsewhere; entries without data are dropped.
			return FindAll<SkillInfo>().Where(s => s.data != null && s.transform.parent.name.StartsWith("containerPrefab")).Select(s => s.data.name).ToArray();
		}

		[Fact]
		public void SkillBookListsTheSkillsAndCountsTheOnesMet()
		{
			using var host = LogIn();
			// Both books use the same menu; the button's name sets the type sent with
			// "book/skill/", 1 for SkillBook and 2 for AbilityBook, as the two tests show.
			Find<MypageSubMenu>().OnPressBookMenu(Button("SkillBook"));
			Open(host, SceneId.SkillBook);
			Assert.Equal(1, host.Request("book/skill/")["type"]);
			Assert.Equal("CMN_SKILL", Label("SkillBook/titleLabel"));
			// numCount reads met over total: 3 of the 4 skills listed.
			Assert.Equal("3/4", Label("SkillBook/numCount"));
			Assert.Equal(new[] { "Gale", "Dawn Slash", "Guard Up", "Iron Skin" }, Plates());
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AbilityBookListsTheAbilities()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("AbilityBook"));
			Open(host, SceneId.SkillBook);
			Assert.Equal(2, host.Request("book/skill/")["type"]);
			Assert.Equal("CMN_ABILITY", Label("SkillBook/titleLabel"));
			Assert.Equal("1/1", Label("SkillBook/numCount"));
			Assert.Equal(new[] { "Quick Step" }, Plates());
		}

		[Fact]
		public void ASkillOfTheBookOpensItsDetail()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("SkillBook"));
			Open(host, SceneId.SkillBook);
			// A tap on the first plate opens SkillDetail, which requests "book/skill/detail/" with
			// that skill's id, 2003.
			host.Game.Tap("SkillBook/scrollPlate/containerPrefab(Clone)/skillInfo");
			Open(host, SceneId.SkillDetail);
			Assert.Equal(2003, host.Request("book/skill/detail/")["id"]);
			Assert.Equal("BOOK_EVO_INFO_SKILL", Label("SkillDetail/titleLabel"));
			Assert.Equal("Dawn Slash", Label("SkillDetail/skillInfo/nameLabel"));
			Assert.Equal("Guard Up", Label("SkillDetail/skillView/baseSkill2/nameLabel"));
			Assert.Equal("Gale", Label("SkillDetail/skillView/evoTable/evoPrefab(Clone)/result/nameLabel"));
			Assert.Equal("30%", Label("SkillDetail/skillView/evoTable/evoPrefab(Clone)/rate"));
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AnAbilityDetailShowsTheAbilityView()
		{
			using var host = LogIn();
			// A detail reply for id 3001 makes the detail show the ability view instead of the
			// skill view.
			host.Server.Replies["book/skill/detail/"] = new Dictionary<string, object> {
				{ "id", 3001 }, { "charmids", new object[] { 1001, 1003 } },
				{ "release_materials", new object[] { new Dictionary<string, object> { { "category", 1 }, { "type", 1 }, { "mid", 101 }, { "need", 2 }, { "owned", 1 } } } },
			};
			// AddScene pushes the detail directly with a BootParam, without passing through the
			// book.
			SceneManager.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam { skillId = 3001 });
			Open(host, SceneId.SkillDetail);
			Assert.Equal("BOOK_EVO_INFO_ABILITY", Label("SkillDetail/titleLabel"));
			Assert.True(((SkillDetailAbilityView)Get(Find<SkillDetail>(), "abilityView")).gameObject.activeSelf);
			Assert.False(((SkillDetailSkillView)Get(Find<SkillDetail>(), "skillView")).gameObject.activeSelf);
			Assert.Equal("Raises agility.", Label("SkillDetail/descLabel"));
		}

		[Fact]
		public void ChatStampDetailShowsTheStampOfItsAtlas()
		{
			using var host = LogIn();
			// As a gacha reward's stamp icon opens it.
			var type = typeof(SceneRoot).Assembly.GetType("ChatStampDetail");
			var param = type.GetNestedType("BootParam", BindingFlags.NonPublic)
				.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(long) }, null).Invoke(new object[] { 2L });
			SceneManager.instance.AddScene(SceneId.ChatStampDetail, param);
			Open(host, SceneId.ChatStampDetail);
			var detail = FindAll<MonoBehaviour>().First(b => b.GetType().Name == "ChatStampDetail");
			Assert.True(((GameObject)Get(detail, "main")).activeSelf);
			// The stamp's atlas, chat/stamp/1, is among the loader's asset names, and the sprite
			// is named after the stamp, "2".
			Assert.Contains("chat/stamp/1", ((AssetBundleLoader)Get(detail, "loader")).assetNames);
			Assert.Equal("2", ((UISprite)Get(detail, "stampSprite")).spriteName);
			// OnTapCancel removes the scene from the scene stack.
			host.Game.Call("ChatStampDetail", "OnTapCancel");
			host.Game.Wait(0.5f);
			Assert.DoesNotContain(SceneId.ChatStampDetail, SceneManager.instance.sceneIds);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void TheSortMenuOrdersTheSkillBookAscending()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("SkillBook"));
			Open(host, SceneId.SkillBook);
			host.Game.Call("SkillBook", "OnClickSortMenu");
			Open(host, SceneId.SortMenu);
			var view = Find<SortMenuSkillView>();
			// The ascending button is chosen and OK applies it, which closes the sort menu and
			// reorders the plates.
			view.OnClickSortOrder(OrderButton(SortMenu.ORDER_TYPE.ASC));
			view.OnClickOk();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain(SceneId.SortMenu, SceneManager.instance.sceneIds);
			Assert.Equal(new[] { "Guard Up", "Iron Skin", "Dawn Slash", "Gale" }, Plates());
			Assert.Equal("SORT_SKILL_FILTER_FORMAT", Label("SkillBook/sortButtonLabel"));
		}

		[Fact]
		public void LatentAbilitiesHaveATabOfTheirOwn()
		{
			using var host = LogIn();
			// 3001 is in both ids and uskill_ids, and it appears only on the latent tab, not on
			// the default one.
			host.Server.Replies["book/skill/"] = new Dictionary<string, object> { { "ids", new object[] { 3001 } }, { "uskill_ids", new object[] { 3001 } } };
			Find<MypageSubMenu>().OnPressBookMenu(Button("AbilityBook"));
			Open(host, SceneId.SkillBook);
			Assert.Empty(Plates());
			Find<SkillBook>().OnPressTab(Button("latent"));
			host.Game.Wait(0.5f);
			Assert.Equal(new[] { "Quick Step" }, Plates());
		}
	}
}
