/*
 * Opens the game data search from My Page's sub menu and drives it by setting the input text and
 * pressing its buttons. Find sets the text and runs the search. Results steps the engine so the
 * scroll view lays out its rows, then reads each row's five slots: it takes the character mid when
 * the character icon is active, otherwise an accessory mid with an "a" prefix. A master data
 * search sends no request, while the owned mode sends the matching ids to "book/search/".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Search = SearchGameData.SearchGameData;
using Row = SearchGameData.SearchGameDataResultListItemPrefab;

namespace Game.Tests
{
	/// <summary>Searching the game data: the master data or what the player owns.</summary>
	public class SearchGameDataTests
	{
		static Search Open(Host host)
		{
			host.LogIn();
			var page = Util.Find<MyPage>();
			page.OnOpenSubMenu();
			page._submenu.OnPressSubMenu(Util.Button("SearchGameData"));
			var search = Util.WaitFind<Search>(host);
			host.Game.Wait(0.5f);
			return search;
		}

		static void Find(Host host, Search search, string text)
		{
			((UIInputEx)Util.Get(search, "input")).value = text;
			search.OnTapSearchExecuteButton();
			host.Game.Wait(0.5f);
		}

		/// <summary>The results shown, row by row: character mids, then accessory mids ("a" + mid).</summary>
		static List<string> Results(Search search)
		{
			// A short engine step lets newly built rows appear before they are read.
			Engine.Step(0.01f);
			var shown = new List<string>();
			foreach (var row in ((UIScrollView)Util.Get(search, "scrollView")).GetComponentsInChildren<Row>())
			{
				var chars = (List<CharacterIconBase>)Util.Get(row, "charIcons");
				var accs = (List<AccessoryIconBase>)Util.Get(row, "accsIcons");
				// Each row has five slots; a slot shows a character or an accessory, and an empty
				// slot adds nothing.
				for (int i = 0; i < 5; i++)
				{
					if (chars[i].gameObject.activeSelf) shown.Add(chars[i].data.mid.ToString());
					else if (accs[i].gameObject.activeSelf) shown.Add("a" + accs[i].data.mid);
				}
			}
			return shown;
		}

		[Fact]
		public void MasterDataSearchShowsMatchingCharactersThenAccessories()
		{
			using var host = new Host();
			var search = Open(host);
			// Opening sends the precheck request and nothing after it.
			Assert.Equal(new[] { "book/search/precheck/" }, host.Urls.SkipWhile(u => u != "book/search/precheck/"));
			Assert.True(((GameObject)Util.Get(search, "main")).activeSelf);
			Find(host, search, "A");
			// Characters come before accessories, and the characters keep the search's own order
			// rather than ascending mid.
			Assert.Equal(new[] { "1003", "1001", "1002", "a7002" }, Results(search));
			Assert.DoesNotContain("book/search/", host.Urls);
		}

		[Fact]
		public void EveryWordMustMatchAndFullWidthSpacesSplitWords()
		{
			using var host = new Host();
			var search = Open(host);
			Find(host, search, "ri\u3000a");
			Assert.Equal(new[] { "1001" }, Results(search));
		}

		[Fact]
		public void EntriesTheServerHidesAreLeftOut()
		{
			using var host = new Host();
			var search = Open(host);
			// The server's reply hides the entries matching "tome", so nothing is shown.
			Find(host, search, "tome");
			Assert.Empty(Results(search));
		}

		[Fact]
		public void OwnedDataSearchAsksTheServerWithTheMatchingIds()
		{
			using var host = new Host();
			var search = Open(host);
			((UIInputEx)Util.Get(search, "input")).value = "a";
			var buttons = (List<SearchGameData.SearchGameDataTypeToggleButton>)Util.Get(search, "selectSearchModeButtons");
			// Switching to the owned mode runs the current text again and sends the matching
			// character, accessory and skill ids. The rows shown are the ones the reply returns.
			buttons[1].OnTapThisButton();
			host.Game.Wait(0.5f);
			var request = host.Request("book/search/");
			Assert.Equal(new long[] { 1001, 1002, 1003 }, ((object[])request["cmids"]).Select(System.Convert.ToInt64));
			Assert.Equal(new long[] { 7002 }, ((object[])request["amids"]).Select(System.Convert.ToInt64));
			Assert.Equal(new long[] { 2001, 2002, 2003 }, ((object[])request["skids"]).Select(System.Convert.ToInt64));
			Assert.Equal(new[] { "1003", "1001", "a7001" }, Results(search));
			// The active mode's label turns white and the other one gray.
			Assert.Equal(Color.white, ((UILabel)Util.Get(buttons[1], "label")).color);
			Assert.Equal(Color.gray, ((UILabel)Util.Get(buttons[0], "label")).color);
		}

		[Fact]
		public void TheSameOrAnEmptySearchIsNotRunAgain()
		{
			using var host = new Host();
			var search = Open(host);
			var buttons = (List<SearchGameData.SearchGameDataTypeToggleButton>)Util.Get(search, "selectSearchModeButtons");
			((UIInputEx)Util.Get(search, "input")).value = "a";
			buttons[1].OnTapThisButton();
			host.Game.Wait(0.5f);
			// Running the same text again, then an empty text, sends nothing more, so
			// "book/search/" is requested only once.
			search.OnTapSearchExecuteButton();
			Find(host, search, "");
			host.Game.Wait(0.5f);
			Assert.Single(host.Urls, u => u == "book/search/");
		}
	}
}
