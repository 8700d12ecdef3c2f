using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Player;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// What the scene files of the home area hold and the scene builder can't make: the entries of
	/// serialized lists, the values set in the editor and the callbacks wired there. Tests of the home
	/// area build their scenes through this.
	/// </summary>
	public static class HomeScenes
	{
		/// <summary>From now on (the host made has registered the Player's scene builder), each scene is built
		/// as the Player does, then given what its scene file holds.</summary>
		public static void Use(Host host)
		{
			Engine.SceneBuilder = name =>
			{
				GameHost.BuildScene(name);
				if (Enum.TryParse(name, out SceneId id) && Scenes().TryGetValue(id, out var root)) Complete(id, root.gameObject);
			};
		}

		static Dictionary<SceneId, SceneRoot> Scenes()
		{
			return (Dictionary<SceneId, SceneRoot>)typeof(SceneManager).GetField("_scenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneManager.instance);
		}

		static void Complete(SceneId id, GameObject root)
		{
			switch (id)
			{
				case SceneId.Present: Present(root.GetComponent<Present>()); break;
				case SceneId.LoginBonus: LoginBonus(root.GetComponent<LoginBonus>()); break;
				case SceneId.WeeklyBonus: WeeklyBonus(root.GetComponent<WeeklyBonus>()); break;
				case SceneId.Story: Story(root.GetComponent<Story>()); break;
				case SceneId.SearchGameData: SearchGameData(root.GetComponent<SearchGameData.SearchGameData>()); break;
				case SceneId.ConfigMenu: Config(root.GetComponent<ConfigMenu>()); break;
				case SceneId.Serial: Serial(root.GetComponent<SerialSubscribe>()); break;
				case SceneId.TutorialNickname: Nickname(root.GetComponent<TutorialNickname>()); break;
				case SceneId.ItemList: ItemList(root.GetComponent<ItemList>()); break;
			}
		}

		// ---- the scenes ----

		/// <summary>Two tabs: the gifts to receive (present/) and the history (present/history/).</summary>
		static void Present(Present present)
		{
			var sortMenu = Part<PresentSortMenu>(present, "SortMenu", m => Set(m, "presentRoot", present));
			var tabs = new List<PresentScrollView>
			{
				Part<PresentScrollView>(present, "ReceiveTab", t => { Set(t, "processRoot", present); Set(t, "_sortMenu", sortMenu); Set(t, "protocolUrl", "present/"); Set(t, "receiveName", "presents"); Set(t, "panelMode", PresentItem.MODE.RECEIVE); Set(t, "_sortType", PresentSortMenu.TYPE.TIMELIMIT); }),
				Part<PresentScrollView>(present, "HistoryTab", t => { Set(t, "processRoot", present); Set(t, "_sortMenu", sortMenu); Set(t, "protocolUrl", "present/history/"); Set(t, "receiveName", "histories"); Set(t, "panelMode", PresentItem.MODE.HISTORY); Set(t, "_sortType", PresentSortMenu.TYPE.TIMELIMIT); }),
			};
			// Each tab's rows and their scroll content are on its scroll view.
			foreach (var t in tabs) Set(t, "viewContent", ((UIScrollView)Get(t, "view")).GetComponent<UIScrollContent>());
			Set(present, "viewList", tabs);
			var limitHave = (GameObject)Get(present, "limitHavePopup");
			foreach (var label in new[] { "OverflowItem", "OverflowCount", "PackDesc" }) Part<UILabel>(limitHave.transform, label);
		}

		/// <summary>The ten days of the calendar; the reward popup and the last panel start hidden.</summary>
		static void LoginBonus(LoginBonus bonus)
		{
			var items = Enumerable.Range(0, 10).Select(i => Part<LoginBonusItem>(bonus, "Day" + (i + 1))).ToList();
			Set(bonus, "items", items);
			((GameObject)Get(Get(bonus, "getPopup"), "baseObject")).SetActive(false);
			((GameObject)Get(bonus, "panelToLast")).SetActive(false);
		}

		/// <summary>Eight capsules on the revolver, each with its win tween; the result popup starts hidden; the wipe
		/// lights' tween ends in the wipe.</summary>
		static void WeeklyBonus(WeeklyBonus bonus)
		{
			var revolver = (WeeklyBonusRevolver)Get(bonus, "revolver");
			revolver.items = Enumerable.Range(0, 8).Select(i => Part<SlotItem>(revolver, "Slot" + i, s => s.tween = Part<TweenScale>(s, "tween"))).ToList();
			// The loader is on the screen itself, which stays active while the revolver is hidden.
			revolver.loader = Part<AssetBundleLoader>(bonus, "loader");
			revolver.bonusPopup.gameObject.SetActive(false);
			var wipeIn = revolver.wipeLights.gameObject.AddComponent<TweenScale>();
			EventDelegate.Add(wipeIn.onFinished, revolver.OnWipeLightsFinished);
		}

		/// <summary>Three text boards whose typewriters tell their board, and the mono text's typewriter telling the story.</summary>
		static void Story(Story story)
		{
			var active = (StoryActiveBoard)Get(story, "boards");
			// Each board's typewriter is on its text label.
			var boards = Enumerable.Range(0, 3).Select(i => Part<StoryTextBoard>(active, "Board" + i, b =>
			{
				var text = Part<UILabel>(b, "charText");
				Set(b, "charText", text);
				Set(b, "twText", text.gameObject.AddComponent<TypewriterEffectEx>());
			})).ToList();
			foreach (var b in boards)
				EventDelegate.Add(((TypewriterEffectEx)Get(b, "twText")).onFinished, b.OnFinishedTypewrite);
			Set(active, "boards", boards);
			var monoText = (UILabel)Get(story, "monoText");
			EventDelegate.Add(monoText.GetComponent<TypewriterEffectEx>().onFinished, story.FinishedShowMonoText);
		}

		/// <summary>The two search mode buttons, and the result row's five character and five accessory icons.</summary>
		static void SearchGameData(SearchGameData.SearchGameData search)
		{
			var buttons = new List<SearchGameData.SearchGameDataTypeToggleButton>
			{
				Part<SearchGameData.SearchGameDataTypeToggleButton>(search, "MasterDataButton", b => Set(b, "searchType", global::SearchGameData.SEARCH_TYPE.MASTER_DATA)),
				Part<SearchGameData.SearchGameDataTypeToggleButton>(search, "UserDataButton", b => Set(b, "searchType", global::SearchGameData.SEARCH_TYPE.USER_DATA)),
			};
			Set(search, "selectSearchModeButtons", buttons);
			var prefab = (GameObject)Get(search, "prefab");
			var row = prefab.AddComponent<SearchGameData.SearchGameDataResultListItemPrefab>();
			Set(row, "charIcons", Enumerable.Range(0, 5).Select(i => Part<CharacterIconBase>(row, "Char" + i)).ToList());
			Set(row, "accsIcons", Enumerable.Range(0, 5).Select(i => Part<AccessoryIconBase>(row, "Accs" + i)).ToList());
		}

		/// <summary>The toggles and volume bars, each named by its config type.</summary>
		static void Config(ConfigMenu menu)
		{
			var popup = (ConfigPopup)Get(menu, "configPopup");
			Set(popup, "soundToggles", new[] { "1", "2", "3", "4" }.Select(n => Part<UIToggle>(popup, n)).ToList());
			Set(popup, "volumeBar", new[] { "1", "2", "3" }.Select(n => Part<UIScrollBar>(popup, n)).ToList());
			Set(popup, "notifyToggles", new List<UIToggle> { Part<UIToggle>(Part<Transform>(popup, "Notify"), "1") });
		}

		/// <summary>The player list's loader is on the screen itself, which stays active while the popup is hidden.</summary>
		static void ItemList(ItemList list)
		{
			var select = (ItemSelectUserPopup)Get(Get(list, "giftPopup"), "selectPopup");
			Set(select, "loader", Part<AssetBundleLoader>(list, "userListLoader"));
		}

		/// <summary>The warning's tween tells the entry when it ends.</summary>
		static void Nickname(TutorialNickname entry)
		{
			EventDelegate.Add(((TweenAlpha)Get(entry, "warning")).onFinished, entry.OnFinishTween);
		}

		/// <summary>Eight digit labels.</summary>
		static void Serial(SerialSubscribe serial)
		{
			Set(serial, "numbers", Enumerable.Range(0, 8).Select(i => Part<UILabel>(serial, "Digit" + i)).ToList());
		}

		// ---- helpers ----

		/// <summary>A scene object under parent carrying T: the values given are set first, then its other
		/// serialized fields are filled as the scene builder fills them.</summary>
		public static T Part<T>(Component parent, string name, Action<T> set = null) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			var c = typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
			set?.Invoke(c);
			if (!(c is Transform)) Engine.Fill(c);
			return c;
		}

		public static object Get(object obj, string field)
		{
			return Field(obj.GetType(), field).GetValue(obj);
		}

		public static void Set(object obj, string field, object value)
		{
			Field(obj.GetType(), field).SetValue(obj, value);
		}

		static FieldInfo Field(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		/// <summary>The stand-in's data file for url, as the server reads it (to change a copy for one test).</summary>
		public static Dictionary<string, object> Data(string url)
		{
			var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", url.TrimEnd('/') + ".json"));
			return (Dictionary<string, object>)GameServer.Server.FromJson(JsonDocument.Parse(text).RootElement);
		}

		/// <summary>A scene's button as the scene holds it: an object named as the button.</summary>
		public static GameObject Button(string name)
		{
			return new GameObject(name);
		}

		public static T Find<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
		}

		/// <summary>The first active T, once there is one.</summary>
		public static T WaitFind<T>(Host host, float seconds = 5f) where T : Component
		{
			T found = null;
			Xunit.Assert.True(host.WaitFor(() => (found = Find<T>()) != null, seconds), "no active " + typeof(T).Name);
			return found;
		}
	}
}
