/*
 * Fusion holds the finger moves the tests share. Each step calls the handler a tap would call and
 * waits for the next screen. The longer paths (ToMaterials, ToPayChoice, ToResult) call the
 * shorter ones in order, so each one starts where the previous one ended. CompositionTests runs
 * the enhance, skill evolution, skill setting and salvage, skill book and awakening flows, either
 * through those paths or straight from the party menu. Before a flow a test may put an edited
 * reply in Server.Replies; afterwards it reads back the request the game sent for each step and
 * the labels the screens show.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The moves of a player's finger on the fusion scene (which the Player builds with the
	/// steps its scene file holds, Player.SceneParts).</summary>
	static class Fusion
	{
		/// <summary>My Page's footer to the party menu, then the party menu's button.</summary>
		internal static void Open(Host host, string partyButton)
		{
			host.Game.Call("Footer", "OnPressParty");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Party));
			// The one second wait lets the party menu finish opening before its button handler is
			// called.
			host.Game.Wait(1);
			host.Game.Call("Party", partyButton);
		}

		/// <summary>An equipment's detail: its enhance (or awake) button goes to the party menu, which opens the fusion for it.</summary>
		internal static void OpenForEquipment(Host host, string eid, Composition.AWAKE awake)
		{
			// Skips the equipment detail. The party scene is started with a Composition.Param that
			// carries the equipment, accessory mode and the given awake setting, and this opens
			// the material choice at once.
			SceneManager.instance.ChangeScene(SceneId.Party, new Party.StartupInfo(new Composition.Param(eid, Composition.MODE.ACCESSORY, awake)));
			Wait<CompositionMaterialSelect>(host);
		}

		internal static void Chara(string cid)
		{
			// Icons without data are passed over; First throws if no icon holds that character, so
			// the test fails at the tap.
			UnityEngine.Object.FindObjectsOfType<CharacterIcon>().First(i => i.data != null && i.data.cid == cid).OnTap();
		}

		internal static void Accs(string eid)
		{
			UnityEngine.Object.FindObjectsOfType<AccessoryIcon>().First(i => i.data != null && i.data.eid == eid).OnTap();
		}

		/// <summary>Enhance: base c103 chosen, its materials to choose.</summary>
		internal static void ToMaterials(Host host)
		{
			Open(host, "OnClickComposition");
			Wait<CompositionBaseSelect>(host);
			Chara("c103");
			Wait<CompositionMaterialSelect>(host);
		}

		/// <summary>Enhance: base c103, materials c104 and c105, through the checks to the pay type choice.</summary>
		internal static void ToPayChoice(Host host, bool evolve = true)
		{
			ToMaterials(host);
			Chara("c104");
			Chara("c105");
			Find<CompositionMaterialSelect>().OnClickDone();
			// Each half second pause lets the reply to the last step arrive before the next popup
			// is looked up.
			host.Game.Wait(0.5f);
			Find<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			// The skill evolution popup is answered only when the last request sent is
			// composition/confirm/; the answer is yes or no as evolve says.
			if (host.Urls.Last() == "composition/confirm/") Find<CompositionSkillEvolutionCheckPopup>().OnPressButton(Button(evolve ? "yes" : "no"));
			Wait<CompositionConfirm>(host);
		}

		/// <summary>Pays with gran, runs the fusion and touches through its animation to the result.</summary>
		internal static void ToResult(Host host)
		{
			ToPayChoice(host);
			Find<CompositionConfirm>().OnClickGran();
			Wait<CompositionSkillConfirm>(host);
			Find<CompositionSkillConfirm>().OnClickExec();
			Touch<CompositionAction>(host);
			Wait<CompositionResult>(host);
		}

		/// <summary>Waits for the fusion animation to end, then touches the screen.</summary>
		internal static void Touch<T>(Host host) where T : CompositionContents
		{
			Wait<T>(host);
			var action = Find<T>();
			// touchSprite is read from a private field of the screen, and it becomes active once
			// the animation has ended.
			var touch = Field<GameObject>(action, "touchSprite");
			// The wait allows up to 20 s; on a timeout the failure message lists the errors the
			// host collected.
			Assert.True(host.WaitFor(() => touch.activeSelf, 20), "animation; errors: " + string.Join("\n", host.Errors));
			// Tapping the action screen moves on to the result.
			UICamera.Tap(action.gameObject);
		}
	}

	/// <summary>Enhancing a character, evolving and setting its skills, making skill books, awakening.</summary>
	public class CompositionTests
	{
		[Fact]
		public void EnhanceShowsTheExpAndLevelTheMaterialsGive()
		{
			using var host = Util.LogIn();
			Fusion.Open(host, "OnClickComposition");
			Util.Wait<CompositionBaseSelect>(host);
			// Loaded, the screen no longer masks the player's taps.
			Assert.False(Util.Shown("Composition/maskPanel"));
			// Five characters are held out of a limit of 100.
			Assert.Equal("5/100", Util.Label("Composition/main/CompositionBaseSelect/charCount"));
			Fusion.Chara("c103");
			Util.Wait<CompositionMaterialSelect>(host);
			// Choosing the base sends getskillevoneed with the cid of that base.
			Assert.Equal("c103", host.Request("composition/getskillevoneed/")["cid"]);
			Assert.Equal("Cyra", Util.Label("Composition/main/CompositionMaterialSelect/baseName"));
			Fusion.Chara("c104");
			Fusion.Chara("c105");
			// 300 exp + 200 + 150 = 650: level 4 (from 450), 50 short of level 5 (700).
			Assert.Equal("350", Util.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Assert.Equal("Lv.4", Util.Label("Composition/main/CompositionMaterialSelect/nextLv"));
			Assert.Equal("[76D0DB]0000000[-]50 EXP", Util.Label("Composition/main/CompositionMaterialSelect/nextExp"));
			// getskillevoneed marks the materials that can evolve a skill (2001) or ability (3001) of the base.
			var materials = Util.Find<CompositionMaterialSelect>().compData.materials;
			Assert.True(materials.Single(c => c.cid == "c105").skillEvoFlag);
			Assert.True(materials.Single(c => c.cid == "c105").pskillEvoFlag);
			Assert.False(materials.Single(c => c.cid == "c104").skillEvoFlag);
		}

		[Fact]
		public void EnhanceRunsWithTheGranPriceExpAndLevel()
		{
			using var host = Util.LogIn();
			Fusion.ToPayChoice(host);
			// Both check and confirm send the materials in the reverse order of the taps.
			Assert.Equal("c105,c104", Util.Strings(host.Request("composition/check/")["materials"]));
			Assert.Equal("c105,c104", Util.Strings(host.Request("composition/confirm/")["materials"]));
			Assert.Equal("3,000", Util.Label("Composition/main/CompositionConfirm/granPrice"));
			// The confirm screen shows 650 exp for a gran payment, the total worked out in the
			// earlier test.
			Assert.Equal("650", Util.Label("Composition/main/CompositionConfirm/detailInfo/gran_exp"));
			Util.Find<CompositionConfirm>().OnClickGran();
			Util.Wait<CompositionSkillConfirm>(host);
			Assert.Equal("3,000", Util.Label("Composition/main/CompositionSkillConfirm/priceLabel"));
			Util.Find<CompositionSkillConfirm>().OnClickExec();
			Fusion.Touch<CompositionAction>(host);
			Util.Wait<CompositionResult>(host);
			var exec = host.Request("composition/execute/");
			Assert.Equal("c103", exec["cid"]);
			Assert.Equal("c105,c104", Util.Strings(exec["materials"]));
			// A gran payment is type "0", sent with price 3000, exp 650 and next level 4, all as
			// strings.
			Assert.Equal(new object[] { "3000", "650", "4", "0" }, new[] { exec["price"], exec["exp"], exec["next"], exec["type"] });
			Assert.Equal("Lv.4/", Util.Label("Composition/main/CompositionResult/lv"));
			// The level rises by one, from 3 to 4, and HP rises by 40.
			Assert.Equal("(+1)", Util.Label("Composition/main/CompositionResult/upLv"));
			Assert.Equal("(+40)", Util.Label("Composition/main/CompositionResult/hpPlus"));
		}

		[Fact]
		public void PayingWithCoinSendsTheCoinPriceExpAndLevel()
		{
			using var host = Util.LogIn();
			Fusion.ToPayChoice(host);
			Util.Find<CompositionConfirm>().OnClickCoin();
			Util.Wait<CompositionSkillConfirm>(host);
			Assert.Equal("25", Util.Label("Composition/main/CompositionSkillConfirm/priceLabel"));
			Util.Find<CompositionSkillConfirm>().OnClickExec();
			Util.Wait<CompositionAction>(host);
			var exec = host.Request("composition/execute/");
			// A coin payment is type "1": 25 coins give 825 exp, which passes the 700 needed for
			// level 5, so next is "5".
			Assert.Equal(new object[] { "25", "825", "5", "1" }, new[] { exec["price"], exec["exp"], exec["next"], exec["type"] });
		}

		[Fact]
		public void NotEnoughGranKeepsTheConfirmAndTellsWhy()
		{
			using var host = Util.LogIn();
			// A reply of status 1 to execute is taken as not enough gran.
			host.Server.Replies["composition/execute/"] = new Dictionary<string, object> { { "status", 1 } };
			Fusion.ToPayChoice(host);
			Util.Find<CompositionConfirm>().OnClickGran();
			Util.Wait<CompositionSkillConfirm>(host);
			Util.Find<CompositionSkillConfirm>().OnClickExec();
			host.Game.Wait(1);
			// The error label explains the failure, the confirm screen stays, and no action screen
			// is created.
			Assert.Equal("CMPS_NOT_ENOUGH_GRAN", Util.Label("Composition/exeError/checkLabel"));
			Assert.NotNull(Util.Find<CompositionSkillConfirm>());
			Assert.Null(Util.Find<CompositionAction>());
		}

		[Fact]
		public void ALimitThatCannotBreakKeepsTheConfirmAndHidesTheLoading()
		{
			using var host = Util.LogIn();
			// A reply of status 4 to execute leaves the confirm screen in place and takes loading
			// down.
			host.Server.Replies["composition/execute/"] = new Dictionary<string, object> { { "status", 4 } };
			Fusion.ToPayChoice(host);
			Util.Find<CompositionConfirm>().OnClickGran();
			Util.Wait<CompositionSkillConfirm>(host);
			Util.Find<CompositionSkillConfirm>().OnClickExec();
			host.Game.Wait(1);
			Assert.Contains("composition/execute/", host.Urls);
			Assert.False(SceneManager.instance.isLoadingActive);
			Assert.NotNull(Util.Find<CompositionSkillConfirm>());
			Assert.Null(Util.Find<CompositionAction>());
		}

		[Fact]
		public void EvolvingSkillsRecalculatesWithEveryMark()
		{
			using var host = Util.LogIn();
			Fusion.ToPayChoice(host, evolve: true);
			var recalc = host.Request("composition/recalculation/");
			// With evolution accepted, skills 2003 and 2001 are both sent in evoskids, each with a
			// mark of 1 in skchks.
			Assert.Equal("2003,2001", Util.Strings(recalc["evoskids"]));
			Assert.Equal("1,1", Util.Strings(recalc["skchks"]));
			// The recalculated price replaces the confirm's.
			Assert.Equal("3,000", Util.Label("Composition/main/CompositionConfirm/granPrice"));
		}

		[Fact]
		public void DecliningEvolutionClearsTheMarkOfTheSkillThatCouldEvolve()
		{
			using var host = Util.LogIn();
			Fusion.ToPayChoice(host, evolve: false);
			var popup = Util.Field<CompositionSkillEvolutionCheckPopup>(Util.Find<Composition>(), "evoCheckPopup");
			// The evolution popup asked about Dawn Slash.
			Assert.Equal("Dawn Slash", Util.Field<UILabel>(popup, "skillLabel").text);
			var recalc = host.Request("composition/recalculation/");
			// After declining, evoskids holds only 2003, while skchks still has two marks and the
			// second is cleared to 0.
			Assert.Equal("2003", Util.Strings(recalc["evoskids"]));
			Assert.Equal("1,0", Util.Strings(recalc["skchks"]));
			// The materials of the confirm's reply, which lists them as they were sent.
			Assert.Equal("c105,c104", Util.Strings(recalc["materials"]));
		}

		[Fact]
		public void NoSkillThatCanEvolveAsksNothing()
		{
			using var host = Util.LogIn();
			// The confirm reply is built as if materials c104 and c105 had been sent.
			var confirm = Util.Data("composition/confirm/", sent: Util.Map(("materials", new object[] { "c104", "c105" })));
			var skills = (object[])((Dictionary<string, object>)confirm["info"])["base_skills"];
			((Dictionary<string, object>)skills[1])["rate_list"] = new object[] { 0, 0 };
			host.Server.Replies["composition/confirm/"] = confirm;
			Fusion.ToPayChoice(host);
			Assert.DoesNotContain("composition/recalculation/", host.Urls);
			// Without a recalculation the price of the confirm itself, 3,500, stays, rather than
			// the 3,000 a recalculation gives in the other tests.
			Assert.Equal("3,500", Util.Label("Composition/main/CompositionConfirm/granPrice"));
		}

		[Fact]
		public void PartyAndLockedCharactersAreNotMaterials()
		{
			using var host = Util.LogIn();
			Fusion.ToMaterials(host);
			// Neither tap selects c101 or c106, so getExp stays 0.
			Fusion.Chara("c101");
			Fusion.Chara("c106");
			Assert.Equal("0", Util.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Assert.All(Util.Find<CompositionMaterialSelect>().compData.materials, c => Assert.Equal(0, c.select));
			Util.Find<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			// With nothing chosen, Done sends no check.
			Assert.DoesNotContain("composition/check/", host.Urls);
		}

		[Fact]
		public void TheMaterialCheckWarnsFirstWhenTheServerAsks()
		{
			using var host = Util.LogIn();
			// Status 1 with a message makes the check stop at a popup that shows the text from the
			// server.
			host.Server.Replies["composition/check/"] = new Dictionary<string, object> { { "status", 1 }, { "message", "Aria is a rare material." } };
			Fusion.ToMaterials(host);
			Fusion.Chara("c105");
			Util.Find<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Assert.Equal("Aria is a rare material.", Util.Label("Composition/main/CompositionMaterialSelect/checkMaterialPopup/msgLabel"));
			Assert.DoesNotContain("composition/confirm/", host.Urls);
		}

		[Fact]
		public void SkillBooksAsMaterialsAreSentByTheirSkill()
		{
			using var host = Util.LogIn();
			Fusion.ToMaterials(host);
			// Switches the material list to skill books.
			Util.Find<CompositionMaterialSelect>().OnChangeType(Util.Button("book"));
			host.Game.Wait(0.5f);
			var book = UnityEngine.Object.FindObjectsOfType<CompositionBook>().Single(b => b.data != null && b.data.skillid == 2001);
			book.OnPressButton(Util.Button("plus"));
			book.OnPressButton(Util.Button("plus"));
			// Two of the three books of skill 2001 are chosen, which gives 200 exp in all.
			Assert.Equal("2/3", book.countLabel.text);
			Assert.Equal("200", Util.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Util.Find<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			// Each book goes out as its skill id, once for each book chosen.
			Assert.Equal("2001,2001", Util.Strings(host.Request("composition/check/")["skillids"]));
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			var confirm = host.Request("composition/confirm/");
			Assert.Equal("2001,2001", Util.Strings(confirm["skillids"]));
			// With only books chosen, the confirm request carries no materials key.
			Assert.False(confirm.ContainsKey("materials"));
			// The fusion runs with the books of the confirm's reply.
			Util.Find<CompositionSkillEvolutionCheckPopup>().OnPressButton(Util.Button("yes"));
			Util.Wait<CompositionConfirm>(host);
			Util.Find<CompositionConfirm>().OnClickGran();
			Util.Wait<CompositionSkillConfirm>(host);
			Util.Find<CompositionSkillConfirm>().OnClickExec();
			Assert.True(host.WaitFor(() => host.Urls.Contains("composition/execute/")));
			Assert.Equal("2001,2001", Util.Strings(host.Request("composition/execute/")["skillids"]));
		}

		[Fact]
		public void SettingSkillsKeepsTheChosenOnes()
		{
			using var host = Util.LogIn();
			Fusion.ToResult(host);
			// Three skills for two slots: the two marked first are kept.
			Assert.Equal("CMPS_SELECT_SKILL", Util.Label("Composition/main/CompositionResult/skillSelectPopup/messageLabel"));
			// The first exec keeps the marked skills and the second keeps the marked abilities.
			Util.Find<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Assert.Equal("CMPS_SELECT_ABILITY", Util.Label("Composition/main/CompositionResult/skillSelectPopup/messageLabel"));
			Util.Find<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Util.Find<CompositionSkillSelectConfirm>().OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
			// Guard Up is left out: the warning lists it, then nothing is salvaged.
			Assert.Equal("Guard Up", Util.Label("Composition/main/CompositionResult/skillWarningPopup/scrollView/itemPrefab(Clone)/nameLabel"));
			Util.Find<CompositionSkillBookWarning>().OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
			// Nothing is marked for salvage, so no precheck is sent.
			Assert.DoesNotContain("card/booklize/some/precheck/", host.Urls);
			Util.Find<CompositionSkillBookSalvage>().OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
			var set = host.Request("composition/setskill/");
			Assert.Equal("c103", set["cid"]);
			Assert.Equal("2003,2001", Util.Strings(set["skills"]));
			Assert.Equal("3001", Util.Strings(set["abilities"]));
			// The request has no blanks key when nothing is salvaged, and the result keeps two
			// skills.
			Assert.False(set.ContainsKey("blanks"));
			Assert.Equal(2, Util.Find<CompositionResult>().exeData.skills.Count);
		}

		/// <summary>To the salvage popup with Guard Up (the skill left out) marked to become a book.</summary>
		static void ToSalvage(Host host)
		{
			Fusion.ToResult(host);
			Util.Find<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Util.Find<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Util.Find<CompositionSkillSelectConfirm>().OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
			// Marks Guard Up (skill 2002) for salvage by tapping its selectable item.
			UnityEngine.Object.FindObjectsOfType<CompositionResultSkillItem>().Single(i => i.isSelectable && i.data != null && i.data.master.id == 2002).OnClickSelect();
			Util.Find<CompositionSkillBookWarning>().OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void SalvagedSkillsBecomeBooksWithTheBlankBooksHeld()
		{
			using var host = Util.LogIn();
			ToSalvage(host);
			// The precheck lists the skill marked for salvage.
			Assert.Equal("2002", Util.Strings(host.Request("card/booklize/some/precheck/")["skillids"]));
			// Two blank skill books held, one used.
			Assert.Equal(" 1", Util.Label("Composition/main/CompositionResult/skillWarningPopup/salvagePopup/afterCount/numLabel"));
			var salvage = Util.Find<CompositionSkillBookSalvage>();
			// With enough blank books held, the private yesButton is enabled.
			Assert.True(Util.Field<Commons.LongTap>(salvage, "yesButton").isEnabled);
			salvage.OnPressButton(Util.Button("yes"));
			host.Game.Wait(0.5f);
			// setskill then sends the salvaged skill under blanks.
			Assert.Equal("2002", Util.Strings(host.Request("composition/setskill/")["blanks"]));
		}

		[Fact]
		public void ShortOfBlankBooksTheyAreBoughtFirst()
		{
			using var host = Util.LogIn();
			// A precheck reply of status 1 with a price, a count and an item reports that blank
			// books are short.
			host.Server.Replies["card/booklize/some/precheck/"] = new Dictionary<string, object>
			{
				{ "status", 1 }, { "price", 50 }, { "num", 1 },
				{ "item", new Dictionary<string, object> { { "category", 1 }, { "type", 2 }, { "mid", 102 }, { "num", 1 } } },
			};
			ToSalvage(host);
			var salvage = Util.Find<CompositionSkillBookSalvage>();
			// Yes is disabled and the buy button is shown.
			Assert.False(Util.Field<Commons.LongTap>(salvage, "yesButton").isEnabled);
			Assert.True(Util.Field<GameObject>(salvage, "buyBlankbookButton").activeSelf);
			salvage.OnClickBuyBlankbookButton();
			host.Game.Wait(0.5f);
			Util.Find<CharacterDetailBrankBookBuyConfirmPopup>().OnClickYes();
			host.Game.Wait(1);
			var buy = host.Request("card/buyblank/");
			// The buy request sends type 1 and count 1, compared as text.
			Assert.Equal(new object[] { "1", "1" }, new[] { buy["type"].ToString(), buy["num"].ToString() });
			// The bought books are counted and the salvage is checked again.
			Assert.Equal(3, salvage.GetComponentInParent<CompositionResult>().exeData.num_sk_blankbook);
			// The precheck is sent twice, once by ToSalvage and once after buying.
			Assert.Equal(2, host.Urls.Count(u => u == "card/booklize/some/precheck/"));
		}

		[Fact]
		public void AnUnfinishedSkillSetReopensTheResult()
		{
			using var host = Util.LogIn();
			var top = Util.Data("composition/");
			// skillsetflg 1 in the composition top reply marks a skill set left unfinished.
			top["skillsetflg"] = 1;
			host.Server.Replies["composition/"] = top;
			Fusion.Open(host, "OnClickComposition");
			Util.Wait<CompositionResult>(host);
			// Opening the fusion then requests composition/result/ and reopens the result for Cyra
			// at Lv.4.
			Assert.Contains("composition/result/", host.Urls);
			Assert.Equal("Cyra", Util.Label("Composition/main/CompositionResult/continueConfirm/nameLabel"));
			Assert.Equal("Lv.4/", Util.Label("Composition/main/CompositionResult/lv"));
		}

		[Fact]
		public void AwakeningACharacterShowsItsPriceAndNewLimit()
		{
			using var host = Util.LogIn();
			Fusion.Open(host, "OnClickAwake");
			Util.Wait<CompositionBaseSelect>(host);
			// The awake button requests composition/awake/.
			Assert.Equal("composition/awake/", host.Urls.Last());
			Fusion.Chara("c103");
			Util.Wait<CompositionMaterialSelect>(host);
			Assert.Equal("c103", host.Request("composition/awake/select/")["cid"]);
			Fusion.Chara("c105");
			Fusion.Chara("c107");
			Util.Find<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			// The awake flow sends no material check.
			Assert.DoesNotContain("composition/check/", host.Urls);
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			Util.Wait<CompositionAwakeConfirm>(host);
			// As in enhancing, the materials are sent in the reverse order of the taps.
			Assert.Equal("c107,c105", Util.Strings(host.Request("composition/awake/confirm/")["materials"]));
			Assert.Equal("5,000", Util.Label("Composition/main/CompositionAwakeConfirm/need_gran"));
			Assert.True(Util.Find<CompositionAwakeConfirm>().execButton.isEnabled);
			Util.Find<CompositionAwakeConfirm>().OnClickExec();
			Fusion.Touch<CompositionAwakeCharaAction>(host);
			Util.Wait<CompositionResult>(host);
			var exec = host.Request("composition/awake/execute/");
			Assert.Equal("5000", exec["price"]);
			Assert.Equal("c107,c105", Util.Strings(exec["materials"]));
			// The request sends no exp; the result shows max level 70, and the next label offers
			// another awakening.
			Assert.False(exec.ContainsKey("exp"));
			Assert.Equal("70", Util.Label("Composition/main/CompositionResult/maxLv"));
			Assert.Equal("CMPS_CONTINUE_AWAKE", Util.Label("Composition/main/CompositionResult/nextLabel"));
			// The skill book the awakening gave is shown.
			Assert.Single(Util.Field<List<CompositionData.SkillBookInfo>>(Util.Find<CompositionSkillBookConfirm>(), "itemData"));
		}

		[Fact]
		public void AwakeningTakesNoMoreThanFourAwakeningsInAll()
		{
			using var host = Util.LogIn();
			Fusion.Open(host, "OnClickAwake");
			Util.Wait<CompositionBaseSelect>(host);
			Fusion.Chara("c103");
			Util.Wait<CompositionMaterialSelect>(host);
			var materials = Util.Find<CompositionMaterialSelect>().compData.materials;
			// Base awake 1 + material awake 3 + one material = 5 > 4: refused; c105 (awake 0) makes 2.
			Fusion.Chara("c108");
			// select 0 means c108 was not taken; chosen materials get select 1, 2 and so on in the
			// order they are picked.
			Assert.Equal(0, materials.Single(c => c.cid == "c108").select);
			Fusion.Chara("c105");
			Assert.Equal(1, materials.Single(c => c.cid == "c105").select);
			// With c105 chosen, c107 (awake 0) makes 1 + 2 = 3.
			Fusion.Chara("c107");
			Assert.Equal(2, materials.Single(c => c.cid == "c107").select);
		}
	}
}
