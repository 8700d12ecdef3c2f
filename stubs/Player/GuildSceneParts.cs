// The start (not the game): what the scene files of the guild home and the guild battle hold that
// the scene builder cannot tell from the controllers' fields – the home's three latest-message rows
// and its chat button (wired to the home and to the chat room), the menu's
// applicant list (the home's member list), its popups hidden until opened (those that hide their
// opener placed beside it); the battle's five guild emblems (named 0 to 4, the first this player's
// own), the party's three icon slots, the member choice's icons, the item buttons, and the rows of
// the effect and member lists with their cost labels and icons.
using System.Collections.Generic;
using System.Linq;
using GuildBattle;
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
				case "GuildBattle": Battle(root.GetComponent<global::GuildBattle.GuildBattle>()); break;
			}
		}

		static void GuildHome(global::GuildHome home)
		{
			home.topMessages = Enumerable.Range(0, 3).Select(i => Part<GuildHomeTopMessage>(home, "TopMessage" + i)).ToList();
			var button = Part<UIButton>(home, "ChatButton");
			button.onClick.Add(new EventDelegate(home, "OnClickGuildChat"));
			button.onClick.Add(new EventDelegate(home.chatRoom, "Show"));
			var memberList = (Component)Get(home, "memberList");
			var menu = (Component)Get(home, "guildHomeMenu");
			var breakup = (Component)Get(menu, "breakup");
			// The menu's applicant list is the home's member list.
			Share(menu, "memberList", memberList);
			var approval = (Component)Get(memberList, "approvalConfirm");
			var rewards = Get(home, "tournamentRewardPopup");
			// The popups that hide their opener (the list, the approval, the breakup) sit beside it.
			foreach (var c in new[] { approval, (Component)Get(breakup, "msgDialog"), (Component)Get(approval, "msgDialog") })
				c.transform.SetParent(home.transform, false);
			foreach (var c in new[] { memberList, menu, breakup, approval, (Component)Get(breakup, "msgDialog"), (Component)Get(approval, "msgDialog"), (Component)Get(home, "eventView"), (Component)rewards })
				c.gameObject.SetActive(false);
			((GameObject)Get(Get(rewards, "recievedPopup"), "popupBase")).SetActive(false);
		}

		static void Battle(global::GuildBattle.GuildBattle battle)
		{
			var guilds = (List<GuildIcon>)Get(battle, "guilds");
			for (int i = 0; i < 5; i++)
				guilds.Add(Part<GuildIcon>(battle, i.ToString(), icon => icon.homeType = i == 0 ? GuildIcon.TYPE.PLAYER : GuildIcon.TYPE.ENEMY));
			var party = (List<global::GuildBattle.GuildBattle.CharaIconInfo>)Get(battle, "charIcons");
			for (int i = 0; i < 3; i++)
			{
				var slot = new global::GuildBattle.GuildBattle.CharaIconInfo { icon = Part<PlainCharacterIcon>(battle, "Chara" + i), slider = Part<UISlider>(battle, "Slider" + i), battle = Part<Transform>(battle, "Battle" + i).gameObject };
				slot.slider.gameObject.SetActive(false);
				slot.battle.SetActive(false);
				party.Add(slot);
			}
			var select = (Component)Get(battle, "selectPopup");
			var icons = (List<PlainCharacterIcon>)Get(select, "icons");
			for (int i = 0; i < 3; i++) icons.Add(Part<PlainCharacterIcon>(select, "Icon" + i));
			var container = (Component)Get(Get(battle, "itemPopup"), "container");
			var items = (List<UseItem>)Get(container, "items");
			for (int i = 0; i < 4; i++) items.Add(Part<UseItem>(container, "Item" + i));
			// The row prefabs are assets, kept out of the screen (inactive) and out of the lists' clearing.
			var prefabs = Part<Transform>(battle, "Prefabs");
			prefabs.gameObject.SetActive(false);
			var miracle = Prefab<MiracleItem>(Get(battle, "deailPopup"), prefabs);
			Set(miracle, "mpLabel", new[] { "1", "2", "3" }.Select(n => Part<UILabel>(miracle, n)).ToList());
			var member = Prefab<MemberItem>(Get(battle, "memberPopup"), prefabs);
			Set(member, "icons", Enumerable.Range(0, 3).Select(i => Part<PlainCharacterIcon>(member, "Icon" + i)).ToList());
			foreach (var popup in new[] { "confirmPopup", "selectPopup", "chainPopup", "resultPopup", "miraclePopup", "memberPopup", "deailPopup", "itemPopup" })
				((Component)Get(battle, popup)).gameObject.SetActive(false);
		}

		/// <summary>A popup's row prefab carrying T, moved under the prefabs' holder.</summary>
		static T Prefab<T>(object popup, Transform holder) where T : Component
		{
			var prefab = (GameObject)Get(popup, "itemPrefab");
			prefab.transform.SetParent(holder, false);
			var row = prefab.AddComponent<T>();
			Engine.Fill(row);
			return row;
		}
	}
}
