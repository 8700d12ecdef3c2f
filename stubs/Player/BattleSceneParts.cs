// The start (not the game): what the free battle's scene file holds that the scene builder cannot
// tell from the controller's fields – its panels (FreeBattle.panels), each set to its content, and
// the loaders wired to the panels' and popups' load handlers, which sit on the scene so that they
// load while a panel or popup is hidden, and the digit labels of the room number and code keypads.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class BattleSceneParts
	{
		/// <summary>The free battle's panels, each with its content.</summary>
		static readonly (Type type, FreeBattle.BattlePanel.CONTENT content)[] FreeBattlePanels =
		{
			(typeof(FreeBattle.FreeBattleHome), FreeBattle.BattlePanel.CONTENT.HOME),
			(typeof(FreeBattle.FreeBattleRoom), FreeBattle.BattlePanel.CONTENT.ROOM),
			(typeof(FreeBattle.FreeBattleFind), FreeBattle.BattlePanel.CONTENT.FIND),
			(typeof(FreeBattle.FreeBattleParty), FreeBattle.BattlePanel.CONTENT.PARTY),
			(typeof(FreeBattle.FreeBattleGuild), FreeBattle.BattlePanel.CONTENT.GUILD),
			(typeof(FreeBattle.FreeBattleClosed), FreeBattle.BattlePanel.CONTENT.CLOSED),
		};

		/// <summary>The loaders the panels use and the handler each one's onLoad calls: (panel, owner's field
		/// on the panel or null for the panel itself, loader field, handler).</summary>
		static readonly (Type panel, string owner, string loader, string handler)[] FreeBattleLoaders =
		{
			(typeof(FreeBattle.FreeBattleRoom), null, "loader", "OnLoadAsset"),
			(typeof(FreeBattle.FreeBattleRoom), "selectPopup", "loader", "OnLoadAsset"),
			(typeof(FreeBattle.FreeBattleParty), null, "loader", "OnLoadAsset"),
			(typeof(FreeBattle.FreeBattleGuild), null, "guildLoader", "OnGuildLoadAsset"),
			(typeof(FreeBattle.FreeBattleGuild), null, "battleLoader", "OnLoadAsset"),
			(typeof(FreeBattle.FreeBattleGuild), "selectPartyPopup", "loader", "OnLoadAsset"),
			(typeof(FreeBattle.FreeBattleGuild), "selectMemberPopup", "loader", "OnLoadAsset"),
		};

		/// <summary>The digits of a room number (the room panel shows it as "00000"), and of a closed
		/// tournament's code, entered on a keypad of the same kind.</summary>
		const int Digits = 5;

		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			if (name != "FreeBattle") return;
			var c = root.GetComponent<FreeBattle.FreeBattle>();
			var panels = (List<FreeBattle.BattlePanel>)Get(c, "panels");
			foreach (var (type, content) in FreeBattlePanels)
			{
				var panel = (FreeBattle.BattlePanel)Part(c, type.Name, type, p => ((FreeBattle.BattlePanel)p).content = content);
				panels.Add(panel);
				if (panel is FreeBattle.FreeBattleFind || panel is FreeBattle.FreeBattleClosed)
					for (int i = 0; i < Digits; i++) ((List<UILabel>)Get(panel, "numbers")).Add(Part<UILabel>(panel, "number" + i));
				foreach (var (panelType, path, field, handler) in FreeBattleLoaders)
				{
					if (panelType != type) continue;
					var owner = path == null ? panel : (MonoBehaviour)Get(panel, path);
					var loader = (AssetBundleLoader)Get(owner, field);
					loader.transform.SetParent(root.transform, false);
					loader.name = type.Name + "." + (path == null ? field : path + "." + field);
					loader.onLoad.Add(new EventDelegate(owner, handler));
				}
			}
		}
	}
}
