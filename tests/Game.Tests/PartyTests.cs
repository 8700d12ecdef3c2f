/*
 * Covers the party scenes outside battalions, with finger-level helpers the battalion tests share.
 * Parties opens scenes in a fixed order: Menu reaches the party menu, Edit builds on Menu, and
 * Select needs the edit scene named by its controller argument to be shown. DragChar and DragAccs
 * copy a drag by calling the select's private drag handler and then the target slot's OnDrop with
 * the drag object, and Slots and AccsSlots read the five slots back as comma-separated ids.
 * PartyTests uses these with page paths and private fields to check the menu, the pages, main and
 * defense parties, member setup, naming and the limit expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The moves of a player's finger on the party scenes (which the Player builds with the
	/// slot lists their scene files hold, Player.PartySceneParts).</summary>
	static class Parties
	{
		/// <summary>My Page's footer to the party menu.</summary>
		internal static void Menu(Host host)
		{
			// Starts from the footer, so the game must already be on a page that has it, as after
			// Util.LogIn.
			host.Game.Call("Footer", "OnPressParty");
			// Waits until the scene manager is on the party scene and the Party object's "main" is
			// active.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Party && Field<GameObject>(Find<Party>(), "main").activeSelf), "Party; errors: " + string.Join("\n", host.Errors));
		}

		/// <summary>The party menu's edit button: the party edit with its pages built.</summary>
		internal static PartyEdit Edit(Host host)
		{
			Menu(host);
			// Edit depends on Menu, since OnClickPartyEdit is answered by the Party controller.
			host.Game.Call("Party", "OnClickPartyEdit");
			Assert.True(host.WaitFor(() => Find<PartyEdit>() != null && Field<GameObject>(Find<PartyEdit>(), "main").activeSelf), "PartyEdit; errors: " + string.Join("\n", host.Errors));
			// Gives the party pages half a second to build before the PartyEdit is returned.
			host.Game.Wait(0.5f);
			return Find<PartyEdit>();
		}

		/// <summary>The edit button of the page shown: the member select with the card lists.</summary>
		internal static PartyEditCharSelect Select(Host host, string controller)
		{
			// The controller name picks which scene's edit button is pressed, "PartyEdit" or
			// "PartyPn".
			host.Game.Call(controller, "OnClickEditButton");
			// Waits for both the member select and its IconDragPanel, since the drags below need
			// the panel's slots.
			Assert.True(host.WaitFor(() => Find<PartyEditCharSelect>() != null && Find<IconDragPanel>() != null), "select; errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(0.5f);
			return Find<PartyEditCharSelect>();
		}

		/// <summary>A card lifted off the list (the icon showing it) and let go over slot n (1-based) of
		/// its page, as NGUI tells the slot.</summary>
		internal static void DragChar(Host host, PartyEditCharSelect select, string cid, int slot)
		{
			// First throws if no shown CharacterIcon carries that cid, so a card missing from the
			// list fails the test here.
			var icon = UnityEngine.Object.FindObjectsOfType<CharacterIcon>().First(i => i.data != null && i.data.cid == cid);
			// Calls the private drag handler with the icon, which sets up the drag object read on
			// the next line.
			Invoke(select, "OnDragChar", icon);
			var drag = select.GetDragCharacter();
			// GetTarget is 0-based, hence slot - 1; the drop receives the drag's game object as
			// NGUI would pass it.
			Invoke(drag.GetTarget<PartyDropCharacter>(slot - 1), "OnDrop", drag.gameObject);
			// A short wait lets the drop settle before the slots are read.
			host.Game.Wait(0.2f);
		}

		internal static void DragAccs(Host host, PartyEditCharSelect select, string eid, int slot)
		{
			// Same steps as DragChar, but matching accessory icons by eid.
			var icon = UnityEngine.Object.FindObjectsOfType<AccessoryIcon>().First(i => i.data != null && i.data.eid == eid);
			Invoke(select, "OnDragAccs", icon);
			var drag = select.GetDragAccessory();
			Invoke(drag.GetTarget<PartyDropAccessory>(slot - 1), "OnDrop", drag.gameObject);
			host.Game.Wait(0.2f);
		}

		/// <summary>The cards in the character slots, in slot order ("-" for an empty one).</summary>
		internal static string Slots(PartyEditCharSelect select)
		{
			var drag = select.GetDragCharacter();
			// Always reads exactly five slots, 0 to 4; a slot whose iconData is null reads "-".
			return string.Join(",", Enumerable.Range(0, 5).Select(i => drag.GetTarget<PartyDropCharacter>(i).iconData?.cid ?? "-"));
		}

		internal static string AccsSlots(PartyEditCharSelect select)
		{
			var drag = select.GetDragAccessory();
			// Reads the accessory slots the same way, using eid.
			return string.Join(",", Enumerable.Range(0, 5).Select(i => drag.GetTarget<PartyDropAccessory>(i).iconData?.eid ?? "-"));
		}	}

	/// <summary>Parties: the party menu, viewing and editing a party, naming it, the main and defense
	/// party, and the party limit's expansion.</summary>
	public class PartyTests
	{
		static string P(Host host, string url, string key) { return Convert.ToString(host.Request(url)[key]); }
		/// <summary>
		/// Builds the path of a label on party page n: Page(2, "bpt") gives
		/// "scrollViewPrefab(Clone)/Party2/bpt".
		/// </summary>
		static string Page(int n, string label) { return "scrollViewPrefab(Clone)/Party" + n + "/" + label; }
		static Commons.LongTap Button(PartyEdit edit, string name) { return Util.Field<Commons.LongTap>(edit, name); }
		/// <summary>
		/// Reads the PartyEdit's private party list; i is 0-based, so Data(edit, 1) is party 2.
		/// </summary>
		static PartyData.Party Data(PartyEdit edit, int i) { return Util.Field<PartyData.Parties>(edit, "dataparties").parties[i]; }

		/// <summary>Swipes the party pages to the next one.</summary>
		static void Next(Host host, PartyEdit edit)
		{
			// Waits 1.5 seconds so the buttons and name shown belong to the new page.
			Util.Field<Commons.PartySelector>(edit, "partySelector").OnTapNext();
			host.Game.Wait(1.5f);
		}

		[Fact]
		public void PartyMenuShowsTheFusionBonus()
		{
			using var host = Util.LogIn();
			Parties.Menu(host);
			// The menu requests party/top/, and the bonus label shows the reply's text.
			Assert.Contains("party/top/", host.Urls);
			Assert.Equal("Fusion great success x2 until 12/31", Util.Text(host, "bonusLabel"));
			// With the default reply the battalion button is enabled.
			Assert.True(Util.Field<Commons.LongTap>(Util.Find<Party>(), "bnEditLock").isEnabled);
		}

		[Fact]
		public void LockedBattalionsAndNoBonusGreyTheButtonAndHideTheLabel()
		{
			using var host = Util.LogIn();
			// The reply sets bnedit_lock to 1 and an empty comp_rate_info; together they grey the
			// battalion button and hide the bonus label.
			host.Server.Replies["party/top/"] = new Dictionary<string, object> { { "bnedit_lock", 1 }, { "comp_rate_info", "" } };
			Parties.Menu(host);
			var party = Util.Find<Party>();
			Assert.False(Util.Field<Commons.LongTap>(party, "bnEditLock").isEnabled);
			Assert.False(Util.Field<UILabel>(party, "bonusLabel").gameObject.activeSelf);
		}

		[Fact]
		public void PartyEditShowsThePartiesOfTheServer()
		{
			using var host = Util.LogIn();
			var edit = Parties.Edit(host);
			Assert.Contains("party/", host.Urls);
			Assert.Equal("Dawn Squad", Util.Text(host, "partyname"));
			Assert.Equal("20430", Util.Text(host, Page(1, "bpt")));
			Assert.Equal("Aria", Util.Text(host, Page(1, "Char1/name")));
			Assert.Equal("Lv.30", Util.Text(host, Page(1, "Char1/level")));
			Assert.Equal("Bram", Util.Text(host, Page(1, "Char2/name")));
			// Party 1 has only two members, so the third slot's label cannot be found and Text
			// gives null.
			Assert.Null(Util.Text(host, Page(1, "Char3/name")));
			Assert.Equal("Cyra", Util.Text(host, Page(2, "Char1/name")));
			Assert.Equal("15372", Util.Text(host, Page(2, "bpt")));
			// Parties 4 and 5 that the server did not send are left out of the pages.
			Assert.Null(Util.Text(host, Page(4, "bpt")));
			// The expand button is enabled with the default data.
			Assert.True(Button(edit, "expandBtn").isEnabled);
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void InTheTutorialPartyEditShowsTheTutorialPartyAndItsGuide()
		{
			using var host = Util.LogIn();
			// The tutorial phase is set before Edit, so the edit requests tutorial/party/ instead
			// of party/.
			ProtocolManager.instance.tutorial = Tutorial.PHASE.PHASE_3;
			var edit = Parties.Edit(host);
			Assert.Contains("tutorial/party/", host.Urls);
			Assert.DoesNotContain("party/", host.Urls);
			// The tutorial guide is shown over the edit.
			Assert.True(Util.Field<TutorialGuide>(edit, "tutorialGuide").gameObject.activeSelf);
			Assert.Equal("20430", Util.Text(host, Page(1, "bpt")));
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void MainAndDefenseButtonsFollowThePageShown()
		{
			using var host = Util.LogIn();
			var edit = Parties.Edit(host);
			// Party 1 is the main party: its main button is greyed, its defense button is not.
			Assert.False(Button(edit, "mainPartyBtn").isEnabled);
			Assert.True(Button(edit, "dfnsPartyBtn").isEnabled);
			Next(host, edit);
			// Party 2 has no name, so it shows the NONAMEPARTY text followed by its number.
			Assert.Equal(Localization.Get("NONAMEPARTY") + "2", Util.Text(host, "partyname"));
			Assert.True(Button(edit, "mainPartyBtn").isEnabled);
			// Party 2 is the defense party, so its defense button is greyed and its main button is
			// not.
			Assert.False(Button(edit, "dfnsPartyBtn").isEnabled);
			// Party 3 has no member: neither can be set.
			Next(host, edit);
			Assert.False(Button(edit, "mainPartyBtn").gameObject.activeSelf);
			Assert.False(Button(edit, "dfnsPartyBtn").gameObject.activeSelf);
		}

		[Fact]
		public void SettingTheMainAndDefensePartySendsItsPid()
		{
			using var host = Util.LogIn();
			var edit = Parties.Edit(host);
			Next(host, edit);
			host.Game.Call("PartyEdit", "OnTapMainPartyButton");
			// Waits until the request was sent and party 2 (index 1) is marked main in the local
			// data.
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setmain/") && Data(edit, 1).is_main));
			Assert.Equal("2", P(host, "party/setmain/", "pid"));
			// Setting a new main party clears the flag on the old one.
			Assert.False(Data(edit, 0).is_main);
			Assert.False(Button(edit, "mainPartyBtn").isEnabled);

			// Goes back to party 1 before setting the defense party.
			Util.Field<Commons.PartySelector>(edit, "partySelector").OnTapPrev();
			host.Game.Wait(1.5f);
			// Party 1 is no longer the main party.
			Assert.True(Button(edit, "mainPartyBtn").isEnabled);
			host.Game.Call("PartyEdit", "OnTapDefensePartyButton");
			// Party 1 (index 0) becomes the defense party and party 2 loses the flag.
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setdefense/") && Data(edit, 0).is_defense));
			Assert.Equal("1", P(host, "party/setdefense/", "pid"));
			Assert.False(Data(edit, 1).is_defense);
			Assert.False(Button(edit, "dfnsPartyBtn").isEnabled);
		}

		[Fact]
		public void EditingAPartyPlacesSwapsAndSendsItsMembers()
		{
			using var host = Util.LogIn();
			Parties.Edit(host);
			var select = Parties.Select(host, "PartyEdit");
			// The card list is requested for the page shown, pid "1".
			Assert.Equal("1", P(host, "party/cardlist/", "pid"));
			// The party's members and accessory start in their slots.
			Assert.Equal("c1,c2,-,-,-", Parties.Slots(select));
			Assert.Equal("e1,-,-,-,-", Parties.AccsSlots(select));
			Assert.Equal("3/100", Util.Text(host, "countLabel"));

			// c3 goes to the empty third slot.
			Parties.DragChar(host, select, "c3", 3);
			// A card already in a slot, let go over another, swaps with the card there.
			Parties.DragChar(host, select, "c2", 1);
			// c3 stays in slot 3; c2 and c1 traded slots 1 and 2.
			Assert.Equal("c2,c1,c3,-,-", Parties.Slots(select));
			// The first OK comes before the accessory drag; the second, further down, brings up
			// the power label and the confirm popup.
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			Parties.DragAccs(host, select, "e2", 3);
			// The accessory slots are separate from the character slots; e2 lands in slot 3 beside
			// e1.
			Assert.Equal("e1,-,e2,-,-", Parties.AccsSlots(select));

			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			// The total power: hp + 4 atk + 4 def + 40 agi of each member and accessory.
			Assert.Equal((8360 + 11420 + 13340 + 650 + 2032).ToString(), Util.Text(host, "powerLabel"));
			host.Game.Call("PartyConfirmPopup", "Hide", "ok");
			// Closing the confirm with "ok" sends the setup and closes the select.
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setup/all/") && !select.gameObject.activeSelf), string.Join("\n", host.Errors));
			Assert.Equal("1", P(host, "party/setup/all/", "pid"));
			// Slot order is sent as shown, with "0" for each empty slot.
			Assert.Equal("c2,c1,c3,0,0", Util.Strings(host.Request("party/setup/all/")["cids"]));
			Assert.Equal("e1,0,e2,0,0", Util.Strings(host.Request("party/setup/all/")["eids"]));
			// The page shows the party of the reply; with fewer than five members the notice shows.
			Assert.Equal("35802", Util.Text(host, Page(1, "bpt")));
			Assert.Equal("Cyra", Util.Text(host, Page(1, "Char3/name")));
			// With three members the notice that the party is not full is shown.
			Assert.True(Util.Field<GameObject>(Util.Find<PartyEdit>(), "notMaxMember").activeSelf);
		}

		[Fact]
		public void ATapOnASlotEmptiesItAndThePowerLeavesItOut()
		{
			using var host = Util.LogIn();
			Parties.Edit(host);
			var select = Parties.Select(host, "PartyEdit");
			// Tapping slot 1 removes c1 and leaves c2 in slot 2.
			host.Game.Tap("char1");
			Assert.Equal("-,c2,-,-,-", Parties.Slots(select));
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			// Bram and the Silver Ring left in slot 1.
			Assert.Equal((8360 + 650).ToString(), Util.Text(host, "powerLabel"));
			// Any close but OK goes back to the select.
			host.Game.Call("PartyConfirmPopup", "Hide", "back");
			host.Game.Wait(0.5f);
			// The setup was not sent and the select stays open for more changes.
			Assert.DoesNotContain("party/setup/all/", host.Urls);
			Assert.True(select.gameObject.activeSelf);
		}

		[Fact]
		public void ASetupTheServerRefusesShowsItsMessageAndKeepsTheParty()
		{
			using var host = Util.LogIn();
			// A reply holding only a message is treated as refused: an alert shows that message.
			host.Server.Replies["party/setup/all/"] = new Dictionary<string, object> { { "message", "That card is on a quest." } };
			Parties.Edit(host);
			var select = Parties.Select(host, "PartyEdit");
			Parties.DragChar(host, select, "c3", 3);
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			host.Game.Call("PartyConfirmPopup", "Hide", "ok");
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.Equal("That card is on a quest.", Alert.cautionDesc);
			// The page keeps its former power, 20430.
			Assert.Equal("20430", Util.Text(host, Page(1, "bpt")));
			// The local party still holds only c1 and c2; c3 was not added.
			Assert.Equal("c1,c2", string.Join(",", Util.Field<PartyData.Parties>(Util.Find<PartyEdit>(), "dataparties").parties[0].GetCharMap().Keys));
		}

		/// <summary>The name popup of the party shown, with the name typed.</summary>
		static PartyNameEdit Name(Host host, string name)
		{
			// Opens the name popup of the party shown; the next assertion checks it is prefilled
			// with the current name.
			host.Game.Call("PartyEdit", "OnTapPartyName");
			var edit = Util.Find<PartyNameEdit>();
			Assert.Equal("Dawn Squad", Util.Field<UIInputEx>(edit, "nameInput").value);
			Util.Field<UIInputEx>(edit, "nameInput").value = name;
			// OnChange is called after setting the value so the popup re-checks the text and
			// updates its OK button.
			host.Game.Call("PartyNameEdit", "OnChange");
			return edit;
		}

		[Fact]
		public void NamingAPartySendsTheNameAndShowsIt()
		{
			using var host = Util.LogIn();
			Parties.Edit(host);
			var popup = Name(host, "Blaze");
			host.Game.Call("PartyNameEdit", "OnPressOk", "ok");
			// Waits for the request and for the popup to close.
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setname/") && !popup.gameObject.activeSelf));
			Assert.Equal("1", P(host, "party/setname/", "pid"));
			// This party edit is outside any battalion, and its setname request carries pgid "0".
			Assert.Equal("0", P(host, "party/setname/", "pgid"));
			Assert.Equal("Blaze", P(host, "party/setname/", "name"));
			Assert.Equal("Blaze", Util.Text(host, "partyname"));
			// The new name is also written into the local party data, not only into the label.
			Assert.Equal("Blaze", Data(Util.Find<PartyEdit>(), 0).name);
		}

		[Fact]
		public void ANameWithAnNGWordOrOverEightLettersIsRefusedBeforeSending()
		{
			using var host = Util.LogIn();
			Parties.Edit(host);
			var popup = Name(host, "Mybadword");
			// "Mybadword" is also nine letters long, yet the NG-word message is shown, so that
			// check is reported before the length check.
			host.Game.Call("PartyNameEdit", "OnPressOk", "ok");
			Assert.Equal(Localization.Get("CMN_CANT_SET_NG_WORD"), Alert.cautionDesc);
			Name(host, "Stormriders");
			host.Game.Call("PartyNameEdit", "OnPressOk", "ok");
			// "Stormriders" has eleven letters and is refused with the length message.
			Assert.Equal(Localization.Get("GLD_NAME_WITHIN"), Alert.cautionDesc);
			// Neither refused name sends a request, and the popup stays open with the old name
			// shown.
			Assert.DoesNotContain("party/setname/", host.Urls);
			Assert.Equal("Dawn Squad", Util.Text(host, "partyname"));
			Assert.True(popup.gameObject.activeSelf);
		}

		[Fact]
		public void TheOkButtonTakesOneToSixLetters()
		{
			using var host = Util.LogIn();
			Parties.Edit(host);
			var popup = Name(host, "Sevenxx");
			var ok = Util.Field<Commons.LongTap>(popup, "submitButton");
			// Seven letters keep OK greyed.
			Assert.False(ok.isEnabled);
			Name(host, "Sixxxx");
			// Six letters enable it.
			Assert.True(ok.isEnabled);
			Name(host, "");
			// An empty name greys it again.
			Assert.False(ok.isEnabled);
		}

		[Fact]
		public void ANameTheServerRefusesKeepsThePopupAndTheOldName()
		{
			using var host = Util.LogIn();
			// A reply with status "ng" is set before the popup sends the name.
			host.Server.Replies["party/setname/"] = new Dictionary<string, object> { { "status", "ng" } };
			Parties.Edit(host);
			var popup = Name(host, "Blaze");
			host.Game.Call("PartyNameEdit", "OnPressOk", "ok");
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			// The server's refusal shows the same NG-word caution as the local check.
			Assert.Equal(Localization.Get("CMN_CANT_SET_NG_WORD"), Alert.cautionDesc);
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("Dawn Squad", Util.Text(host, "partyname"));
		}

		/// <summary>The party edit's expand button: the expansion scene with its price.</summary>
		static PartyExpandLimit Expand(Host host)
		{
			Parties.Edit(host);
			// Opening the expansion requests shop/expand/ for its price.
			host.Game.Call("PartyEdit", "OnTapPartyExpand");
			Assert.True(host.WaitFor(() => Util.Find<PartyExpandLimit>() != null && host.Urls.Contains("shop/expand/")));
			// Gives the confirm view half a second to fill in before tests read it.
			host.Game.Wait(0.5f);
			return Util.Find<PartyExpandLimit>();
		}

		[Fact]
		public void ExpandingTheLimitBuysASlotAndReloadsTheParties()
		{
			using var host = Util.LogIn();
			var expand = Expand(host);
			Assert.Equal("1,500", Util.Text(host, "beforeStone"));
			// The default price is 50: 1,500 coins before, 1,450 after, formatted with a thousands
			// separator.
			Assert.Equal("1,450", Util.Text(host, "afterStone"));
			host.Game.Call("PartyExpandLimit", "ExecExpand");
			// Waits for the result view's new limit label to appear.
			Assert.True(host.WaitFor(() => Util.Text(host, "afterLimit") != null));
			// The request carries target "5", the same as the limit shown before.
			Assert.Equal("5", P(host, "shop/expand/exec/", "target"));
			Assert.Equal("5", Util.Text(host, "beforeLimit"));
			Assert.Equal("6", Util.Text(host, "afterLimit"));
			// After the purchase the confirm view is hidden.
			Assert.False(Util.Field<GameObject>(Util.Field<object>(expand, "confirmView"), "baseObject").activeSelf);
			host.Game.Call("PartyExpandLimit", "OnClickCancel");
			// Closing the expansion requests party/ a second time, once more than the first Edit
			// did.
			Assert.True(host.WaitFor(() => host.Urls.Count(u => u == "party/") == 2));
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.PartyExpandLimit, SceneManager.instance.sceneIds);
			Assert.Equal("20430", Util.Text(host, Page(1, "bpt")));
		}

		[Fact]
		public void WithoutCoinsTheExpansionOffersTheShopAndReloadsNothing()
		{
			using var host = Util.LogIn();
			// A price of 1500 against the 1,500 coins of the default data leaves 0 after the
			// purchase.
			host.Server.Replies["shop/expand/"] = new Dictionary<string, object> { { "price", 1500 }, { "party_limit", 5 }, { "is_enable_expand_party", 1 } };
			// An empty exec reply makes the expansion offer the shop popup.
			host.Server.Replies["shop/expand/exec/"] = new Dictionary<string, object>();
			var expand = Expand(host);
			// Coins down to the price show red.
			Assert.Equal("0", Util.Text(host, "afterStone"));
			Assert.Equal(new Color32(255, 0, 0, 255), (Color32)Util.Field<UILabel>(Util.Field<object>(expand, "confirmView"), "afterStone").color);
			host.Game.Call("PartyExpandLimit", "ExecExpand");
			Assert.True(host.WaitFor(() => ApplicationManager.instance.gotoShopPopup.gameObject.activeSelf));
			// No result view is shown, so the limit label is absent.
			Assert.Null(Util.Text(host, "afterLimit"));
			host.Game.Call("PartyExpandLimit", "OnClickCancel");
			host.Game.Wait(1f);
			// Closing after the shop offer does not request the parties again.
			Assert.Equal(1, host.Urls.Count(u => u == "party/"));
		}
	}
}
