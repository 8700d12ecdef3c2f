// The start (not the game): what the scene files of the home area (present box, login and weekly
// bonus, story, game data search, config, serial code, name entry, item list) hold that the scene
// builder cannot tell from the controllers' fields – the entries of lists wired in the editor, the
// values set there, the callbacks wired there, and loaders that sit on the screen rather than under
// the popup that uses them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class HomeSceneParts
	{
		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "Present": Present(root.GetComponent<global::Present>()); break;
				case "LoginBonus": LoginBonus(root.GetComponent<global::LoginBonus>()); break;
				case "WeeklyBonus": WeeklyBonus(root.GetComponent<global::WeeklyBonus>()); break;
				case "Story": Story(root.GetComponent<global::Story>()); break;
				case "SearchGameData": SearchGameData(root.GetComponent<global::SearchGameData.SearchGameData>()); break;
				case "ConfigMenu": Config(root.GetComponent<ConfigMenu>()); break;
				case "Serial": Serial(root.GetComponent<SerialSubscribe>()); break;
				case "TutorialNickname": Nickname(root.GetComponent<TutorialNickname>()); break;
				case "ItemList": ItemList(root.GetComponent<global::ItemList>()); break;
			}
		}

		/// <summary>Two tabs: the gifts to receive (present/) and the history (present/history/); the
		/// popup telling of gifts that did not fit has its three labels.</summary>
		static void Present(global::Present present)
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
		static void LoginBonus(global::LoginBonus bonus)
		{
			var items = Enumerable.Range(0, 10).Select(i => Part<LoginBonusItem>(bonus, "Day" + (i + 1))).ToList();
			Set(bonus, "items", items);
			((GameObject)Get(Get(bonus, "getPopup"), "baseObject")).SetActive(false);
			((GameObject)Get(bonus, "panelToLast")).SetActive(false);
		}

		/// <summary>Eight capsules on the revolver, each with its win tween; the result popup starts hidden; the wipe
		/// lights' tween ends in the wipe.</summary>
		static void WeeklyBonus(global::WeeklyBonus bonus)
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
		static void Story(global::Story story)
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
		static void SearchGameData(global::SearchGameData.SearchGameData search)
		{
			var buttons = new List<global::SearchGameData.SearchGameDataTypeToggleButton>
			{
				Part<global::SearchGameData.SearchGameDataTypeToggleButton>(search, "MasterDataButton", b => Set(b, "searchType", global::SearchGameData.SEARCH_TYPE.MASTER_DATA)),
				Part<global::SearchGameData.SearchGameDataTypeToggleButton>(search, "UserDataButton", b => Set(b, "searchType", global::SearchGameData.SEARCH_TYPE.USER_DATA)),
			};
			Set(search, "selectSearchModeButtons", buttons);
			var prefab = (GameObject)Get(search, "prefab");
			var row = prefab.AddComponent<global::SearchGameData.SearchGameDataResultListItemPrefab>();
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
		static void ItemList(global::ItemList list)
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
	}
}
