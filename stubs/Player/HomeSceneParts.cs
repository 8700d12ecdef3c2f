// The start (not the game): what the scene files of the home area (title, My Page, present box,
// login and weekly bonus, story, game data search, config, serial code, name entry, item list) hold
// that the scene builder cannot tell from the controllers' fields – the entries of lists wired in the
// editor, the values set there, the callbacks wired there, and loaders that sit on the screen rather
// than under the popup that uses them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class HomeSceneParts
	{
		/// <summary>The toggle group of My Page's party pager.</summary>
		const int PartyGroup = 21;
		/// <summary>The toggle group of the present box's tabs.</summary>
		const int PresentTabGroup = 22;

		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "MyPage": MyPage(root.GetComponent<global::MyPage>()); break;
				case "Present": Present(root.GetComponent<global::Present>()); break;
				case "LoginBonus": LoginBonus(root.GetComponent<global::LoginBonus>()); break;
				case "WeeklyBonus": WeeklyBonus(root.GetComponent<global::WeeklyBonus>()); break;
				case "Story": Story(root.GetComponent<global::Story>()); break;
				case "SearchGameData": SearchGameData(root.GetComponent<global::SearchGameData.SearchGameData>()); break;
				case "ConfigMenu": Config(root.GetComponent<ConfigMenu>()); break;
				case "Title":
					// The title's sound switch: a tap turns it over and saves it.
					var title = root.GetComponent<global::Title>();
					((UIToggle)Get(title, "soundToggle")).gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(title, "OnPressSound"));
					// Its skip dialogs are hidden until a new account opens them.
					((GameObject)Get(title, "skipConfirmDialog")).SetActive(false);
					((GameObject)Get(title, "tutorialSkipConfirm")).SetActive(false);
					break;
				case "Serial": Serial(root.GetComponent<SerialSubscribe>()); break;
				case "TutorialNickname": Nickname(root.GetComponent<TutorialNickname>()); break;
				case "ItemList": ItemList(root.GetComponent<global::ItemList>()); break;
			}
		}

		/// <summary>The party's characters (as many as a party holds), each telling My Page of a tap and
		/// sharing one menu that a fade ends; the mask (hidden until a character is chosen) that a tap
		/// deselects with; the party pager's items and toggles, each named by its party's index, a toggle's
		/// tap centering its item. The pager sits on the main panel, so that it first centers once the
		/// reply has built the party.</summary>
		static void MyPage(global::MyPage page)
		{
			var menu = Part<MypageMenu>(page, "charaMenu");
			EventDelegate.Add(menu.alpha.onFinished, menu.OnAnimationEnd);
			menu.gameObject.SetActive(false);
			for (int i = 0; i < PartyBnData.MAX_PN_PARTYMEMBER_NUM; i++)
			{
				var chara = Part<MypageCharacter>(page._chara.transform, "Chara" + (i + 1), c => { c.mypage = page; c.menu = menu; });
				page.characters.Add(new global::MyPage.CharaInfo { index = i, chara = chara });
			}
			// The chosen character's data is on its info panel, hidden until a character is chosen.
			page._chardata.transform.SetParent(page._charInfo.transform, false);
			page._charInfo.SetActive(false);
			var mask = Part<MypageMask>(page, "mask", m => m._parent = page);
			mask.gameObject.SetActive(false);
			Share(page, "_mask", mask.gameObject);
			var party = page._partydata;
			party.transform.SetParent(((GameObject)Get(page, "main")).transform, false);
			var toggles = Part<Transform>(party, "toggles");
			for (int i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++)
			{
				party._partyitems.Add(Part<MypageInfoPartyItem>(party._child, i.ToString()));
				var toggle = Part<UIToggle>(toggles, i.ToString(), t => t.group = PartyGroup);
				var onClick = new EventDelegate(party, "OnClick");
				onClick.parameters[0].obj = toggle.gameObject;
				toggle.gameObject.AddComponent<UIButton>().onClick.Add(onClick);
				party._partytoggles.Add(toggle);
			}
		}

		/// <summary>Two tabs: the gifts to receive (present/) and the history (present/history/), each with its
		/// toggle, whose tap shows it; the sort popup is the sort menu, with its sort, order and filter
		/// toggles (in the groups it asks for), the filters telling it of a change; the popup telling of
		/// gifts that did not fit has its three labels.</summary>
		static void Present(global::Present present)
		{
			var sortMenu = Part<PresentSortMenu>(present, "SortMenu", m => Set(m, "presentRoot", present));
			var tabs = new List<PresentScrollView>
			{
				Part<PresentScrollView>(present, "ReceiveTab", t => { Set(t, "processRoot", present); Set(t, "_sortMenu", sortMenu); Set(t, "protocolUrl", "present/"); Set(t, "receiveName", "presents"); Set(t, "panelMode", PresentItem.MODE.RECEIVE); Set(t, "_sortType", PresentSortMenu.TYPE.TIMELIMIT); }),
				Part<PresentScrollView>(present, "HistoryTab", t => { Set(t, "processRoot", present); Set(t, "_sortMenu", sortMenu); Set(t, "protocolUrl", "present/history/"); Set(t, "receiveName", "histories"); Set(t, "panelMode", PresentItem.MODE.HISTORY); Set(t, "_sortType", PresentSortMenu.TYPE.TIMELIMIT); }),
			};
			foreach (var t in tabs)
			{
				// Each tab's rows and their scroll content are on its scroll view.
				Share(t, "viewContent", ((UIScrollView)Get(t, "view")).GetComponent<UIScrollContent>());
				var toggle = Part<UIToggle>(present, t.name.Replace("Tab", "Toggle"), g => { g.group = PresentTabGroup; g.startsActive = t == tabs[0]; });
				var onClick = new EventDelegate(present, "OnChangeValue");
				onClick.parameters[0].obj = t;
				onClick.parameters[1].obj = toggle;
				toggle.gameObject.AddComponent<UIButton>().onClick.Add(onClick);
			}
			Set(present, "viewList", tabs);

			var sorts = new List<PresentSortButtonType>();
			foreach (var type in new[] { PresentSortMenu.TYPE.TIMELIMIT, PresentSortMenu.TYPE.RARE })
				sorts.Add(Part<PresentSortButtonType>(sortMenu, "Sort" + type, b => { b.type = type; b.toggle = Toggle(b, 2); }));
			Set(sortMenu, "sortBtns", sorts);
			Set(sortMenu, "defaultSortToggle", sorts[0].toggle);
			Set(sortMenu, "raritySortButton", sorts[1]);
			foreach (PresentOrderType.ORDER order in System.Enum.GetValues(typeof(PresentOrderType.ORDER)))
				((List<PresentOrderType>)Get(sortMenu, "orderBtns")).Add(Part<PresentOrderType>(sortMenu, "Order" + order, o => { Set(o, "_value", order); Set(o, "toggle", Toggle(o, 1)); }));
			foreach (PresentFilterType.FILTER filter in System.Enum.GetValues(typeof(PresentFilterType.FILTER)))
			{
				if (filter == PresentFilterType.FILTER.NONE) continue;
				((List<PresentFilterType>)Get(sortMenu, "filterBtns")).Add(Part<PresentFilterType>(sortMenu, "Filter" + filter, f =>
				{
					var toggle = Toggle(f, 3);
					EventDelegate.Add(toggle.onChange, sortMenu.OnChangeFilter);
					Set(f, "_value", filter);
					Set(f, "toggle", toggle);
				}));
			}
			sortMenu.gameObject.SetActive(false);
			Share(present, "sortPopup", sortMenu.gameObject);

			var limitHave = (GameObject)Get(present, "limitHavePopup");
			foreach (var label in new[] { "OverflowItem", "OverflowCount", "PackDesc" }) Part<UILabel>(limitHave.transform, label);
		}

		/// <summary>A toggle of that group on the button's object.</summary>
		static UIToggle Toggle(Component button, int group)
		{
			var toggle = button.gameObject.AddComponent<UIToggle>();
			toggle.group = group;
			return toggle;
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
			Share(revolver, "loader", Part<AssetBundleLoader>(bonus, "loader"));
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

		/// <summary>The sound toggles and volume bars, each named by its config type (under Sound and Volume), a
		/// change of each telling the popup, and a changed setting telling the menu; the notification toggle,
		/// named by its type, read on closing.</summary>
		static void Config(ConfigMenu menu)
		{
			var popup = (ConfigPopup)Get(menu, "configPopup");
			var sound = Part<Transform>(popup, "Sound");
			var toggles = new[] { "1", "2", "3", "4" }.Select(n => Part<UIToggle>(sound, n)).ToList();
			foreach (var toggle in toggles) Tell(toggle.onChange, popup, "OnValueChange", toggle);
			Set(popup, "soundToggles", toggles);
			var volume = Part<Transform>(popup, "Volume");
			var bars = new[] { "1", "2", "3" }.Select(n => Part<UIScrollBar>(volume, n)).ToList();
			foreach (var bar in bars) Tell(bar.onChange, popup, "OnVolumeChange", bar);
			Set(popup, "volumeBar", bars);
			Set(popup, "notifyToggles", new List<UIToggle> { Part<UIToggle>(Part<Transform>(popup, "Notify"), "1") });
			((List<EventDelegate>)Get(popup, "onChange")).Add(new EventDelegate(menu.OnConfigDataChange));
		}

		/// <summary>A delegate calling the target's method with the widget that changed.</summary>
		static void Tell(List<EventDelegate> list, MonoBehaviour target, string method, Component widget)
		{
			var call = new EventDelegate(target, method);
			call.parameters[0].obj = widget;
			list.Add(call);
		}

		/// <summary>The player list's loader is on the screen itself, which stays active while the popup is hidden.</summary>
		static void ItemList(global::ItemList list)
		{
			var select = (ItemSelectUserPopup)Get(Get(list, "giftPopup"), "selectPopup");
			Share(select, "loader", Part<AssetBundleLoader>(list, "userListLoader"));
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
