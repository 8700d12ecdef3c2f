using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// What the scene files and prefabs of the character area hold and the scene builder can't make:
	/// the entries of serialized lists (the icons of an icon row prefab, the ability items, the
	/// filter toggles named by what they filter) and the buttons named by what they do. Tests of the
	/// character area boot through this.
	/// </summary>
	public static class CharacterScenes
	{
		/// <summary>Boots and logs in, building each scene as the Player does and then adding what its scene file holds.</summary>
		public static Host LogIn()
		{
			var host = new Host();
			Engine.SceneBuilder = name =>
			{
				GameHost.BuildScene(name);
				if (Enum.TryParse(name, out SceneId id) && Scenes().TryGetValue(id, out var root)) Complete(root.gameObject);
			};
			host.LogIn();
			return host;
		}

		static Dictionary<SceneId, SceneRoot> Scenes()
		{
			return (Dictionary<SceneId, SceneRoot>)typeof(SceneManager).GetField("_scenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneManager.instance);
		}

		static void Complete(GameObject root)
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
				Items<UIToggle>(list, "toggles", "1", "2", "3");
			// A list row shows up to six abilities and skills.
			foreach (var list in root.GetComponentsInChildren<CharacterList>(true))
				ListRow((GameObject)Get(list, "listPrefab"));
			foreach (var disposal in root.GetComponentsInChildren<CharacterDisposal>(true))
			{
				ListRow(disposal.listPrefab);
				Items<UIToggle>(disposal, "toggles", "1", "2", "3");
				Items<UIToggle>(disposal, "selectFilter", "N", "HN", "R");
				// The accessory view shares the sale's confirmation popup.
				Set(Get(disposal, "accesoryView"), "confirmPopup", Get(disposal, "confirmPopup"));
			}
		}

		static List<TIcon> Row<TContainer, TIcon>(Component scroll, Func<TContainer, List<TIcon>> icons) where TContainer : Component where TIcon : Component
		{
			var prefab = (GameObject)Get(scroll, "iconContainerPrefab");
			// A prefab is an asset, not a row of the list: it must outlive the list's clearing.
			prefab.transform.SetParent(scroll.transform.root, false);
			var container = prefab.GetComponent<TContainer>() ?? prefab.AddComponent<TContainer>();
			var list = icons(container);
			for (int i = list.Count; i < 5; i++) list.Add(Part<TIcon>(container, "icon" + i));
			return list;
		}

		static void ListRow(GameObject prefab)
		{
			var frame = prefab.GetComponent<CompositionCharItemFrame>() ?? prefab.AddComponent<CompositionCharItemFrame>();
			Engine.Fill(frame);
			for (int i = frame.items.Count; i < 6; i++) frame.items.Add(Part<CompositionSkills>(frame, "skill" + i));
		}

		static void Items<T>(Component owner, string field, params string[] names) where T : Component
		{
			var list = (IList)Get(owner, field);
			foreach (var name in names) list.Add(Part<T>(owner, name));
		}

		public static T Part<T>(Component parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			var c = go.AddComponent<T>();
			Engine.Fill(c);
			return c;
		}

		public static object Get(object obj, string field) { return Field(obj.GetType(), field).GetValue(obj); }

		public static void Set(object obj, string field, object value) { Field(obj.GetType(), field).SetValue(obj, value); }

		static FieldInfo Field(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		/// <summary>A button of the scene, named as the code tells buttons apart (e.g. "yes", "front", "book").</summary>
		public static GameObject Button(string name) { return new GameObject(name); }

		/// <summary>A sort menu button carrying the sort key or order it stands for.</summary>
		public static GameObject SortButton(SortMenu.TYPE type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<SortMenuButtonType>().type = type;
			return go;
		}

		public static GameObject OrderButton(SortMenu.ORDER_TYPE order)
		{
			var go = new GameObject(order.ToString());
			go.AddComponent<SortMenuOrderButtonType>().type = order;
			return go;
		}

		/// <summary>The active component of that type (the first one).</summary>
		public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>The active components of that type.</summary>
		public static IEnumerable<T> All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

		/// <summary>Waits for the scene to be the current one and for its requests and loads to end.</summary>
		public static void Open(Host host, SceneId id)
		{
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == id), id + "; errors: " + string.Join("\n", host.Errors));
			host.Game.Wait(1f);
		}

		/// <summary>The text of the label at that path (under the scene root), or null.</summary>
		public static string Label(string path)
		{
			var go = GameObject.Find(path);
			return go == null ? null : go.GetComponent<UILabel>().text;
		}

		/// <summary>Requests of that URL sent so far.</summary>
		public static int Count(Host host, string url) { return host.Urls.Count(u => u == url); }
	}
}
