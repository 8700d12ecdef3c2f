/*
 * Exercises the character screens of the party tab. These are the list with its sort menu and
 * attribute filter, and the detail with lock, skills, ability stock and latent skill unlock. They
 * also include the sale of cards and skill books, and the character book. OpenList, OpenDetail and
 * OpenSale build a host up to each screen. OpenSale can first put a given card/cardsell/ reply in
 * place, whose cards Card shapes. Tests then call handlers, read private fields with Get, and
 * check the request fields, the icons shown and the sort saved in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The character list with its sort and filters, the character detail, the sale and the character book.</summary>
	public class CharacterTests
	{
		static Host OpenList()
		{
			var host = LogIn();
			host.Game.Call("Footer", "OnPressParty");
			Open(host, SceneId.Party);
			host.Game.Call("Party", "OnClickCharacterList");
			Open(host, SceneId.CharacterList);
			return host;
		}

		/// <summary>
		/// Takes the active icons that have data and orders them by their parent's sibling index,
		/// then their own, so the cids read in display order.
		/// </summary>
		static string[] ShownCids()
		{
			return FindAll<CharacterIcon>().Where(i => i.data != null && i.gameObject.activeInHierarchy)
				.OrderBy(i => i.transform.parent.GetSiblingIndex()).ThenBy(i => i.transform.GetSiblingIndex())
				.Select(i => i.data.cid).ToArray();
		}

		/// <summary>
		/// First throws when no icon has the cid, which fails the test at once.
		/// </summary>
		static CharacterIcon Icon(string cid) { return FindAll<CharacterIcon>().First(i => i.data != null && i.data.cid == cid); }

		[Fact]
		public void ListShowsTheCardsByRarityDescending()
		{
			using var host = OpenList();
			Assert.Contains("card/", host.Urls);
			// Rarity descending gives c3, c1, c2, and the sort button names rarity with descending
			// order.
			Assert.Equal(new[] { "c3", "c1", "c2" }, ShownCids());
			Assert.Equal("Lv 45/60", Icon("c3").data.sortDispParam);
			Assert.Equal("CMN_RARE/MYPG_DESC_ORDER", Label("CharacterList/sortButtonLabel"));
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void SortMenuReordersTheListAndKeepsTheChoice()
		{
			using var host = OpenList();
			host.Game.Call("CharacterList", "OnClickSortMenu");
			Open(host, SceneId.SortMenu);
			host.Game.Tap("SortLEVEL");
			host.Game.Tap("OrderASC");
			Find<SortMenuCharView>().OnClickOk();
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.SortMenu, SceneManager.instance.sceneIds);
			// Level ascending gives c2, c1, c3. The chosen sort and order are stored under the
			// CharacterList keys in PlayerPrefs.
			Assert.Equal(new[] { "c2", "c1", "c3" }, ShownCids());
			Assert.Equal("CMN_LEVEL/MYPG_ASC_ORDER", Label("CharacterList/sortButtonLabel"));
			Assert.Equal((int)SortMenu.TYPE.LEVEL, PlayerPrefs.GetInt("CharacterList:CharacterSort"));
			Assert.Equal((int)SortMenu.ORDER_TYPE.ASC, PlayerPrefs.GetInt("CharacterList:CharacterOrder"));
		}

		[Fact]
		public void SortByAStatShowsThatStatUnderTheIcon()
		{
			using var host = OpenList();
			host.Game.Call("CharacterList", "OnClickSortMenu");
			Open(host, SceneId.SortMenu);
			host.Game.Tap("SortOFFENSE");
			Find<SortMenuCharView>().OnClickOk();
			host.Game.Wait(1f);
			// The offense sort keeps c3 first and shows its attack, 520, under the icon.
			Assert.Equal(new[] { "c3", "c1", "c2" }, ShownCids());
			Assert.Equal("CMN_ATK 520", Icon("c3").data.sortDispParam);
		}

		[Fact]
		public void ClosingTheSortMenuWithoutAChoiceKeepsTheOrder()
		{
			using var host = OpenList();
			host.Game.Call("CharacterList", "OnClickSortMenu");
			Open(host, SceneId.SortMenu);
			host.Game.Call("SortMenu", "OnClickBackground");
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.SortMenu, SceneManager.instance.sceneIds);
			Assert.Equal(new[] { "c3", "c1", "c2" }, ShownCids());
			// No sort was saved, so GetInt returns the default of -1 that it was given.
			Assert.Equal(-1, PlayerPrefs.GetInt("CharacterList:CharacterSort", -1));
		}

		[Fact]
		public void AttributeFilterShowsOnlyTheChosenAttributes()
		{
			using var host = OpenList();
			var list = Find<CharacterList>();
			var toggles = (List<UIToggle>)Get(list, "toggles");
			// The toggles are named by attribute number. With 1 and 2 on, c1 and c2 show. Turning
			// 1 off leaves c2, so c1 has attribute 1, c2 has attribute 2, and c3 has neither.
			toggles.First(t => t.name == "1").value = true;
			toggles.First(t => t.name == "2").value = true;
			// The filter is applied by calling OnValueChange once the toggles are set.
			list.OnValueChange();
			host.Game.Wait(0.5f);
			Assert.Equal(new[] { "c1", "c2" }, ShownCids());
			toggles.First(t => t.name == "1").value = false;
			list.OnValueChange();
			host.Game.Wait(0.5f);
			Assert.Equal(new[] { "c2" }, ShownCids());
		}

		static Host OpenDetail()
		{
			var host = OpenList();
			// c3 is opened; it is the first card in the default order.
			Icon("c3").OnTap();
			Open(host, SceneId.CharacterDetail);
			return host;
		}

		[Fact]
		public void DetailShowsTheCardFromTheServer()
		{
			using var host = OpenDetail();
			var request = host.Request("card/carddetail/");
			Assert.Equal("c3", request["cid"]);
			Assert.Equal("Cyra", Label("CharacterDetail/charName"));
			Assert.Equal("Storm Caller", Label("CharacterDetail/charNamePrefix"));
			Assert.Equal("1300", Label("CharacterDetail/viewParam/hpLabel"));
			Assert.Equal("Gale", Label("CharacterDetail/viewBase/skill1/nameLabel"));
			Assert.Equal("Quick Step", Label("CharacterDetail/viewBase/defaultAbility/nameLabel"));
			Assert.Equal("Leader's Call", Label("CharacterDetail/uskillPlate/nameLabel"));
			// The list sits just below the detail on the scene stack, which is where Cancel
			// returns to.
			Assert.Equal(SceneId.CharacterList, SceneManager.instance.sceneIds[SceneManager.instance.sceneIds.Count - 2]);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void ALockChangedOnTheDetailIsSavedOnLeavingAndShownInTheList()
		{
			using var host = OpenDetail();
			// The lock goes from 0 to 1 and is sent only on leaving. The new value also shows in
			// the list's icon data.
			host.Game.Call("CharacterDetailLockControl", "OnClickLock");
			host.Game.Call("CharacterDetail", "OnClickCancel");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CharacterList));
			var request = host.Request("card/cardlock/");
			Assert.Equal("c3", request["cid"]);
			Assert.Equal(1, request["flock"]);
			Assert.Equal(1, Icon("c3").data.flock);
		}

		[Fact]
		public void LeavingTheDetailWithTheLockUnchangedSendsNothing()
		{
			using var host = OpenDetail();
			// Two presses bring the lock back to its first value, so no card/cardlock/ request is
			// sent.
			host.Game.Call("CharacterDetailLockControl", "OnClickLock");
			host.Game.Call("CharacterDetailLockControl", "OnClickLock");
			host.Game.Call("CharacterDetail", "OnClickCancel");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CharacterList));
			Assert.DoesNotContain("card/cardlock/", host.Urls);
		}

		[Fact]
		public void ASkillOfTheSkillTabOpensThePopupWhoseBookButtonOpensTheSkillBook()
		{
			using var host = OpenDetail();
			Assert.Equal("Gale", Label("viewSkill/skill1/nameLabel"));
			Assert.Equal("Dawn Slash", Label("viewSkill/skill2/nameLabel"));
			Assert.Equal("Quick Step", Label("viewSkill/abili1/nameLabel"));
			// The skill plate opens the info popup for Gale. Its book button then opens the skill
			// book for id 2003 and removes the detail from the stack.
			host.Game.Call("CharacterDetailSkillPlate", "OnTap");
			Assert.Equal("Gale", Label("CharacterDetail/skillInfo/nameLabel"));
			host.Game.Call("CharacterDetailSkillInfo", "OnClickBookButton");
			Open(host, SceneId.SkillDetail);
			Assert.Equal(2003L, System.Convert.ToInt64(host.Request("book/skill/detail/")["id"]));
			Assert.DoesNotContain(SceneId.CharacterDetail, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void TheChosenSkillsAreTurnedIntoBooksButNotAnAbilityInUse()
		{
			using var host = OpenDetail();
			host.Game.Call("CharacterDetailViewSkill", "OnTapBooklizeButton");
			host.Game.Wait(1f);
			var booklize = Find<CharacterDetailMultiBooklize>();
			var skills = (List<CharacterDetailSkillPlate>)Get(booklize, "skills");
			var abilis = (List<CharacterDetailSkillPlate>)Get(booklize, "abilis");
			// skills[1] is Dawn Slash, book 2001, and abilis[0] is an ability. Both counters read
			// 2, yet the precheck lists only 2001.
			skills[1].OnTap();
			abilis[0].OnTap();
			Assert.Equal("2", Text(booklize, "nextSkillItem"));
			Assert.Equal("2", Text(booklize, "nextAbilityItem"));
			booklize.OnExecute();
			host.Game.Wait(1f);
			Assert.Equal("2001", Strings(host.Request("card/booklize/some/precheck/")["skillids"]));
		}

		[Fact]
		public void AbilityStockSetsTheChosenAbilitySlot()
		{
			using var host = OpenDetail();
			host.Game.Call("CharacterDetailViewSkill", "OnTapAbilitySelect");
			Open(host, SceneId.AbilityStock);
			// For the player's own card, the detail request sends uid "0".
			Assert.Equal("0", host.Request("card/carddetail/")["uid"]);
			var items = (List<CharacterDetailAbilitySelectItem>)Get(Find<AbilityStock>(), "items");
			// items[0] is the slot set on opening; items[2] has its label hidden.
			Assert.True(items[0].Selected);
			Assert.False(items[2].gameObject.GetComponentInChildren<UILabel>(true).gameObject.activeSelf);
			var onTap = items[1].onTap;
			// onTap is called directly to choose items[1].
			onTap(items[1]);
			host.Game.Call("AbilityStock", "OnTapDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CharacterDetail));
			var request = host.Request("card/pskillset/");
			Assert.Equal("c3", request["cid"]);
			// slot_list holds index 1. After the reply, the detail marks ability 1 used and
			// ability 0 not.
			Assert.Equal(new object[] { 1 }, (object[])request["slot_list"]);
			var detail = (CharacterDetailData.Detail)Get(Find<CharacterDetailViewSkill>(), "detailData");
			Assert.True(detail.abilities[1].used);
			Assert.False(detail.abilities[0].used);
		}

		[Fact]
		public void AbilityStockSendsNothingWhenTheSetSlotIsKept()
		{
			using var host = OpenDetail();
			host.Game.Call("CharacterDetailViewSkill", "OnTapAbilitySelect");
			Open(host, SceneId.AbilityStock);
			// Done with the first slot still chosen sends no card/pskillset/.
			host.Game.Call("AbilityStock", "OnTapDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.CharacterDetail));
			Assert.DoesNotContain("card/pskillset/", host.Urls);
		}

		[Fact]
		public void ALockedLatentSkillIsUnlockedWithItsMaterialsThenSet()
		{
			using var host = OpenDetail();
			// While the latent skill is locked, the first press asks for the unlock materials and
			// does not set the skill.
			host.Game.Call("CharacterDetailViewSkill", "OnEnableLatentSkill");
			host.Game.Wait(1f);
			Assert.Equal("c3", host.Request("card/uskill/unlock/")["cid"]);
			Assert.DoesNotContain("card/uskillset/", host.Urls);
			var unlock = Find<CharacterDetailUnlock>();
			Assert.True(((Commons.LongTap)Get(unlock, "button")).isEnabled);
			Assert.Equal("Leader's Call", Label("CharacterDetail/unlockPopup/nameLabel"));
			unlock.OnClickExecute();
			host.Game.Wait(2f);
			Assert.Equal("c3", host.Request("card/uskill/unlock/execute/")["cid"]);
			var detail = (CharacterDetailData.Detail)Get(Find<CharacterDetailViewSkill>(), "detailData");
			// After the unlock, the detail data shows the skill unlocked. A second press then sets
			// it through card/uskillset/, and use_flg becomes true.
			Assert.False(detail.latentSkill.is_lock);
			host.Game.Call("CharacterDetailViewSkill", "OnEnableLatentSkill");
			host.Game.Wait(1f);
			Assert.Equal("c3", host.Request("card/uskillset/")["cid"]);
			Assert.True(detail.latentSkill.use_flg);
		}

		[Fact]
		public void UnlockIsRefusedWhileAMaterialIsShort()
		{
			using var host = OpenDetail();
			// Material 102 needs 3 with 1 owned, so the unlock button is disabled even though 101
			// has enough (5 of 2).
			host.Server.Replies["card/uskill/unlock/"] = new Dictionary<string, object> {
				{ "materials", new object[] {
					new Dictionary<string, object> { { "category", 1 }, { "type", 1 }, { "mid", 101 }, { "need", 2 }, { "owned", 5 } },
					new Dictionary<string, object> { { "category", 1 }, { "type", 2 }, { "mid", 102 }, { "need", 3 }, { "owned", 1 } },
				} },
			};
			host.Game.Call("CharacterDetailViewSkill", "OnEnableLatentSkill");
			host.Game.Wait(1f);
			var unlock = Find<CharacterDetailUnlock>();
			Assert.False(((Commons.LongTap)Get(unlock, "button")).isEnabled);
		}

		/// <summary>The sale, with the card/cardsell/ reply given, if one is.</summary>
		static Host OpenSale(Dictionary<string, object> sell = null)
		{
			var host = LogIn();
			// The reply is replaced before the sale opens, so the first card/cardsell/ request
			// already returns it.
			if (sell != null) host.Server.Replies["card/cardsell/"] = sell;
			host.Game.Call("Footer", "OnPressParty");
			Open(host, SceneId.Party);
			host.Game.Call("Party", "OnClickCharacterDisposal");
			Open(host, SceneId.CharacterDisposal);
			return host;
		}

		[Fact]
		public void SellingCharactersSendsTheChosenOnesAndTheirPrice()
		{
			using var host = OpenSale();
			Assert.Contains("card/cardsell/", host.Urls);
			Icon("c2").OnTap();
			Icon("c4").OnTap();
			var disposal = Find<CharacterDisposal>();
			// c2 and c4 come to 270. Dropping c2 in a later test leaves 120, so c2 is worth 150
			// and c4 120.
			Assert.Equal(270, (int)Get(disposal, "getGran"));
			Assert.Equal("270", Label("CharacterDisposal/gran"));
			disposal.OnClickSell();
			var popup = (CharacterDisposalConfirmPopup)Get(disposal, "confirmPopup");
			popup.OnPressYes();
			host.Game.Wait(1f);
			var request = host.Request("card/cardsell/execute/");
			var ids = ((object[])request["cid_list"]).Cast<Dictionary<string, object>>().ToList();
			// Each cid_list entry is a map with id and num. The ids are sorted before comparing,
			// and num is sent as the string 1.
			Assert.Equal(new[] { "c2", "c4" }, ids.Select(d => d["id"]).OrderBy(x => x).ToArray());
			Assert.All(ids, d => Assert.Equal("1", d["num"]));
			Assert.Equal(270, request["price"]);
			// The list the server returns after the sale is shown, with the result message.
			Assert.Equal(new[] { "c1", "c3" }, FindAll<CharacterIcon>().Where(i => i.data != null && i.gameObject.activeInHierarchy).Select(i => i.data.cid).OrderBy(c => c).ToArray());
			// After the sale, the confirmation popup shows its result part.
			Assert.True(((GameObject)Get(popup, "resultPopup")).activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void LockedCharactersAndPartyMembersCannotBeChosenForSale()
		{
			using var host = OpenSale();
			Icon("c1").OnTap();
			Icon("c3").OnTap();
			// Neither c1 nor c3 becomes selected and c1 shows disabled, so the price stays 0.
			Assert.False(Icon("c1").IsSelected());
			Assert.False(Icon("c3").IsSelected());
			Assert.True(Icon("c1").IsDisable());
			var disposal = Find<CharacterDisposal>();
			Assert.Equal(0, (int)Get(disposal, "getGran"));
			disposal.OnClickSell();
			// With nothing chosen the confirmation is not set up.
			Assert.True(string.IsNullOrEmpty(((UILabel)Get(Get(disposal, "confirmPopup"), "label")).text));
			Assert.DoesNotContain("card/cardsell/execute/", host.Urls);
		}

		[Fact]
		public void ATappedAgainCharacterIsDroppedAndTheOthersRenumbered()
		{
			using var host = OpenSale();
			Icon("c2").OnTap();
			Icon("c4").OnTap();
			// Tapping c2 again drops it, and c4 moves from number 2 to 1; 270 less c2's 150 leaves
			// 120.
			Icon("c2").OnTap();
			Assert.False(Icon("c2").IsSelected());
			Assert.Equal(1, Icon("c4").data.select);
			Assert.Equal(120, (int)Get(Find<CharacterDisposal>(), "getGran"));
		}

		[Fact]
		public void QuickSelectPicksTheWeakestUnlockedCharactersOfTheRarity()
		{
			// n1, n2 and n3 are rarity 10 and r1 is rarity 30; n3 is locked (flock 1).
			using var host = OpenSale(new Dictionary<string, object> {
				{ "chars", new object[] {
					Card("n1", 1001, 10, 5, 0, 100), Card("n2", 1002, 10, 3, 0, 90), Card("n3", 1003, 10, 1, 1, 80), Card("r1", 1003, 30, 1, 0, 500),
				} },
				{ "maxcards", 100 },
			});
			var disposal = Find<CharacterDisposal>();
			var filter = (List<UIToggle>)Get(disposal, "selectFilter");
			filter.First(t => t.name == "N").value = true;
			// The N toggle is set, and the press is reported with the first filter's object.
			disposal.OnPressSelectFilter(filter[0].gameObject);
			// Rarity 10 only, the locked one left out, the lowest level first.
			Assert.Equal(1, Icon("n2").data.select);
			Assert.Equal(2, Icon("n1").data.select);
			Assert.Equal(0, Icon("n3").data.select);
			Assert.Equal(0, Icon("r1").data.select);
			Assert.Equal(190, (int)Get(disposal, "getGran"));
		}

		[Fact]
		public void QuickSelectDropsTheChoicesTheAttributeFilterHides()
		{
			var cards = new[] { Card("n1", 1001, 10, 5, 0, 100), Card("n2", 1002, 10, 3, 0, 90), Card("n3", 1002, 10, 1, 0, 80) };
			// n1 gets attribute 1, and n2 and n3 get attribute 2.
			cards[0]["attr"] = 1;
			cards[1]["attr"] = cards[2]["attr"] = 2;
			using var host = OpenSale(new Dictionary<string, object> { { "chars", cards }, { "maxcards", 100 } });
			var disposal = Find<CharacterDisposal>();
			var n1 = Icon("n1").data;
			// n1 is chosen by hand before the filter hides it.
			Icon("n1").OnTap();
			((List<UIToggle>)Get(disposal, "toggles")).First(t => t.name == "2").value = true;
			disposal.OnValueChange();
			host.Game.Wait(0.5f);
			var filter = (List<UIToggle>)Get(disposal, "selectFilter");
			filter.First(t => t.name == "N").value = true;
			disposal.OnPressSelectFilter(filter[0].gameObject);
			// The hidden n1 is no longer chosen: only the two shown, numbered 1 and 2.
			Assert.Equal(0, n1.select);
			// n3 (level 1) comes before n2 (level 3); 80 + 90 = 170.
			Assert.Equal(1, Icon("n3").data.select);
			Assert.Equal(2, Icon("n2").data.select);
			Assert.Equal(170, (int)Get(disposal, "getGran"));
		}

		/// <summary>
		/// id is the number after the first letter, so n2 gives 2, and n1 and r1 both give 1. Every
		/// card made here has maxlevel 40.
		/// </summary>
		static Dictionary<string, object> Card(string cid, int mid, int rare, int level, int flock, int price)
		{
			return new Dictionary<string, object> { { "cid", cid }, { "id", int.Parse(cid.Substring(1)) }, { "mid", mid }, { "rare", rare }, { "level", level }, { "maxlevel", 40 }, { "flock", flock }, { "price", price } };
		}

		[Fact]
		public void RareCharactersNeedTheCheckBeforeTheSale()
		{
			// n1 is rarity 10 and r1 is rarity 30; only r1 is chosen.
			using var host = OpenSale(new Dictionary<string, object> {
				{ "chars", new object[] { Card("n1", 1001, 10, 5, 0, 100), Card("r1", 1003, 30, 1, 0, 500) } },
			});
			Icon("r1").OnTap();
			var disposal = Find<CharacterDisposal>();
			disposal.OnClickSell();
			var popup = (CharacterDisposalConfirmPopup)Get(disposal, "confirmPopup");
			popup.OnPressYes();
			// The first Yes sends nothing because r1 needs the player's check. After
			// OnPressUserOK, the next Yes sells it for 500.
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("card/cardsell/execute/", host.Urls);
			popup.OnPressUserOK();
			popup.OnPressYes();
			host.Game.Wait(0.5f);
			Assert.Equal(500, host.Request("card/cardsell/execute/")["price"]);
		}

		[Fact]
		public void SellingSkillBooksSendsEachBookWithItsCount()
		{
			using var host = OpenSale();
			var disposal = Find<CharacterDisposal>();
			// Switches the sale to skill books.
			disposal.OnChangeType(Button("book"));
			host.Game.Wait(0.5f);
			var books = FindAll<CompositionBook>().Where(b => b.data != null).ToDictionary(b => b.data.skillid);
			Assert.Equal(new[] { 2001, 2002, 3001 }, books.Keys.OrderBy(k => k).ToArray());
			// The callback is cast to the game's delegate type so it can be called with a book and
			// a count of 1.
			var select = (CompositionBook.OnClickButtonCallback)books[2002].onClickCallback;
			select(books[2002], 1);
			// Two calls on 2002 count it twice, so num is 2 for 2002 and 1 for 2001.
			select(books[2002], 1);
			books[2001].onClickCallback(books[2001], 1);
			// The locked book is not taken.
			books[3001].onClickCallback(books[3001], 1);
			// 220 covers 2002 twice and 2001 once. The locked 3001 adds nothing and is left out of
			// the request.
			Assert.Equal(220, (int)Get(disposal, "getGran"));
			disposal.OnClickSell();
			((CharacterDisposalConfirmPopup)Get(disposal, "confirmPopup")).OnPressYes();
			host.Game.Wait(1f);
			var request = host.Request("card/skillsell/execute/");
			// Ids and nums are read from the skillid_list maps as strings.
			var ids = ((object[])request["skillid_list"]).Cast<Dictionary<string, object>>().ToDictionary(d => d["id"], d => d["num"]);
			Assert.Equal("2", ids["2002"]);
			Assert.Equal("1", ids["2001"]);
			Assert.Equal(2, ids.Count);
			Assert.Equal(220, request["price"]);
		}

		[Fact]
		public void CharacterBookMarksTheCharactersNotYetOwned()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("CharacterBook"));
			Open(host, SceneId.CharacterBook);
			Assert.Contains("book/character/", host.Urls);
			// 2/3 means 1001 and 1003 are owned; 1002 is not and shows disabled with no level,
			// while 1003 shows its cap of 60.
			Assert.Equal("2/3", Label("CharacterBook/numCount"));
			var icons = FindAll<CharacterIcon>().Where(i => i.data != null).ToDictionary(i => i.data.mid);
			Assert.Equal(new long[] { 1001, 1002, 1003 }, icons.Keys.OrderBy(k => k).ToArray());
			Assert.True(icons[1002].data.disable);
			Assert.False(icons[1003].data.disable);
			Assert.Equal("MaxLv 60", icons[1003].data.sortDispParam);
		}

		[Fact]
		public void CharacterBookLeavesOutHiddenCharacters()
		{
			using var host = LogIn();
			// With only 1001 owned and 1003 hidden, the count is 1/2 and 1003 gets no icon.
			host.Server.Replies["book/character/"] = new Dictionary<string, object> { { "own_ids", new object[] { 1001 } }, { "hide_ids", new object[] { 1003 } } };
			Find<MypageSubMenu>().OnPressBookMenu(Button("CharacterBook"));
			Open(host, SceneId.CharacterBook);
			Assert.Equal("1/2", Label("CharacterBook/numCount"));
			Assert.DoesNotContain(FindAll<CharacterIcon>(), i => i.data != null && i.data.mid == 1003);
		}

		[Fact]
		public void BookViewOfTheListFiltersSkillOrAbilityBooks()
		{
			using var host = OpenList();
			var list = Find<CharacterList>();
			list.OnChangeType(Button("book"));
			host.Game.Wait(0.5f);
			// The book view of the list holds 2001, 2002 and 3001.
			Assert.Equal(new[] { 2001, 2002, 3001 }, list.itemList.Select(b => b.skillid).OrderBy(x => x).ToArray());
			var result = new SortMenu.Result(SortMenu.MODE.BOOK) { bookType = SortMenu.BOO_KTYPE.SKILL, orderType = SortMenu.ORDER_TYPE.ASC, bookfilter = SortMenu.BOOKTYPE.ABILITY };
			// The ability filter leaves 3001. The skill filter in descending order gives 2002 then
			// 2001, and the book sort is saved under CharacterList:BookSort.
			list.OnSelectedSort(result);
			Assert.Equal(new[] { 3001 }, list.itemList.Select(b => b.skillid).ToArray());
			list.OnSelectedSort(new SortMenu.Result(SortMenu.MODE.BOOK) { bookType = SortMenu.BOO_KTYPE.SKILL, orderType = SortMenu.ORDER_TYPE.DESC, bookfilter = SortMenu.BOOKTYPE.SKILL });
			Assert.Equal(new[] { 2002, 2001 }, list.itemList.Select(b => b.skillid).ToArray());
			Assert.Equal((int)SortMenu.BOO_KTYPE.SKILL, PlayerPrefs.GetInt("CharacterList:BookSort"));
		}

		[Fact]
		public void ABookLockedOnItsDetailIsShownLockedInTheList()
		{
			using var host = OpenList();
			var list = Find<CharacterList>();
			list.OnChangeType(Button("book"));
			host.Game.Wait(0.5f);
			list.OnSelectBook(FindAll<CompositionBook>().First(b => b.data != null && b.data.skillid == 2001));
			Open(host, SceneId.SkillBookDetail);
			// The book detail is asked for by skillid 2001.
			Assert.Equal(2001, host.Request("card/skilldetail/")["skillid"]);
			Assert.Equal("Dawn Slash", Label("SkillBookDetail/nameLabel"));
			host.Game.Call("SkillBookDetail", "OnPressLockButton");
			host.Game.Wait(1f);
			var request = host.Request("card/skilllock/");
			Assert.Equal(2001, request["skillid"]);
			// The lock request sends flock as the string 1, while the list's book item holds it as
			// the number 1.
			Assert.Equal("1", request["flock"]);
			Assert.Equal(1, list.itemList.First(b => b.skillid == 2001).flock);
			Assert.Equal("mark_lock", ((UISprite)Get(Find<SkillBookDetail>(), "lockMark")).spriteName);
		}

		[Fact]
		public void ABookCharacterOpensItsMasterEntryWithoutALock()
		{
			using var host = LogIn();
			Find<MypageSubMenu>().OnPressBookMenu(Button("CharacterBook"));
			Open(host, SceneId.CharacterBook);
			FindAll<CharacterIcon>().First(i => i.data != null && i.data.mid == 1001).OnTap();
			Open(host, SceneId.CharacterDetail);
			// A book entry opens through card/howtoget/ by mid instead of card/carddetail/, and
			// the detail's lock control is hidden.
			Assert.Equal(1001L, System.Convert.ToInt64(host.Request("card/howtoget/")["mid"]));
			Assert.DoesNotContain("card/carddetail/", host.Urls);
			Assert.Equal("Aria", Label("CharacterDetail/charName"));
			Assert.False(Find<CharacterDetail>().GetComponentInChildren<CharacterDetailLockControl>(true).gameObject.activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void AnotherPlayersCardShowsItsOwnerAndNoLock()
		{
			using var host = OpenList();
			host.Server.Replies["card/carddetail/"] = new Dictionary<string, object> {
				{ "cid", "x9" }, { "mid", 1002 }, { "rare", 2 }, { "level", 20 }, { "maxlevel", 40 },
				{ "uid", "200002" }, { "uname", "Kai" }, { "ulevel", 20 }, { "gname", "Night Owls" }, { "friend", 2 },
				{ "favorite", new Dictionary<string, object> { { "mid", 1002 }, { "cid", "x9" } } },
			};
			// The detail is added straight to the scene manager with another player's uid, not
			// through the list's icon.
			var param = new CharacterDetailData.BootParam { uid = "200002", cid = "x9", mid = 1002 };
			SceneManager.instance.AddScene(SceneId.CharacterDetail, param);
			Open(host, SceneId.CharacterDetail);
			Assert.Equal("200002", host.Request("card/carddetail/")["uid"]);
			// The owner's name and guild come from the reply's uname and gname.
			Assert.Equal("Kai", Find<CharacterDetail>().GetComponentsInChildren<UILabel>(true).First(l => l.name == "userNameLabel").text);
			Assert.Equal("Night Owls", Find<CharacterDetail>().GetComponentsInChildren<UILabel>(true).First(l => l.name == "guildLabel").text);
			Assert.False(Find<CharacterDetail>().GetComponentInChildren<CharacterDetailLockControl>(true).gameObject.activeSelf);
		}

		[Fact]
		public void TheListViewOfTheSaleLeavesOutLockedAndPartyCharacters()
		{
			using var host = OpenSale();
			var disposal = Find<CharacterDisposal>();
			// The list view of the sale shows only c2 and c4.
			disposal.OnChangeViewType();
			host.Game.Wait(0.5f);
			var rows = FindAll<CompositionCharItemFrame>().Where(f => f.data != null && f.gameObject.activeInHierarchy).Select(f => f.data.cid).ToArray();
			Assert.Equal(new[] { "c2", "c4" }, rows);
			Assert.Empty(host.Errors);
		}
	}
}
