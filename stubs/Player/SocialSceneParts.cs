// The start (not the game): what the scene files of the friend, invitation and chat scenes hold that
// the scene builder cannot tell from the controllers' fields – the friend screen's four tab views with
// the tabs wired to Friend.OnTabChange and its limit popup behind the expand button, the invitation's
// reward boxes, the rows of each chat list and the chat popups' send buttons, the name of the
// profile's guild popup OK button, and the guild entry screen's popups side by side in its popup layer.
using System;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class SocialSceneParts
	{
		/// <summary>The friend screen's tabs: the view each one shows; the first starts on.</summary>
		static readonly (string name, Type view)[] FriendTabs =
		{
			("List", typeof(FriendListView)),
			("App", typeof(FriendAppView)),
			("Approval", typeof(FriendApprovalView)),
			("Search", typeof(FriendSearchView)),
		};

		/// <summary>Rows of a chat list (the scene's row objects, reused as the list scrolls).</summary>
		const int ChatRowCount = 8;
		/// <summary>The rewards of the friend invitation, one box each.</summary>
		const int RewardBoxes = 5;
		/// <summary>The chat popup of the message room and the guild chats (internal to the game).</summary>
		static readonly Type ChatPopup = typeof(global::MessageRoom).Assembly.GetType("Commons.ChatRoomPopupPrefab");

		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before its start; a chat list's
		/// parts wherever one is.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "Friend": Friend(root.GetComponent<global::Friend>()); break;
				case "FriendInvitation": Entries(root.GetComponent<global::FriendInvitation>(), "rewardBoxes", "Box", RewardBoxes); break;
				case "GuildEntry": GuildEntry(root.GetComponent<global::GuildEntry>()); break;
				case "CharacterProfile":
					// The guild popup's OK button, whose name the profile checks when the popup closes.
					((Component)Get(Get(root.GetComponent<CharacterProfile>(), "guildConfirmPopup"), "btnOk")).gameObject.name = "OkBtn";
					break;
			}
			// The chat lists' rows (the message room's, the link field's guild chat and its log), and each chat
			// popup's send button, which sends what is typed.
			foreach (var chat in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (chat is LinkField.LinkFieldChatView) ChatRows(chat);
				if (chat.GetType() != ChatPopup) continue;
				ChatRows(chat);
				((Commons.LongTap)Get(chat, "sendButton")).onTap.Add(new EventDelegate(chat, "OnSend"));
			}
		}

		static void Friend(global::Friend friend)
		{
			for (int i = 0; i < FriendTabs.Length; i++)
			{
				var (name, type) = FriendTabs[i];
				var view = (FriendView)Part(friend, name + "View", type, v => ((FriendView)v).parent = friend);
				view.gameObject.SetActive(false);
				var tab = Part<UIToggle>(friend, name + "Tab", t => { t.group = 1; t.startsActive = i == 0; });
				var onChange = new EventDelegate(friend, "OnTabChange");
				onChange.parameters[0].obj = tab;
				onChange.parameters[1].obj = view;
				tab.onChange.Add(onChange);
			}
			// The expand button (shown on the list and request tabs) opens the limit popup.
			var popup = Part<FriendExtentionPopup>(friend, "ExtentionPopup", p => p.parent = friend);
			popup.gameObject.SetActive(false);
			popup.Bg.SetActive(false);
			var button = friend.extentionBtn.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(popup, "Show"));
		}

		/// <summary>The guild entry screen's popup layer: the search list and the guild detail side by side
		/// in it (the list hides itself to show the detail), each hidden until opened, as are the
		/// message boxes.</summary>
		static void GuildEntry(global::GuildEntry entry)
		{
			var popup = (GameObject)Get(entry, "popup");
			var list = (Component)Get(entry, "searchList");
			var detail = (Component)Get(list, "popupDetail");
			list.transform.SetParent(popup.transform, false);
			detail.transform.SetParent(popup.transform, false);
			foreach (var c in new[] { list, detail, (Component)Get(list, "msgDialog"), (Component)Get(detail, "msgDialog") })
				c.gameObject.SetActive(false);
			popup.SetActive(false);
		}

		/// <summary>The row objects under a chat list (a chat popup's, Commons.ChatRoomPopupPrefab, or the link
		/// field's chat view).</summary>
		static void ChatRows(object chatPopup)
		{
			var container = (Component)Get(chatPopup, "container");
			for (int i = 0; i < ChatRowCount; i++) Part<MessageItem>(container, "Row" + i.ToString("00"));
		}
	}
}
