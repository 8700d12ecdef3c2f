/*
 * Drives the battalion screen through a logged-in Host and checks what it shows and what it sends.
 * Open goes from the party menu into the battalion edit, Next turns to the next battalion page,
 * and Edit opens one party of the current battalion in the party edit and pages forward to it.
 * Each test reads labels through Util.Text, private fields through Util.Field, and request
 * parameters through P. Helpers wait a fixed time after each scene change or page turn so the
 * assertions that follow read the settled page. Tests that change a reply set host.Server.Replies
 * before the call that sends that request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Battalions: their pages and total power, the main battalion, the swap of two parties and
	/// the edit of a battalion's party.</summary>
	public class PartyBattalionTests
	{
		/// <summary>
		/// Looks up one key of the request recorded for a URL and converts it with
		/// Convert.ToString, so numeric and string parameters both compare as text: a pgid of 2
		/// reads "2".
		/// </summary>
		static string P(Host host, string url, string key) { return Convert.ToString(host.Request(url)[key]); }
		/// <summary>
		/// Finds the PartyBn on every call rather than caching it, so each helper reads the live
		/// scene.
		/// </summary>
		static PartyBn Scene() { return Util.Find<PartyBn>(); }
		/// <summary>
		/// Reads the private field "partyBnSelector" by name, so renaming that field in PartyBn
		/// breaks these tests.
		/// </summary>
		static PartyBnSelector Selector() { return Util.Field<PartyBnSelector>(Scene(), "partyBnSelector"); }
		static Commons.LongTap Button(string name) { return Util.Field<Commons.LongTap>(Scene(), name); }

		/// <summary>The party menu's battalion button: the battalion pages built.</summary>
		static void Open(Host host)
		{
			// The battalion edit is reached from the party menu, so Menu must run first or the
			// "Party" controller has nothing to answer OnClickPartyBnEdit.
			Parties.Menu(host);
			host.Game.Call("Party", "OnClickPartyBnEdit");
			// Waits until the scene exists and its "main" object is active; on timeout the message
			// carries the host's logged errors.
			Assert.True(host.WaitFor(() => Scene() != null && Util.Field<GameObject>(Scene(), "main").activeSelf), "PartyBnEdit; errors: " + string.Join("\n", host.Errors));
			// Gives the battalion pages half a second to build before tests read their labels.
			host.Game.Wait(0.5f);
		}

		static void Next(Host host)
		{
			// After the swipe, GetCurrent and the page-dependent buttons refer to the new page
			// only once the 1.5 second wait has passed.
			Selector().OnTapNext();
			host.Game.Wait(1.5f);
		}

		/// <summary>The edit button of party n (1-based) on the battalion page shown: the party edit of
		/// the battalion, on that party's page. (The selector sets its scroll bar to that page, which the
		/// stand-in's scroll view does not follow: the pages start at the first, and the player swipes.)</summary>
		static PartyPn Edit(Host host, int n)
		{
			// The battalion page shown; its "parties" list is 0-based, hence the n - 1 index on
			// the next line.
			var item = Selector().GetCurrent();
			((PartyBnSelectorItemParty)Util.List(Util.Field<object>(item, "parties"))[n - 1]).OnTapEdit();
			// Waits for the PartyPn scene with an active "main" object before any paging is done.
			Assert.True(host.WaitFor(() => Util.Find<PartyPn>() != null && Util.Field<GameObject>(Util.Find<PartyPn>(), "main").activeSelf), "PartyPnEdit; errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(1f);
			var pn = Util.Find<PartyPn>();
			// Taps next n - 1 times: for n = 3 it taps twice and lands on the third party's page.
			for (int i = 1; i < n; i++)
			{
				Util.Field<Commons.PartySelector>(pn, "partySelector").OnTapNext();
				host.Game.Wait(1.5f);
			}
			return pn;
		}

		[Fact]
		public void BattalionEditShowsEachBattalionWithItsTotalPower()
		{
			using var host = Util.LogIn();
			Open(host);
			// Opening the battalion edit must have requested the battalion list.
			Assert.Contains("party/battalion/", host.Urls);
			Assert.Equal("First Legion", Util.Text(host, "Battalion1/partyBnName"));
			// The total is the sum of the battalion's parties' power.
			Assert.Equal((20430 + 15372).ToString(), Util.Text(host, "Battalion1/totalBpt"));
			Assert.Equal("20430", Util.Text(host, "Battalion1/Party1/bpt"));
			Assert.Equal("Lv.30", Util.Text(host, "Battalion1/Party1/Char1/level"));
			Assert.Equal("Lv.45", Util.Text(host, "Battalion1/Party2/Char1/level"));
			// Battalion 2 has no name, so it shows the localized format filled with its number.
			Assert.Equal(Localization.Format("PARTY_BATTALION_FORMAT", "2"), Util.Text(host, "Battalion2/partyBnName"));
			Assert.Equal("8360", Util.Text(host, "Battalion2/totalBpt"));
			// Battalion 1 is the main one.
			Assert.False(Button("mainPartyBtn").isEnabled);
			Assert.True(Button("swapBtn").gameObject.activeSelf);
			// Catches errors logged while building the pages, which no other assertion would
			// reveal.
			Assert.True(host.Errors.Count == 0, string.Join("\n", host.Errors));
		}

		[Fact]
		public void SettingTheMainBattalionSendsItsPgid()
		{
			using var host = Util.LogIn();
			Open(host);
			Next(host);
			Assert.True(Button("mainPartyBtn").isEnabled);
			// Called only after Next, so the main button acts on battalion 2.
			host.Game.Call("PartyBn", "OnTapMainPartyButton");
			// The wait ends only once the request was sent and the button has greyed, showing the
			// accepted reply updated the page.
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setbtmain/") && !Button("mainPartyBtn").isEnabled));
			// Battalion 2 is sent as pgid "2", while locally it sits at index 1 of bnParties.
			Assert.Equal("2", P(host, "party/setbtmain/", "pgid"));
			var data = Util.Field<PartyBnData>(Scene(), "partyData");
			Assert.True(data.bnParties[1].is_main);
			Assert.False(data.bnParties[0].is_main);
		}

		[Fact]
		public void AMainBattalionTheServerRefusesStaysAsItWas()
		{
			using var host = Util.LogIn();
			// A reply with status "0" is set before Open so it is in place when setbtmain is sent;
			// the checks below show the refusal leaves battalion 1 as main and the button enabled.
			host.Server.Replies["party/setbtmain/"] = new Dictionary<string, object> { { "status", "0" } };
			Open(host);
			Next(host);
			host.Game.Call("PartyBn", "OnTapMainPartyButton");
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setbtmain/")));
			// Gives the refused reply time to be handled, so the assertions are not passing only
			// because nothing has happened yet.
			host.Game.Wait(0.5f);
			Assert.True(Button("mainPartyBtn").isEnabled);
			Assert.True(Util.Field<PartyBnData>(Scene(), "partyData").bnParties[0].is_main);
			// An empty battalion can be neither main nor swapped.
			Next(host);
			// The third battalion page has no party member, so both buttons are hidden rather than
			// greyed.
			Assert.False(Button("mainPartyBtn").gameObject.activeSelf);
			Assert.False(Button("swapBtn").gameObject.activeSelf);
		}

		[Fact]
		public void SwappingTwoPartiesSendsThemAndShowsTheNewOrder()
		{
			using var host = Util.LogIn();
			Open(host);
			// Enters swap mode on battalion 1; OnSelect takes the party's 0-based index as a
			// string.
			host.Game.Call("PartyBn", "OnTapPartySwap");
			host.Game.Call("PartyBnSwap", "OnSelect", "0");
			// The second pick is what sends the replace request; the wait below ends when party 1
			// shows the former party 2's power.
			host.Game.Call("PartyBnSwap", "OnSelect", "1");
			Assert.True(host.WaitFor(() => Util.Text(host, "Battalion1/Party1/bpt") == "15372"));
			Assert.Equal("1", P(host, "party/battalion/replace/", "pgid"));
			// The first pick (index 0) goes out as b_pid "1" and the second (index 1) as a_pid
			// "2".
			Assert.Equal("1", P(host, "party/battalion/replace/", "b_pid"));
			Assert.Equal("2", P(host, "party/battalion/replace/", "a_pid"));
			Assert.Equal("Lv.45", Util.Text(host, "Battalion1/Party1/Char1/level"));
			Assert.Equal("Lv.30", Util.Text(host, "Battalion1/Party2/Char1/level"));
		}

		[Fact]
		public void ASecondTapOnTheSamePartyTakesThePickBack()
		{
			using var host = Util.LogIn();
			Open(host);
			host.Game.Call("PartyBn", "OnTapPartySwap");
			host.Game.Call("PartyBnSwap", "OnSelect", "0");
			// Tapping index 0 again drops the pick, so index 2 becomes the first pick and no
			// request is sent yet.
			host.Game.Call("PartyBnSwap", "OnSelect", "0");
			host.Game.Call("PartyBnSwap", "OnSelect", "2");
			Assert.DoesNotContain("party/battalion/replace/", host.Urls);
			host.Game.Call("PartyBnSwap", "OnSelect", "1");
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/battalion/replace/")));
			// With index 2 picked first and index 1 second, b_pid is "3" and a_pid "2".
			Assert.Equal("3", P(host, "party/battalion/replace/", "b_pid"));
			Assert.Equal("2", P(host, "party/battalion/replace/", "a_pid"));
		}

		[Fact]
		public void EditingABattalionsPartySendsItAndTheBattalionTakesItBack()
		{
			using var host = Util.LogIn();
			Open(host);
			// Opens the party edit on the battalion's second party.
			var pn = Edit(host, 2);
			// The battalion content is hidden while the party edit is shown.
			Assert.False(Util.Field<GameObject>(Scene(), "content").activeSelf);
			Assert.Equal(Localization.Get("PARTY_NAME_2"), Util.Text(host, "partyName"));
			var select = Parties.Select(host, "PartyPn");
			// The card list is asked for battalion 1 (pgid "1") and its party 2 (pid "2").
			Assert.Equal("1", P(host, "party/cardlist/", "pgid"));
			Assert.Equal("2", P(host, "party/cardlist/", "pid"));
			Assert.Equal("c3,-,-,-,-", Parties.Slots(select));
			Assert.Equal("e2,-,-,-,-", Parties.AccsSlots(select));
			// Cyra moves to slot 2, and slot 1 is left empty.
			Parties.DragChar(host, select, "c3", 2);
			Assert.Equal("-,c3,-,-,-", Parties.Slots(select));
			// The first OK comes before the accessory drag; the second brings up the power label
			// and the confirm popup.
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			Parties.DragAccs(host, select, "e3", 2);
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			// 13340 + 2032 was party 2's former 15372, so 420 is what e3 adds: 15792 in all.
			Assert.Equal((13340 + 2032 + 420).ToString(), Util.Text(host, "powerLabel"));
			host.Game.Call("PartyConfirmPopup", "Hide", "ok");
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/setup/all/") && !select.gameObject.activeSelf), string.Join("\n", host.Errors));
			Assert.Equal("1", P(host, "party/setup/all/", "pgid"));
			Assert.Equal("2", P(host, "party/setup/all/", "pid"));
			// Empty slots go to the server as "0", where the select shows "-".
			Assert.Equal("0,c3,0,0,0", Util.Strings(host.Request("party/setup/all/")["cids"]));
			Assert.Equal("e2,e3,0,0,0", Util.Strings(host.Request("party/setup/all/")["eids"]));
			// The page shows the reply's 35802, not the locally summed 15792, so it is rebuilt
			// from the server's party.
			Assert.Equal("35802", Util.Text(host, "scrollViewPrefab(Clone)/Party2/bpt"));

			host.Game.Call("PartyPn", "OnClickReturn");
			Assert.True(host.WaitFor(() => Util.Find<PartyPn>() == null && Util.Field<GameObject>(Scene(), "content").activeSelf));
			// Back on the battalion, the total uses the saved party: 20430 + 35802 = 56232.
			Assert.Equal((20430 + 35802).ToString(), Util.Text(host, "Battalion1/totalBpt"));
		}

		[Fact]
		public void AMemberOfAnotherPartyOfTheBattalionIsRefused()
		{
			using var host = Util.LogIn();
			Open(host);
			Edit(host, 2);
			var select = Parties.Select(host, "PartyPn");
			// c1 (Aria) already belongs to party 1 of this battalion.
			Parties.DragChar(host, select, "c1", 2);
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			host.Game.Call("PartyEditCharSelect", "OnTapOk");
			host.Game.Call("PartyConfirmPopup", "Hide", "ok");
			host.Game.Wait(0.5f);
			var window = Util.Field<ErrorMessageWindow>(Util.Find<PartyPn>(), "widnow");
			// The error window (field "widnow") names the character and both parties, and the
			// setup request is never sent.
			Assert.Equal(Localization.Format("PARTY_SAME_ERROR_FORMAT", "Aria", Localization.Get("PARTY_NAME_1"), Localization.Get("PARTY_NAME_2")), window.text.text);
			Assert.DoesNotContain("party/setup/all/", host.Urls);
		}

		[Fact]
		public void AnotherPartysMembersCanBeTakenOver()
		{
			using var host = Util.LogIn();
			Open(host);
			Edit(host, 3);
			var select = Parties.Select(host, "PartyPn");
			// Party 3 of the battalion starts with no member.
			Assert.Equal("-,-,-,-,-", Parties.Slots(select));
			host.Game.Call("PartyEditCharSelect", "OnTapLoadParty");
			// The loader fetches the party list (party/) and shows the first party's name in
			// "partyNo".
			Assert.True(host.WaitFor(() => host.Urls.Contains("party/") && Util.Find<PartyEditLoader>() != null && Util.Text(host, "partyNo") != null), string.Join("\n", host.Errors));
			Assert.Equal("Dawn Squad", Util.Text(host, "partyNo"));
			host.Game.Call("PartyEditLoader", "OnPressSelect");
			host.Game.Wait(0.5f);
			// OnPressSelect copies the loaded party's characters and accessory into the empty
			// slots.
			Assert.Equal("c1,c2,-,-,-", Parties.Slots(select));
			Assert.Equal("e1,-,-,-,-", Parties.AccsSlots(select));
		}
	}
}
