/*
 * Drives the accessory screens the way a player would: the party tab, the list, the detail, the
 * sale and the book. Each test then checks the requests sent, the labels and the icon data shown.
 * Every test builds its own logged-in host and disposes it with using. OpenList is the shared path
 * to the list, and Shown and Icon read the icons that are currently on screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The accessory list, detail with its lock, sale and book.</summary>
	public class AccessoryTests
	{
		static Host OpenList()
		{
			var host = LogIn();
			host.Game.Call("Footer", "OnPressParty");
			Open(host, SceneId.Party);
			host.Game.Call("Party", "OnClickAccessory");
			Open(host, SceneId.AcceList);
			return host;
		}

		/// <summary>
		/// Counts only icons that have data and are active in the hierarchy. They are ordered by
		/// their parent's sibling index and then their own, so the array follows the laid-out
		/// order. Book entries have no eid and are named by their mid.
		/// </summary>
		static string[] Shown()
		{
			return FindAll<AccessoryIcon>().Where(i => i.data != null && i.gameObject.activeInHierarchy)
				.OrderBy(i => i.transform.parent.GetSiblingIndex()).ThenBy(i => i.transform.GetSiblingIndex())
				.Select(i => i.data.eid ?? i.data.mid.ToString()).ToArray();
		}

		/// <summary>
		/// First throws when no icon holds that eid, so a missing accessory fails the test at once.
		/// </summary>
		static AccessoryIcon Icon(string eid) { return FindAll<AccessoryIcon>().First(i => i.data != null && i.data.eid == eid); }

		[Fact]
		public void ListShowsTheAccessoriesByRarityDescending()
		{
			using var host = OpenList();
			Assert.Contains("equipment/", host.Urls);
			// e2, e1, e3 is the rarity-descending order, and 3/60 is the three accessories against
			// the cap.
			Assert.Equal(new[] { "e2", "e1", "e3" }, Shown());
			Assert.Equal("3/60", Label("AcceList/charCount"));
			Assert.Equal("Lv 10/20", Icon("e1").data.sortDispParam);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void ALevelSortIsNotAppliedToTheList()
		{
			using var host = OpenList();
			var list = Find<AcceList>();
			host.Game.Call("AcceList", "OnClickSortMenu");
			Open(host, SceneId.SortMenu);
			host.Game.Tap("SortHP");
			host.Game.Tap("OrderASC");
			Find<SortMenuEquipmentView>().OnClickOk();
			host.Game.Wait(0.5f);
			// HP ascending puts e2 first, and its icon then shows its HP, 80.
			Assert.Equal(new[] { "e2", "e3", "e1" }, Shown());
			Assert.Equal("CMN_HP 80", Icon("e2").data.sortDispParam);
			// LEVEL falls back to the sort shown before.
			list.OnSelectedSort(new SortMenu.Result(SortMenu.MODE.EQUIPMENT) { sortType = SortMenu.TYPE.LEVEL, orderType = SortMenu.ORDER_TYPE.DESC });
			host.Game.Wait(0.2f);
			Assert.Equal(new[] { "e2", "e3", "e1" }, Shown());
			// The label still names the HP ascending sort, so the level choice was not stored
			// either.
			Assert.Equal("CMN_HP/MYPG_ASC_ORDER", Label("AcceList/sortButtonLabel"));
		}

		[Fact]
		public void TheSkillTabListsTheSkillsThatComeWithTheAccessory()
		{
			using var host = OpenList();
			Icon("e1").OnTap();
			Open(host, SceneId.AcceDetail);
			host.Game.Call("AcceDetail", "OnChangeView", "SwSkill");
			// The two skill slots together hold one name, so the accessory brings a single skill.
			Assert.Equal(new[] { "Iron Skin" }, Labels("viewSkill/skill1/nameLabel").Concat(Labels("viewSkill/skill2/nameLabel")));
			host.Game.Call("CharacterDetailBaseSkillPlate", "OnTap");
			Assert.Equal("Iron Skin", Label("viewSkill/skillInfo/nameLabel"));
		}

		[Fact]
		public void DetailShowsTheAccessoryAndSavesAChangedLock()
		{
			using var host = OpenList();
			Icon("e1").OnTap();
			Open(host, SceneId.AcceDetail);
			Assert.Equal("e1", host.Request("equipment/detail/")["eid"]);
			Assert.Equal("Silver Ring", Label("AcceDetail/acceName"));
			Assert.Equal("Lucky", Label("AcceDetail/acceNamePrefix"));
			// One press flips flock from 0 to 1. Leaving with Cancel is what sends equipment/lock/
			// with the new value.
			host.Game.Call("CharacterDetailLockControl", "OnClickLock");
			host.Game.Call("AcceDetail", "OnClickCancel");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.AcceList));
			var request = host.Request("equipment/lock/");
			Assert.Equal("e1", request["eid"]);
			Assert.Equal(1, request["flock"]);
			Assert.Equal(1, Icon("e1").data.flock);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void SellingAccessoriesSendsTheChosenOnesAndLeavesTheLockedOut()
		{
			using var host = LogIn();
			host.Game.Call("Footer", "OnPressParty");
			Open(host, SceneId.Party);
			host.Game.Call("Party", "OnClickCharacterDisposal");
			Open(host, SceneId.CharacterDisposal);
			host.Game.Call("CharacterDisposal", "OnClickShowAccesoryView");
			host.Game.Wait(1f);
			Assert.Contains("equipment/selllist/", host.Urls);
			Icon("e1").OnTap();
			Icon("e2").OnTap();
			Icon("e3").OnTap();
			// e2 never becomes selected, so it is the one kept out of the sale; 300 is the price
			// of e1 and e3 together.
			Assert.False(Icon("e2").IsSelected());
			var view = Find<AccessoryDisposal>();
			Assert.Equal(300, (int)Get(view, "getGran"));
			view.OnClickSell();
			// The sale's confirmation, the one popup of its kind.
			host.Game.Call("CharacterDisposalConfirmPopup", "OnPressYes");
			host.Game.Wait(1f);
			var request = host.Request("equipment/sell/");
			// Each eid_list entry is a map whose id is read and sorted, so the order the game
			// sends them in does not matter.
			Assert.Equal(new[] { "e1", "e3" }, ((object[])request["eid_list"]).Cast<Dictionary<string, object>>().Select(d => (string)d["id"]).OrderBy(x => x).ToArray());
			Assert.Equal(300, request["price"]);
			Assert.Equal(new[] { "e2" }, Shown());
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AccessoryBookMarksTheAccessoriesNotYetOwned()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("AcceBook"));
			Open(host, SceneId.AcceBook);
			Assert.Contains("book/accessory/", host.Urls);
			// 1/2 means 7001 is owned and 7002 is not. So 7002 is marked disabled and shows its
			// level cap instead of a level.
			Assert.Equal("1/2", Label("AcceBook/numCount"));
			var icons = FindAll<AccessoryIcon>().Where(i => i.data != null).ToDictionary(i => i.data.mid);
			Assert.False(icons[7001].data.disable);
			Assert.True(icons[7002].data.disable);
			Assert.Equal("MaxLv 30", icons[7002].data.sortDispParam);
			// A tap opens the master entry of the accessory.
			icons[7001].OnTap();
			Open(host, SceneId.AcceDetail);
			// Convert.ToInt64 lets the mid compare as a long, whatever integer type it is stored
			// as.
			Assert.Equal(7001L, System.Convert.ToInt64(host.Request("equipment/howtoget/")["mid"]));
			Assert.Equal("Silver Ring", Label("AcceDetail/acceName"));
		}
	}
}
