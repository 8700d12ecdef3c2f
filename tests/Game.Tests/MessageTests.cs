/*
 * Opens the message list from My Page's sub menu, enters the room with Kaito, and checks the rows,
 * the chat input and the requests sent. The helpers LogIn, SubMenu, Wait, FindAll and Map come
 * from the static imports. Shown lists the texts of the message rows sorted by object name. Say
 * sets the chat input and taps send, so both sending and refusing to send go through the same UI
 * path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Social;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The message list (My Page's sub menu) and a message room with its chat.</summary>
	public class MessageTests
	{
		/// <summary>
		/// Waits for the unread rows, picks Kaito's row, and returns once the room's main object is
		/// active.
		/// </summary>
		static MessageRoom OpenRoom(Host host)
		{
			SubMenu(host, "Message");
			Wait<UnreadMessageItem>(host);
			FindAll<UnreadMessageItem>().First(r => r.data.sendUser.name == "Kaito").OnClick();
			return Wait<MessageRoom>(host, r => ((GameObject)Get(r, "main")).activeSelf);
		}

		/// <summary>
		/// Rows are named like Row03, so sorting by name puts them in index order; stamp rows
		/// contribute an empty text.
		/// </summary>
		static List<string> Shown() { return FindAll<MessageItem>().Where(m => m.gameObject.name.StartsWith("Row")).OrderBy(m => m.gameObject.name).Select(m => m.msg.text).ToList(); }

		static object Popup(MessageRoom room) { return Get(room, "chatPopup"); }

		static void Say(Host host, MessageRoom room, string text)
		{
			// Types into the chat popup's input, taps its send button and waits half a second for
			// the request and the refresh.
			var popup = Popup(room);
			((UIInputEx)Get(popup, "input")).value = text;
			host.Game.Tap("chatPopup/sendButton");
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void MessageListShowsWhoWroteAndTheUnreadCount()
		{
			using var host = LogIn();
			SubMenu(host, "Message");
			var list = Wait<MessageList>(host, l => l.main.activeSelf);
			Assert.Contains("message/list/", host.Urls);
			// Sorting by sender name makes the check independent of the order in which the reply
			// lists the rows. Kaito has 2 unread messages and Mina has 0.
			var rows = FindAll<UnreadMessageItem>().OrderBy(r => r.data.sendUser.name).ToList();
			Assert.Equal(new[] { "Kaito", "Mina" }, rows.Select(r => Text(r, "nameLabel")));
			Assert.Equal(new[] { 2, 0 }, rows.Select(r => r.data.num));
			Assert.False(((GameObject)Get(list, "noticePopup")).activeSelf);
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void OpeningAnUnreadRoomLowersMyPagesCount()
		{
			using var host = LogIn();
			OpenRoom(host);
			Assert.Equal("100002", host.Request("message/room/")["cuid"]);
			// Opening Kaito's room brings My Page's unread count down from 2 to 0, and the room
			// replaces the list scene.
			Assert.Equal("0", GameObject.Find("MyPage/submenu/messageNoticeNum/label").GetComponent<UILabel>().text);
			Assert.DoesNotContain(SceneId.MessageList, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void MessageRoomShowsTheConversation()
		{
			using var host = LogIn();
			OpenRoom(host);
			// The third message is a stamp, so its text is empty.
			Assert.Equal(new[] { "Hi! Thanks for the help yesterday.", "Any time.\nAgain tonight?", "" }, Shown().Take(3));
			var rows = FindAll<MessageItem>().Where(m => m.gameObject.name.StartsWith("Row")).OrderBy(m => m.gameObject.name).ToList();
			Assert.Equal("Kaito", rows[0].name.text);
			Assert.Equal("guild_bg_message_name_other", rows[0].bg.spriteName);
			Assert.Equal("guild_bg_message_name_player", rows[1].bg.spriteName);
			// The third is stamp 1 of the master data, shown as its sprite.
			Assert.Equal("1", rows[2].stamp.spriteName);
			Assert.Equal("MSG_ROOM", Text(Popup(Find<MessageRoom>()), "titleLabel"));
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void WhatIsSaidComesBackToTheRoom()
		{
			using var host = LogIn();
			var room = OpenRoom(host);
			Say(host, room, "See you\nat nine");
			// The sent text, line break included, comes back as the fourth row, and the input is
			// cleared.
			Assert.Equal("See you\nat nine", Shown()[3]);
			Assert.Equal(string.Empty, ((UIInputEx)Get(Popup(room), "input")).value);
			// Own words are marked as the player's.
			Assert.Equal("guild_bg_message_name_player", FindAll<MessageItem>().First(m => m.gameObject.name == "Row03").bg.spriteName);
		}

		[Fact]
		public void NothingIsSentWhileTheInputIsEmpty()
		{
			using var host = LogIn();
			var room = OpenRoom(host);
			Say(host, room, "");
			// The message list still holds the 3 loaded messages, and the send button is disabled
			// while the input is empty.
			Assert.Equal(3, ((List<MessageRoomData.MessageData>)Get(Get(room, "msglist"), "messages")).Count);
			Assert.False(((Commons.LongTap)Get(Popup(room), "sendButton")).enabled);
		}

		[Fact]
		public void ARoomWithOneUserClosesAtOnce()
		{
			using var host = LogIn();
			// The reply lists only one user, so the room scene, added directly with uid 100009,
			// removes itself once that reply has arrived.
			host.Server.Replies["message/room/"] = Map(("users", new object[] { Map(("uid", 100001), ("name", "Player One")) }));
			SceneManager.instance.AddScene(SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam { uid = 100009 });
			Assert.True(host.WaitFor(() => host.Urls.Contains("message/room/")));
			host.Game.Wait(1f);
			Assert.DoesNotContain(SceneId.MessageRoom, SceneManager.instance.sceneIds);
		}

		[Fact]
		public void AnNGWordIsNotSentAndAlerts()
		{
			using var host = LogIn();
			var room = OpenRoom(host);
			// The flagged text is not added to the messages and stays in the input, and an Alert
			// scene shows the key CMN_CANT_SAY_NG_WORD.
			Say(host, room, "you cheat");
			Assert.Equal(3, ((List<MessageRoomData.MessageData>)Get(Get(room, "msglist"), "messages")).Count);
			Assert.Equal("you cheat", ((UIInputEx)Get(Popup(room), "input")).value);
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.Alert)));
			Assert.Equal("CMN_CANT_SAY_NG_WORD", Alert.cautionDesc);
		}
	}
}
