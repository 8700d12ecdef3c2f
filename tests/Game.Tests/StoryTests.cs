/*
 * Drives the story book and the story scene. OpenBook logs in and opens the book from My Page's
 * sub menu; OpenChapter goes through the main story button to the first chapter's episode list.
 * Each test then taps buttons and checks requests and labels. Buttons steps the engine once, so
 * buttons just built are gathered. Story tests advance the scenario by sending OnClick to the
 * background and waiting, check the boards, and end when the last line returns to the book.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The story book (chapters, episodes) and reading a story scenario.</summary>
	public class StoryTests
	{
		static StoryBook OpenBook(Host host)
		{
			// The host comes from the caller, so a test can set server replies before this login.
			host.LogIn();
			var page = Util.Find<MyPage>();
			page.OnOpenSubMenu();
			// The sub menu is opened and its book menu shown before StoryBook is pressed, the same
			// order as a player's taps.
			page._submenu.ShowBookMenu();
			page._submenu.OnPressBookMenu(Util.Button("StoryBook"));
			var book = Util.WaitFind<StoryBook>(host);
			// A further half second after the book appears lets it settle before the tests use it.
			host.Game.Wait(0.5f);
			return book;
		}

		static List<StoryBookButton> Buttons(StoryBookView view)
		{
			// One short step runs a frame first, so buttons the view has just built are included.
			Engine.Step(0.01f);
			return view.GetComponentsInChildren<StoryBookButton>().ToList();
		}

		/// <summary>Main story, first chapter: the episode list.</summary>
		static StoryBookStoryView OpenChapter(Host host, StoryBook book)
		{
			// Main story first, then the first chapter; each tap is followed by a wait for its
			// request to be answered.
			Field<StoryBookTopView>(book, "topView").OnSelect(Util.Button("MainBtn"));
			host.Game.Wait(0.5f);
			Buttons(Field<StoryBookCaptionView>(book, "captionView"))[0].OnTap();
			host.Game.Wait(0.5f);
			return Field<StoryBookStoryView>(book, "storyView");
		}

		[Fact]
		public void TheBookListsChaptersThenEpisodes()
		{
			using var host = new Host();
			var book = OpenBook(host);
			Assert.Equal(Localization.Get("BOOK_STORY"), Field<UILabel>(book, "titleLabel").text);
			var caption = Field<StoryBookCaptionView>(book, "captionView");
			Field<StoryBookTopView>(book, "topView").OnSelect(Util.Button("MainBtn"));
			host.Game.Wait(0.5f);
			// The main button sends "book/story/caption/" with mode 1; the event button sends mode
			// 2, as the next test shows.
			Assert.Equal(1, System.Convert.ToInt32(host.Request("book/story/caption/")["mode"]));
			Assert.Equal(Localization.Get("BOOK_MAIN_STORY"), Field<UILabel>(book, "titleLabel").text);
			// numCount reads 2 of 5 for the chapters.
			Assert.Equal("2/5", Field<UILabel>(caption, "numCount").text);
			Assert.Equal(new[] { "Chapter 1: The Eastern Fort", "Chapter 2: Iron and Wind" }, Buttons(caption).Select(b => b.name));

			// A chapter tap sends "book/story/" with the chapter id as a string and the same mode.
			Buttons(caption)[0].OnTap();
			host.Game.Wait(0.5f);
			var request = host.Request("book/story/");
			Assert.Equal("1", request["id"]);
			Assert.Equal(1, System.Convert.ToInt32(request["mode"]));
			var stories = Field<StoryBookStoryView>(book, "storyView");
			Assert.Equal("Chapter 1: The Eastern Fort", Field<UILabel>(book, "titleLabel").text);
			Assert.Equal("3/12", Field<UILabel>(stories, "numCount").text);
			Assert.Equal(new[] { "1-1 Dawn", "1-2 The Gate", "1-3 Storm Warning" }, Buttons(stories).Select(b => b.name));
			// Episode buttons use the story back sprite.
			Assert.Equal("dictionary_btn_menu_story", Field<UISprite>(Buttons(stories)[0], "backSprite").spriteName);
		}

		[Fact]
		public void GoingBackToTheSameChapterListAsksNothingAgain()
		{
			using var host = new Host();
			var book = OpenBook(host);
			OpenChapter(host, book);
			// Return goes from the episodes back to the chapter list, which is shown again from
			// what it already held, with no second caption request.
			book.OnClickReturn();
			host.Game.Wait(0.5f);
			Assert.True(Field<StoryBookCaptionView>(book, "captionView").gameObject.activeSelf);
			Assert.False(Field<StoryBookStoryView>(book, "storyView").gameObject.activeSelf);
			Assert.Single(host.Urls, u => u == "book/story/caption/");
			// After the event button is picked, the next return requests the captions again, now
			// with mode 2.
			Field<StoryBookTopView>(book, "topView").OnSelect(Util.Button("EventBtn"));
			book.OnClickReturn();
			host.Game.Wait(0.5f);
			Assert.Equal(2, host.Urls.Count(u => u == "book/story/caption/"));
			Assert.Equal(2, System.Convert.ToInt32(host.Request("book/story/caption/")["mode"]));
		}

		[Fact]
		public void AnEpisodeIsReadToTheEndAndTheBookComesBack()
		{
			using var host = new Host();
			var book = OpenBook(host);
			var stories = OpenChapter(host, book);
			// The first episode opens Story, which requests "story/" with its scenario name and
			// hides the book's main object.
			Buttons(stories)[0].OnTap();
			var story = Util.WaitFind<Story>(host);
			host.Game.Wait(0.5f);
			Assert.Equal("A10101001", host.Request("story/")["name"]);
			Assert.False(Field<GameObject>(book, "main").activeSelf);
			var header = Util.Get(story, "headerUI");
			Assert.Equal("Chapter 1", Field<UILabel>(header, "chapterCName").text);
			Assert.Equal("Fort Gate", Field<UILabel>(header, "areaName").text);
			// areaCaption keeps its trailing space.
			Assert.Equal("Area 1 ", Field<UILabel>(header, "areaCaption").text);

			var background = Field<StoryBackground>(story, "backGround");
			var monoText = Field<UILabel>(story, "monoText");
			// The first line is narration in monoText; 3 s lets it finish typing.
			host.Game.Wait(3f);
			Assert.Equal("Dawn breaks over the eastern fort.", monoText.text);
			// Each OnClick moves on one line: Aria's line uses the left box sprite, and the next
			// line uses the right one.
			background.SendMessage("OnClick");
			host.Game.Wait(3f);
			var board = Field<StoryActiveBoard>(story, "boards").GetCurrentBoard();
			Assert.Equal("Aria", Field<UILabel>(board, "charName").text);
			Assert.Equal("Good morning, Player One.", Field<UILabel>(board, "charText").text);
			Assert.Equal("adv_fkidasi_l", Field<UISprite>(board, "boxSprite").spriteName);
			background.SendMessage("OnClick");
			host.Game.Wait(3f);
			board = Field<StoryActiveBoard>(story, "boards").GetCurrentBoard();
			Assert.Equal("The gate is open.", Field<UILabel>(board, "charText").text);
			Assert.Equal("adv_fkidasi_r", Field<UISprite>(board, "boxSprite").spriteName);
			// The click after the last line ends the story, removes its scene and shows the book
			// again.
			background.SendMessage("OnClick");
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.Story, SceneManager.instance.sceneIds);
			Assert.True(Field<GameObject>(book, "main").activeSelf);
		}

		[Fact]
		public void ATapWhileTextIsTypedShowsItAllAtOnce()
		{
			using var host = new Host();
			var reply = Util.Data("story/");
			// A single textwait with cps=2 types the line slowly, so after 1 s it is still
			// partial.
			reply["scenario"] = new object[] { new Dictionary<string, object> { { "command", "textwait" }, { "cname", "Aria" }, { "text", "A long line that takes its time to appear on the board." }, { "args", "cps=2" } } };
			host.Server.Replies["story/"] = reply;
			var book = OpenBook(host);
			Buttons(OpenChapter(host, book))[1].OnTap();
			var story = Util.WaitFind<Story>(host);
			host.Game.Wait(1f);
			var board = Field<StoryActiveBoard>(story, "boards").GetCurrentBoard();
			Assert.NotEqual("A long line that takes its time to appear on the board.", Field<UILabel>(board, "charText").text);
			// A click while typing shows the whole line at once without ending the scene, which
			// stays on the stack.
			Field<StoryBackground>(story, "backGround").SendMessage("OnClick");
			Assert.Equal("A long line that takes its time to appear on the board.", Field<UILabel>(board, "charText").text);
			Assert.Contains(SceneId.Story, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void SkippingEndsTheStoryAtOnce()
		{
			using var host = new Host();
			var book = OpenBook(host);
			Buttons(OpenChapter(host, book))[2].OnTap();
			var story = Util.WaitFind<Story>(host);
			host.Game.Wait(0.5f);
			// Skip asks for confirmation first; OK then ends the story without any
			// "story/checkskip/" request.
			story.OnTapSkip();
			Assert.True(Field<GameObject>(story, "skipConfirm").activeSelf);
			story.OnTapSkipOK();
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.Story, SceneManager.instance.sceneIds);
			Assert.DoesNotContain("story/checkskip/", host.Urls);
		}
	}
}
