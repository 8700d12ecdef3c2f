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

		/// <summary>The loaders and the handler each one's onLoad calls: (owner's path from a panel, loader field, handler).</summary>
		static readonly (string owner, string loader, string handler)[] FreeBattleLoaders =
		{
			("", "loader", "OnLoadAsset"),
			("", "guildLoader", "OnGuildLoadAsset"),
			("", "battleLoader", "OnLoadAsset"),
			("selectPopup", "loader", "OnLoadAsset"),
			("selectPartyPopup", "loader", "OnLoadAsset"),
			("selectMemberPopup", "loader", "OnLoadAsset"),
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
				if (TryGet(panel, "numbers", out var numbers))
					for (int i = 0; i < Digits; i++) ((List<UILabel>)numbers).Add(Part<UILabel>(panel, "number" + i));
				foreach (var (path, field, handler) in FreeBattleLoaders)
				{
					object owner = panel;
					if (path != "" && !TryGet(panel, path, out owner)) continue;
					if (!TryGet(owner, field, out var loader) || !(loader is AssetBundleLoader l)) continue;
					l.transform.SetParent(root.transform, false);
					l.name = type.Name + "." + (path == "" ? field : path + "." + field);
					l.onLoad.Add(new EventDelegate((MonoBehaviour)owner, handler));
				}
			}
		}

		static bool TryGet(object obj, string field, out object value)
		{
			try { value = Get(obj, field); }
			catch (MissingFieldException) { value = null; }
			return value != null;
		}
	}
}
