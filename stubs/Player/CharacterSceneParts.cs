// The start (not the game): what the scene files and prefabs of the character area (character and
// accessory lists, the sale, the ability stock) hold that the scene builder cannot tell from the
// controllers' fields – the icons of an icon row prefab, a list row's skill plates, the ability
// items, the filter toggles named by what they filter, and the confirmation two views share.
// Each scene that holds these screens gets them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class CharacterSceneParts
	{
		/// <summary>Icons in one row of an icon list.</summary>
		const int RowIcons = 5;
		/// <summary>Abilities and skills a list row shows.</summary>
		const int RowSkills = 6;

		/// <summary>Adds the parts of the character screens under the scene's root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			// Icon rows: five icons each, as the row prefabs hold them.
			foreach (var scroll in root.GetComponentsInChildren<UIScrollAccessoryIcon>(true))
				foreach (var icon in Row<AccessoryIconContainer, AccessoryIcon>(scroll, c => c.icons))
					icon.gameObject.AddComponent<Commons.LongTap>();
			foreach (var scroll in root.GetComponentsInChildren<UIScrollCharacterIcon>(true))
				Row<CharacterIconContainer, CharacterIcon>(scroll, c => c.icons);
			foreach (var stock in root.GetComponentsInChildren<AbilityStock>(true))
				Items<CharacterDetailAbilitySelectItem>(stock, "items", "item0", "item1", "item2");
			// Attribute filters are toggles named by the attribute; the sale's quick select by the rarity.
			foreach (var list in root.GetComponentsInChildren<CharacterList>(true))
			{
				Items<UIToggle>(list, "toggles", "1", "2", "3");
				ListRow((GameObject)Get(list, "listPrefab"));
			}
			// The character detail's tabs show the screen's skill popup (its buttons tell the screen; hidden
			// until shown, as is the books popup); the skill tab, the books popup and the accessory's skill
			// tab have their plates.
			foreach (var detail in root.GetComponentsInChildren<CharacterDetail>(true))
			{
				Share(detail.viewBase, "skillInfo", detail.skillInfo);
				Share(detail.viewSkill, "skillDetailInfo", detail.skillInfo);
				detail.skillInfo.gameObject.SetActive(false);
				SkillPlates(detail.viewSkill);
			}
			foreach (var booklize in root.GetComponentsInChildren<CharacterDetailMultiBooklize>(true))
			{
				SkillPlates(booklize);
				// It loads while hidden: its loader is on the scene.
				var loader = (Component)Get(booklize, "loader");
				loader.name = "booklizeLoader";
				loader.transform.SetParent(root.transform, false);
				booklize.gameObject.SetActive(false);
			}
			foreach (var panel in root.GetComponentsInChildren<AcceDetailSkillPanel>(true))
				Items<CharacterDetailBaseSkillPlate>(panel, "plates", "skill1", "skill2", "skill3");
			foreach (var disposal in root.GetComponentsInChildren<CharacterDisposal>(true))
			{
				ListRow(disposal.listPrefab);
				Items<UIToggle>(disposal, "toggles", "1", "2", "3");
				Items<UIToggle>(disposal, "selectFilter", "N", "HN", "R");
				// The accessory view shares the sale's confirmation popup.
				Set(Get(disposal, "accesoryView"), "confirmPopup", Get(disposal, "confirmPopup"));
			}
		}

		/// <summary>The icon row prefab of a list, with its five icons.</summary>
		static List<TIcon> Row<TContainer, TIcon>(Component scroll, Func<TContainer, List<TIcon>> icons) where TContainer : Component where TIcon : Component
		{
			var prefab = (GameObject)Get(scroll, "iconContainerPrefab");
			// A prefab is an asset, not a row of the list: it must outlive the list's clearing.
			prefab.transform.SetParent(scroll.transform.root, false);
			var container = prefab.GetComponent<TContainer>() ?? prefab.AddComponent<TContainer>();
			var list = icons(container);
			for (int i = 0; i < RowIcons; i++) list.Add(Part<TIcon>(container, "icon" + i));
			return list;
		}

		/// <summary>A list row prefab with its skill plates.</summary>
		static void ListRow(GameObject prefab)
		{
			var frame = prefab.GetComponent<CompositionCharItemFrame>() ?? prefab.AddComponent<CompositionCharItemFrame>();
			Engine.Fill(frame);
			for (int i = 0; i < RowSkills; i++) frame.items.Add(Part<CompositionSkills>(frame, "skill" + i));
		}

		/// <summary>A skill list's plates: three skills and three abilities, their selection bar and used band
		/// off.</summary>
		static void SkillPlates(Component owner)
		{
			Items<CharacterDetailSkillPlate>(owner, "skills", "skill1", "skill2", "skill3");
			Items<CharacterDetailSkillPlate>(owner, "abilis", "abili1", "abili2", "abili3");
			foreach (var plate in owner.GetComponentsInChildren<CharacterDetailSkillPlate>(true))
				foreach (var mark in new[] { "selected", "disable" }) ((GameObject)Get(plate, mark)).SetActive(false);
		}

		static void Items<T>(Component owner, string field, params string[] names) where T : Component
		{
			var list = (IList)Get(owner, field);
			foreach (var name in names) list.Add(Part<T>(owner, name));
		}
	}
}
