using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The fusion scene as the Player builds it, with the steps its scene file holds
	/// (Player.SceneParts), and the moves of a player's finger on it.</summary>
	static class Fusion
	{
		/// <summary>Boots and logs in; each scene built gets the parts its scene file holds.</summary>
		internal static Host Boot()
		{
			var host = new Host();
			Engine.SceneBuilder = name =>
			{
				GameHost.BuildScene(name);
				var scenes = (Dictionary<SceneId, SceneRoot>)typeof(SceneManager).GetField("_scenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneManager.instance);
				if (Enum.TryParse(name, out SceneId id) && scenes.TryGetValue(id, out var root)) SceneParts.Add(name, root.gameObject);
			};
			host.LogIn();
			return host;
		}

		internal static T Active<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		internal static void Wait<T>(Host host) where T : UnityEngine.Object
		{
			Assert.True(host.WaitFor(() => Active<T>() != null), typeof(T).Name + "; errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(0.5f);
		}

		/// <summary>My Page's footer to the party menu, then the party menu's button.</summary>
		internal static void Open(Host host, string partyButton)
		{
			host.Game.Call("Footer", "OnPressParty");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Party));
			host.Game.Wait(1);
			host.Game.Call("Party", partyButton);
		}

		/// <summary>An equipment's detail: its enhance (or awake) button goes to the party menu, which opens the fusion for it.</summary>
		internal static void OpenForEquipment(Host host, string eid, Composition.AWAKE awake)
		{
			SceneManager.instance.ChangeScene(SceneId.Party, new Party.StartupInfo(new Composition.Param(eid, Composition.MODE.ACCESSORY, awake)));
			Wait<CompositionMaterialSelect>(host);
		}

		internal static void Chara(string cid)
		{
			UnityEngine.Object.FindObjectsOfType<CharacterIcon>().First(i => i.data != null && i.data.cid == cid).OnTap();
		}

		internal static void Accs(string eid)
		{
			UnityEngine.Object.FindObjectsOfType<AccessoryIcon>().First(i => i.data != null && i.data.eid == eid).OnTap();
		}

		internal static GameObject Button(string name) { return new GameObject(name); }

		internal static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

		internal static string Strings(object list) { return string.Join(",", ((IEnumerable<object>)list).Select(o => o.ToString())); }

		internal static T Field<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
		}

		/// <summary>Enhance: base c103, materials c104 and c105, through the checks to the pay type choice.</summary>
		internal static void ToPayChoice(Host host, bool evolve = true)
		{
			Open(host, "OnClickComposition");
			Wait<CompositionBaseSelect>(host);
			Chara("c103");
			Wait<CompositionMaterialSelect>(host);
			Chara("c104");
			Chara("c105");
			Active<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Active<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			if (host.Urls.Last() == "composition/confirm/") Active<CompositionSkillEvolutionCheckPopup>().OnPressButton(Button(evolve ? "yes" : "no"));
			Wait<CompositionConfirm>(host);
		}

		/// <summary>Pays with gran, runs the fusion and touches through its animation to the result.</summary>
		internal static void ToResult(Host host)
		{
			ToPayChoice(host);
			Active<CompositionConfirm>().OnClickGran();
			Wait<CompositionSkillConfirm>(host);
			Active<CompositionSkillConfirm>().OnClickExec();
			Touch<CompositionAction>(host);
			Wait<CompositionResult>(host);
		}

		/// <summary>Waits for the fusion animation to end, then touches the screen.</summary>
		internal static void Touch<T>(Host host) where T : CompositionContents
		{
			Wait<T>(host);
			var action = Active<T>();
			var touch = Field<GameObject>(action, "touchSprite");
			Assert.True(host.WaitFor(() => touch.activeSelf, 20), "animation; errors: " + string.Join("\n", host.Errors));
			UICamera.Tap(action.gameObject);
		}
	}

	/// <summary>Enhancing a character, evolving and setting its skills, making skill books, awakening.</summary>
	public class CompositionTests
	{
		[Fact]
		public void EnhanceShowsTheExpAndLevelTheMaterialsGive()
		{
			using var host = Fusion.Boot();
			Fusion.Open(host, "OnClickComposition");
			Fusion.Wait<CompositionBaseSelect>(host);
			Assert.Equal("5/100", Fusion.Label("Composition/main/CompositionBaseSelect/charCount"));
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			Assert.Equal("c103", host.Request("composition/getskillevoneed/")["cid"]);
			Assert.Equal("Cyra", Fusion.Label("Composition/main/CompositionMaterialSelect/baseName"));
			Fusion.Chara("c104");
			Fusion.Chara("c105");
			// 300 exp + 200 + 150 = 650: level 4 (from 450), 50 short of level 5 (700).
			Assert.Equal("350", Fusion.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Assert.Equal("Lv.4", Fusion.Label("Composition/main/CompositionMaterialSelect/nextLv"));
			Assert.Equal("[76D0DB]0000000[-]50 EXP", Fusion.Label("Composition/main/CompositionMaterialSelect/nextExp"));
			// getskillevoneed marks the materials that can evolve a skill (2001) or ability (3001) of the base.
			var materials = Fusion.Active<CompositionMaterialSelect>().compData.materials;
			Assert.True(materials.Single(c => c.cid == "c105").skillEvoFlag);
			Assert.True(materials.Single(c => c.cid == "c105").pskillEvoFlag);
			Assert.False(materials.Single(c => c.cid == "c104").skillEvoFlag);
		}

		[Fact]
		public void EnhanceRunsWithTheGranPriceExpAndLevel()
		{
			using var host = Fusion.Boot();
			Fusion.ToPayChoice(host);
			Assert.Equal("c105,c104", Fusion.Strings(host.Request("composition/check/")["materials"]));
			Assert.Equal("c105,c104", Fusion.Strings(host.Request("composition/confirm/")["materials"]));
			Assert.Equal("3,000", Fusion.Label("Composition/main/CompositionConfirm/granPrice"));
			Assert.Equal("650", Fusion.Label("Composition/main/CompositionConfirm/detailInfo/gran_exp"));
			Fusion.Active<CompositionConfirm>().OnClickGran();
			Fusion.Wait<CompositionSkillConfirm>(host);
			Assert.Equal("3,000", Fusion.Label("Composition/main/CompositionSkillConfirm/priceLabel"));
			Fusion.Active<CompositionSkillConfirm>().OnClickExec();
			Fusion.Touch<CompositionAction>(host);
			Fusion.Wait<CompositionResult>(host);
			var exec = host.Request("composition/execute/");
			Assert.Equal("c103", exec["cid"]);
			Assert.Equal(new object[] { "3000", "650", "4", "0" }, new[] { exec["price"], exec["exp"], exec["next"], exec["type"] });
			Assert.Equal("Lv.4/", Fusion.Label("Composition/main/CompositionResult/lv"));
			Assert.Equal("(+1)", Fusion.Label("Composition/main/CompositionResult/upLv"));
			Assert.Equal("(+40)", Fusion.Label("Composition/main/CompositionResult/hpPlus"));
		}

		[Fact]
		public void PayingWithCoinSendsTheCoinPriceExpAndLevel()
		{
			using var host = Fusion.Boot();
			Fusion.ToPayChoice(host);
			Fusion.Active<CompositionConfirm>().OnClickCoin();
			Fusion.Wait<CompositionSkillConfirm>(host);
			Assert.Equal("25", Fusion.Label("Composition/main/CompositionSkillConfirm/priceLabel"));
			Fusion.Active<CompositionSkillConfirm>().OnClickExec();
			Fusion.Wait<CompositionAction>(host);
			var exec = host.Request("composition/execute/");
			Assert.Equal(new object[] { "25", "825", "5", "1" }, new[] { exec["price"], exec["exp"], exec["next"], exec["type"] });
		}

		[Fact]
		public void NotEnoughGranKeepsTheConfirmAndTellsWhy()
		{
			using var host = Fusion.Boot();
			host.Server.Replies["composition/execute/"] = new Dictionary<string, object> { { "status", 1 } };
			Fusion.ToPayChoice(host);
			Fusion.Active<CompositionConfirm>().OnClickGran();
			Fusion.Wait<CompositionSkillConfirm>(host);
			Fusion.Active<CompositionSkillConfirm>().OnClickExec();
			host.Game.Wait(1);
			Assert.Equal("CMPS_NOT_ENOUGH_GRAN", Fusion.Label("Composition/exeError/checkLabel"));
			Assert.NotNull(Fusion.Active<CompositionSkillConfirm>());
			Assert.Null(Fusion.Active<CompositionAction>());
		}

		[Fact]
		public void EvolvingSkillsRecalculatesWithEveryMark()
		{
			using var host = Fusion.Boot();
			Fusion.ToPayChoice(host, evolve: true);
			var recalc = host.Request("composition/recalculation/");
			Assert.Equal("2003,2001", Fusion.Strings(recalc["evoskids"]));
			Assert.Equal("1,1", Fusion.Strings(recalc["skchks"]));
			// The recalculated price replaces the confirm's.
			Assert.Equal("3,000", Fusion.Label("Composition/main/CompositionConfirm/granPrice"));
		}

		[Fact]
		public void DecliningEvolutionClearsTheMarkOfTheSkillThatCouldEvolve()
		{
			using var host = Fusion.Boot();
			Fusion.ToPayChoice(host, evolve: false);
			var popup = Fusion.Field<CompositionSkillEvolutionCheckPopup>(Fusion.Active<Composition>(), "evoCheckPopup");
			Assert.Equal("Dawn Slash", Fusion.Field<UILabel>(popup, "skillLabel").text);
			var recalc = host.Request("composition/recalculation/");
			Assert.Equal("2003", Fusion.Strings(recalc["evoskids"]));
			Assert.Equal("1,0", Fusion.Strings(recalc["skchks"]));
			Assert.Equal("c104,c105", Fusion.Strings(recalc["materials"]));
		}

		[Fact]
		public void NoSkillThatCanEvolveAsksNothing()
		{
			using var host = Fusion.Boot();
			var confirm = GameServer.Server.FromJson(System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "data/composition/confirm.json")).Replace("[0, 30]", "[0, 0]")).RootElement);
			host.Server.Replies["composition/confirm/"] = (Dictionary<string, object>)confirm;
			Fusion.ToPayChoice(host);
			Assert.DoesNotContain("composition/recalculation/", host.Urls);
			Assert.Equal("3,500", Fusion.Label("Composition/main/CompositionConfirm/granPrice"));
		}

		[Fact]
		public void PartyAndLockedCharactersAreNotMaterials()
		{
			using var host = Fusion.Boot();
			Fusion.Open(host, "OnClickComposition");
			Fusion.Wait<CompositionBaseSelect>(host);
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			Fusion.Chara("c101");
			Fusion.Chara("c106");
			Assert.Equal("0", Fusion.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Assert.All(Fusion.Active<CompositionMaterialSelect>().compData.materials, c => Assert.Equal(0, c.select));
			Fusion.Active<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("composition/check/", host.Urls);
		}

		[Fact]
		public void TheMaterialCheckWarnsFirstWhenTheServerAsks()
		{
			using var host = Fusion.Boot();
			host.Server.Replies["composition/check/"] = new Dictionary<string, object> { { "status", 1 }, { "message", "Aria is a rare material." } };
			Fusion.Open(host, "OnClickComposition");
			Fusion.Wait<CompositionBaseSelect>(host);
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			Fusion.Chara("c105");
			Fusion.Active<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Assert.Equal("Aria is a rare material.", Fusion.Label("Composition/main/CompositionMaterialSelect/checkMaterialPopup/msgLabel"));
			Assert.DoesNotContain("composition/confirm/", host.Urls);
		}

		[Fact]
		public void SkillBooksAsMaterialsAreSentByTheirSkill()
		{
			using var host = Fusion.Boot();
			Fusion.Open(host, "OnClickComposition");
			Fusion.Wait<CompositionBaseSelect>(host);
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			Fusion.Active<CompositionMaterialSelect>().OnChangeType(Fusion.Button("book"));
			host.Game.Wait(0.5f);
			var book = UnityEngine.Object.FindObjectsOfType<CompositionBook>().Single(b => b.data != null && b.data.skillid == 2001);
			book.OnPressButton(Fusion.Button("plus"));
			book.OnPressButton(Fusion.Button("plus"));
			Assert.Equal("2/3", book.countLabel.text);
			Assert.Equal("200", Fusion.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Fusion.Active<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Assert.Equal("2001,2001", Fusion.Strings(host.Request("composition/check/")["skillids"]));
			Fusion.Active<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			var confirm = host.Request("composition/confirm/");
			Assert.Equal("2001,2001", Fusion.Strings(confirm["skillids"]));
			Assert.False(confirm.ContainsKey("materials"));
		}

		[Fact]
		public void SettingSkillsKeepsTheChosenOnes()
		{
			using var host = Fusion.Boot();
			Fusion.ToResult(host);
			// Three skills for two slots: the two marked first are kept.
			Assert.Equal("CMPS_SELECT_SKILL", Fusion.Label("Composition/main/CompositionResult/skillSelectPopup/messageLabel"));
			Fusion.Active<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Assert.Equal("CMPS_SELECT_ABILITY", Fusion.Label("Composition/main/CompositionResult/skillSelectPopup/messageLabel"));
			Fusion.Active<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Fusion.Active<CompositionSkillSelectConfirm>().OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
			// Guard Up is left out: the warning lists it, then nothing is salvaged.
			Assert.Equal("Guard Up", Fusion.Label("Composition/main/CompositionResult/skillWarningPopup/scrollView/itemPrefab(Clone)/nameLabel"));
			Fusion.Active<CompositionSkillBookWarning>().OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("card/booklize/some/precheck/", host.Urls);
			Fusion.Active<CompositionSkillBookSalvage>().OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
			var set = host.Request("composition/setskill/");
			Assert.Equal("c103", set["cid"]);
			Assert.Equal("2003,2001", Fusion.Strings(set["skills"]));
			Assert.Equal("3001", Fusion.Strings(set["abilities"]));
			Assert.False(set.ContainsKey("blanks"));
			Assert.Equal(2, Fusion.Active<CompositionResult>().exeData.skills.Count);
		}

		/// <summary>To the salvage popup with Guard Up (the skill left out) marked to become a book.</summary>
		static void ToSalvage(Host host)
		{
			Fusion.ToResult(host);
			Fusion.Active<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Fusion.Active<CompositionAbilitySelect>().OnPressExec();
			host.Game.Wait(0.5f);
			Fusion.Active<CompositionSkillSelectConfirm>().OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
			UnityEngine.Object.FindObjectsOfType<CompositionResultSkillItem>().Single(i => i.isSelectable && i.data != null && i.data.master.id == 2002).OnClickSelect();
			Fusion.Active<CompositionSkillBookWarning>().OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void SalvagedSkillsBecomeBooksWithTheBlankBooksHeld()
		{
			using var host = Fusion.Boot();
			ToSalvage(host);
			Assert.Equal("2002", Fusion.Strings(host.Request("card/booklize/some/precheck/")["skillids"]));
			// Two blank skill books held, one used.
			Assert.Equal(" 1", Fusion.Label("Composition/main/CompositionResult/skillWarningPopup/salvagePopup/afterCount/numLabel"));
			var salvage = Fusion.Active<CompositionSkillBookSalvage>();
			Assert.True(Fusion.Field<Commons.LongTap>(salvage, "yesButton").isEnabled);
			salvage.OnPressButton(Fusion.Button("yes"));
			host.Game.Wait(0.5f);
			Assert.Equal("2002", Fusion.Strings(host.Request("composition/setskill/")["blanks"]));
		}

		[Fact]
		public void ShortOfBlankBooksTheyAreBoughtFirst()
		{
			using var host = Fusion.Boot();
			host.Server.Replies["card/booklize/some/precheck/"] = new Dictionary<string, object>
			{
				{ "status", 1 }, { "price", 50 }, { "num", 1 },
				{ "item", new Dictionary<string, object> { { "category", 1 }, { "type", 2 }, { "mid", 102 }, { "num", 1 } } },
			};
			ToSalvage(host);
			var salvage = Fusion.Active<CompositionSkillBookSalvage>();
			Assert.False(Fusion.Field<Commons.LongTap>(salvage, "yesButton").isEnabled);
			Assert.True(Fusion.Field<GameObject>(salvage, "buyBlankbookButton").activeSelf);
			salvage.OnClickBuyBlankbookButton();
			host.Game.Wait(0.5f);
			Fusion.Active<CharacterDetailBrankBookBuyConfirmPopup>().OnClickYes();
			host.Game.Wait(1);
			var buy = host.Request("card/buyblank/");
			Assert.Equal(new object[] { "1", "1" }, new[] { buy["type"].ToString(), buy["num"].ToString() });
			// The bought books are counted and the salvage is checked again.
			Assert.Equal(3, salvage.GetComponentInParent<CompositionResult>().exeData.num_sk_blankbook);
			Assert.Equal(2, host.Urls.Count(u => u == "card/booklize/some/precheck/"));
		}

		[Fact]
		public void AnUnfinishedSkillSetReopensTheResult()
		{
			using var host = Fusion.Boot();
			var top = GameServer.Server.FromJson(System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "data/composition.json"))).RootElement);
			((Dictionary<string, object>)top)["skillsetflg"] = 1;
			host.Server.Replies["composition/"] = (Dictionary<string, object>)top;
			Fusion.Open(host, "OnClickComposition");
			Fusion.Wait<CompositionResult>(host);
			Assert.Contains("composition/result/", host.Urls);
			Assert.Equal("Cyra", Fusion.Label("Composition/main/CompositionResult/continueConfirm/nameLabel"));
			Assert.Equal("Lv.4/", Fusion.Label("Composition/main/CompositionResult/lv"));
		}

		[Fact]
		public void AwakeningACharacterShowsItsPriceAndNewLimit()
		{
			using var host = Fusion.Boot();
			Fusion.Open(host, "OnClickAwake");
			Fusion.Wait<CompositionBaseSelect>(host);
			Assert.Equal("composition/awake/", host.Urls.Last());
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			Assert.Equal("c103", host.Request("composition/awake/select/")["cid"]);
			Fusion.Chara("c107");
			Fusion.Active<CompositionMaterialSelect>().OnClickDone();
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("composition/check/", host.Urls);
			Fusion.Active<CompositionRareConfirmPopup>().OnPressYes();
			Fusion.Wait<CompositionAwakeConfirm>(host);
			Assert.Equal("c107", Fusion.Strings(host.Request("composition/awake/confirm/")["materials"]));
			Assert.Equal("5,000", Fusion.Label("Composition/main/CompositionAwakeConfirm/need_gran"));
			Assert.True(Fusion.Active<CompositionAwakeConfirm>().execButton.isEnabled);
			Fusion.Active<CompositionAwakeConfirm>().OnClickExec();
			Fusion.Touch<CompositionAwakeCharaAction>(host);
			Fusion.Wait<CompositionResult>(host);
			var exec = host.Request("composition/awake/execute/");
			Assert.Equal("5000", exec["price"]);
			Assert.False(exec.ContainsKey("exp"));
			Assert.Equal("70", Fusion.Label("Composition/main/CompositionResult/maxLv"));
			Assert.Equal("CMPS_CONTINUE_AWAKE", Fusion.Label("Composition/main/CompositionResult/nextLabel"));
			// The skill book the awakening gave is shown.
			Assert.Single(Fusion.Field<List<CompositionData.SkillBookInfo>>(Fusion.Active<CompositionSkillBookConfirm>(), "itemData"));
		}

		[Fact]
		public void AwakeningTakesNoMoreThanFourAwakeningsInAll()
		{
			using var host = Fusion.Boot();
			Fusion.Open(host, "OnClickAwake");
			Fusion.Wait<CompositionBaseSelect>(host);
			Fusion.Chara("c103");
			Fusion.Wait<CompositionMaterialSelect>(host);
			var materials = Fusion.Active<CompositionMaterialSelect>().compData.materials;
			// Base awake 1 + material awake 3 + one material = 5 > 4: refused; c105 (awake 0) makes 2.
			Fusion.Chara("c108");
			Assert.Equal(0, materials.Single(c => c.cid == "c108").select);
			Fusion.Chara("c105");
			Assert.Equal(1, materials.Single(c => c.cid == "c105").select);
			// With c105 chosen, c107 (awake 0) makes 1 + 2 = 3.
			Fusion.Chara("c107");
			Assert.Equal(2, materials.Single(c => c.cid == "c107").select);
		}
	}
}
