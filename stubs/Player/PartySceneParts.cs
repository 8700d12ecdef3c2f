// The start (not the game): what the scene files and prefabs of the party scenes (PartyEdit,
// PartyPnEdit, PartyBnEdit) hold that the scene builder cannot tell from the controllers' fields –
// the slot lists wired in the editor: a party page's five members, a battalion page's three parties,
// the member select's drop slots, list icons, confirmation icons and accessory infos, the skill
// panel's rows and the swap dialog's marks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class PartySceneParts
	{
		/// <summary>A party's member slots, as PartyBnData.MAX_PN_PARTYMEMBER_NUM tells.</summary>
		const int Members = 5;
		/// <summary>Icons on one page of the member select's lists.</summary>
		const int ListIcons = 10;

		/// <summary>The member parts under another part of theirs (the stats under the status frame,
		/// the skill names under the skill frame).</summary>
		static readonly Dictionary<string, string> Under = new Dictionary<string, string>
		{
			{ "hp", "statusFrame" }, { "atk", "statusFrame" }, { "def", "statusFrame" }, { "agi", "statusFrame" },
			{ "abilis", "skillFrame" }, { "skills", "skillFrame" },
		};

		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller
		/// wakes (the Awakes ready them, as with the scene file's).</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "PartyEdit":
				{
					var c = root.GetComponent<PartyEdit>();
					Selector((Commons.PartySelector)Get(c, "partySelector"));
					CharSelect((PartyEditCharSelect)Get(c, "charSelect"));
					SkillPanel((PartyEditSkillPanel)Get(c, "skillPanel"));
					NameEdit((PartyNameEdit)Get(c, "nameEdit"));
					break;
				}
				case "PartyPnEdit":
				{
					var c = root.GetComponent<PartyPn>();
					Selector((Commons.PartySelector)Get(c, "partySelector"));
					CharSelect((PartyEditCharSelect)Get(c, "charSelect"));
					SkillPanel((PartyEditSkillPanel)Get(c, "skillPanel"));
					var loader = (PartyEditLoader)Get(c, "partyLoader");
					var prefab = (GameObject)Get(loader, "selectorPrefab");
					Selector(prefab.GetComponent<Commons.PartySelector>());
					SkillPanel((PartyEditSkillPanel)Get(loader, "skillPanel"));
					NameEdit((PartyNameEdit)Get(c, "nameEdit"));
					break;
				}
				case "PartyBnEdit":
				{
					var c = root.GetComponent<PartyBn>();
					var selector = (PartyBnSelector)Get(c, "partyBnSelector");
					var item = ((GameObject)Get(selector, "battalionPrefab")).GetComponent<PartyBnSelectorItem>();
					var parties = (IList)Get(item, "parties");
					for (int i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++)
					{
						var party = Child(item.transform, "Party" + (i + 1)).AddComponent<PartyBnSelectorItemParty>();
						Items(party, "uiChars", Members);
						parties.Add(party);
					}
					var swap = (PartyBnSwap)Get(c, "partySwap");
					var marks = (IList)Get(swap, "selectMark");
					for (int i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++)
						marks.Add(Child(swap.transform, "mark" + i));
					swap.gameObject.SetActive(false);
					NameEdit((PartyNameEdit)Get(c, "nameEdit"));
					break;
				}
			}
		}

		/// <summary>The party page prefab's five member slots.</summary>
		static void Selector(Commons.PartySelector selector)
		{
			var page = ((GameObject)Get(selector, "partyObject")).GetComponent<Commons.PartySelectorParty>();
			Items(page, "uiChars", Members);
		}

		/// <summary>The member select: its drop slots (characters on the character page, accessories on the
		/// accessory page, each named by its slot), the lists' icon panels, the accessory page's member
		/// infos and the confirmation's icons.</summary>
		static void CharSelect(PartyEditCharSelect select)
		{
			var charPage = (GameObject)Get(select, "charPage");
			var accsPage = (GameObject)Get(select, "accsPage");
			Slots<PartyDropCharacter>((PartyDragIcon)Get(select, "dragCharacter"), charPage, "char");
			Slots<PartyDropAccessory>((PartyDragIcon)Get(select, "dragAccessory"), accsPage, "accs");
			Panel<CharacterIcon>((GameObject)Get(select, "charPanelPrefab"));
			Panel<AccessoryIcon>((GameObject)Get(select, "accsPanelPrefab"));
			var infos = (IList)Get(select, "charaInfos");
			for (int i = 0; i < Members; i++) infos.Add(Child(accsPage.transform, "info" + (i + 1)).AddComponent<PartyCharaInfo>());
			// The confirmation (its OK button is "ok", the name it closes with) and the select itself are
			// hidden until shown.
			var confirm = (PartyConfirmPopup)Get(select, "confirmPopup");
			for (int i = 0; i < Members; i++)
			{
				confirm.icons.Add(Child(confirm.transform, "icon" + (i + 1)).AddComponent<CharacterIconBase>());
				confirm.asscs.Add(Child(confirm.transform, "accs" + (i + 1)).AddComponent<AccessoryIconBase>());
			}
			confirm.okButtonObj.name = "ok";
			confirm.gameObject.SetActive(false);
			select.gameObject.SetActive(false);
		}

		/// <summary>The name popup is hidden until shown; its submit button, which passes itself to
		/// OnPressOk and closes the popup with its name, is "ok".</summary>
		static void NameEdit(PartyNameEdit edit)
		{
			((Component)Get(edit, "submitButton")).gameObject.name = "ok";
			edit.gameObject.SetActive(false);
		}

		/// <summary>A drag icon's drop slots under the page, named prefix1..5.</summary>
		static void Slots<T>(PartyDragIcon drag, GameObject page, string prefix) where T : PartyDropIcon
		{
			var targets = (IList)Get(drag, "dropTarget");
			for (int i = 0; i < Members; i++) targets.Add(Child(page.transform, prefix + (i + 1)).AddComponent<T>());
		}

		/// <summary>An icon panel prefab of the member select's lists, holding one page of icons.</summary>
		static void Panel<T>(GameObject prefab) where T : Component
		{
			var panel = prefab.GetComponent<IconDragPanel>();
			for (int i = 0; i < ListIcons; i++)
			{
				var icon = Child(panel.transform, "icon" + (i + 1));
				icon.AddComponent<T>();
				icon.AddComponent<IconDragObject>();
				panel.icons.Add(icon);
			}
		}

		static void SkillPanel(PartyEditSkillPanel panel)
		{
			var abilis = (IList)Get(panel, "abiliItems");
			var skills = (IList)Get(panel, "skillItems");
			for (int i = 0; i < 2; i++) abilis.Add(Child(panel.transform, "abili" + (i + 1)).AddComponent<PartyEditSkillPanelItem>());
			for (int i = 0; i < 3; i++) skills.Add(Child(panel.transform, "skill" + (i + 1)).AddComponent<PartyEditSkillPanelItem>());
		}

		/// <summary>n entries of a [Serializable] list of member parts (a class whose GameObject "obj" is
		/// the member's root), each on an object Char1..n under the owner, its parts under that.</summary>
		static void Items(Component owner, string list, int n)
		{
			var items = (IList)Get(owner, list);
			var type = items.GetType().GetGenericArguments()[0];
			for (int i = 0; i < n; i++)
			{
				var item = Activator.CreateInstance(type);
				var root = Child(owner.transform, "Char" + (i + 1));
				var made = new Dictionary<string, Transform>();
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.Name == "obj") { f.SetValue(item, root); continue; }
					var parent = Under.TryGetValue(f.Name, out var p) && made.TryGetValue(p, out var pt) ? pt : root.transform;
					var ft = f.FieldType;
					if (ft == typeof(GameObject))
					{
						var go = Child(parent, f.Name);
						made[f.Name] = go.transform;
						f.SetValue(item, go);
					}
					else if (typeof(Component).IsAssignableFrom(ft))
						f.SetValue(item, Child(parent, f.Name).AddComponent(ft));
					else if (ft.IsGenericType && typeof(IList).IsAssignableFrom(ft))
					{
						var parts = (IList)f.GetValue(item);
						var pt2 = ft.GetGenericArguments()[0];
						for (int k = 0; k < 2; k++) parts.Add(Child(parent, f.Name + (k + 1)).AddComponent(pt2));
					}
				}
				items.Add(item);
			}
		}

		static GameObject Child(Transform parent, string name)
		{
			var go = Engine.CreatePlaceholder(name, true);
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
