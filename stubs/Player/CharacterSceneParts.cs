// The start (not the game): what the scene files and prefabs of the character area (character and
// accessory lists, the sale, the ability stock, the character detail, the sort menu) hold that the
// scene builder cannot tell from the controllers' fields – the icons of an icon row prefab, a list
// row's skill plates, the ability items, the filter toggles named by what they filter, the skill
// plates and popup of the detail's tabs, the sort pages' toggles, the confirmation two views share,
// and the title screen's popups its list popups open. Each scene that holds these screens gets them.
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
		/// <summary>The keys the character and accessory lists sort by.</summary>
		static readonly SortMenu.TYPE[] SortKeys =
		{
			SortMenu.TYPE.RARE, SortMenu.TYPE.LEVEL, SortMenu.TYPE.HP, SortMenu.TYPE.OFFENSE, SortMenu.TYPE.DEFENSE,
			SortMenu.TYPE.AGILITY, SortMenu.TYPE.AWAKE, SortMenu.TYPE.CREATED, SortMenu.TYPE.NAME,
		};
		/// <summary>The toggle groups of a sort page's keys and orders.</summary>
		const int SortGroup = 23, OrderGroup = 24;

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
				var booklize = (Component)Get(detail.viewSkill, "multiBooklizePopup");
				SkillPlates(booklize);
				MoveLoaders(detail.viewSkill, root.transform, "multiBooklizePopup");
				booklize.gameObject.SetActive(false);
			}
			foreach (var panel in root.GetComponentsInChildren<AcceDetailSkillPanel>(true))
				Items<CharacterDetailBaseSkillPlate>(panel, "plates", "skill1", "skill2", "skill3");
			// The sort menu's pages of a sort key and an order: a toggle of each key and each order, a tap
			// choosing it.
			foreach (var view in root.GetComponentsInChildren<SortMenuSortView>(true))
			{
				foreach (var type in SortKeys)
					Choice<SortMenuButtonType>(view, "sortToggles", "Sort" + type, SortGroup, b => b.type = type, "OnClickSortMenu");
				foreach (SortMenu.ORDER_TYPE order in Enum.GetValues(typeof(SortMenu.ORDER_TYPE)))
					Choice<SortMenuOrderButtonType>(view, "orderToggles", "Order" + order, OrderGroup, b => b.type = order, "OnClickSortOrder");
			}
			foreach (var disposal in root.GetComponentsInChildren<CharacterDisposal>(true))
			{
				ListRow(disposal.listPrefab);
				Items<UIToggle>(disposal, "toggles", "1", "2", "3");
				Items<UIToggle>(disposal, "selectFilter", "N", "HN", "R");
				// The accessory view shares the sale's confirmation popup.
				Share(Get(disposal, "accesoryView"), "confirmPopup", (Component)Get(disposal, "confirmPopup"));
			}
			// The title screen's list and select popups open the screen's own shop, confirmation and list.
			foreach (var screen in root.GetComponentsInChildren<CharacterTitle>(true))
			{
				var list = (PopupTitleList)Get(screen, "titleList");
				var select = (PopupTitleSelect)Get(screen, "titleSelect");
				foreach (var popup in new[] { list, select })
					foreach (var field in new[] { "titleShop", "titleConfirm" }) Share(popup, field, (Component)Get(screen, field));
				Share(select, "titleList", list);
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

		/// <summary>A toggle of the group, carrying its choice, whose tap passes it to the page's method.</summary>
		static void Choice<T>(SortMenuSortView view, string list, string name, int group, Action<T> set, string method) where T : Component
		{
			var toggle = Part<UIToggle>(view, name, t => t.group = group);
			set(toggle.gameObject.AddComponent<T>());
			var onClick = new EventDelegate(view, method);
			onClick.parameters[0].obj = toggle.gameObject;
			toggle.gameObject.AddComponent<UIButton>().onClick.Add(onClick);
			((List<UIToggle>)Get(view, list)).Add(toggle);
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
