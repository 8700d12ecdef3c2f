// The start (not the game): what the scene file of the guild home holds that the scene builder
// cannot tell from the controller's fields – the home's three latest-message rows, its chat list
// rows and its chat button (wired to the home and to the chat room), its popups hidden until opened.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class GuildSceneParts
	{
		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before its start.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "GuildHome": GuildHome(root.GetComponent<global::GuildHome>()); break;
			}
		}

		static void GuildHome(global::GuildHome home)
		{
			home.topMessages = Enumerable.Range(0, 3).Select(i => Part<GuildHomeTopMessage>(home, "TopMessage" + i)).ToList();
			SocialSceneParts.ChatRows(Get(home.chatRoom, "chatPopup"));
			var button = Part<UIButton>(home, "ChatButton");
			button.onClick.Add(new EventDelegate(home, "OnClickGuildChat"));
			button.onClick.Add(new EventDelegate(home.chatRoom, "Show"));
			var memberList = (Component)Get(home, "memberList");
			var menu = (Component)Get(home, "guildHomeMenu");
			var breakup = (Component)Get(menu, "breakup");
			var approval = (Component)Get(memberList, "approvalConfirm");
			var rewards = Get(home, "tournamentRewardPopup");
			foreach (var c in new[] { memberList, menu, breakup, approval, (Component)Get(breakup, "msgDialog"), (Component)Get(approval, "msgDialog"), (Component)Get(home, "eventView"), (Component)rewards })
				c.gameObject.SetActive(false);
			((GameObject)Get(Get(rewards, "recievedPopup"), "popupBase")).SetActive(false);
		}

	}
}
