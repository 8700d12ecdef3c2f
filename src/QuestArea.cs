/*
 * Asks "quest/" for the boot param's chapter and builds the areas, the support users and the
 * chapter from the reply, while the quest master bundle, the area-mark assets and the navi are
 * queued on one loader. Only when that load ends does OnLoadAsset attach the chapter master to
 * each area and lay out the marks. From then on the choices pile up on currentArea, whose
 * selectedQuest and then selectedUser are read by the party selector and by the start request. So
 * an area must be chosen before a quest, and a quest before a user.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The area screen of a chapter (QuestData.QuestAreaBootParam): the chapter's areas from "quest/"
/// with its qcid, one mark each, with the navi. A tap on an area lists its quests, a quest then
/// lists the support users, a user then the chapter's parties; the party chosen starts the quest
/// as the event quests do (quest/area/lastcheck/, then QuestPlay). An area and quest in the boot
/// param are chosen at once. The return button goes back to the chapters.
/// </summary>
public class QuestArea : MonoBehaviour
{
	[SerializeField] private GameObject main;
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private QuestAreaNavi navi;
	[SerializeField] private GameObject areaMarkPrefab;
	[SerializeField] private UIGrid areaGrid;
	[SerializeField] private GameObject questItemPrefab;
	[SerializeField] private UIGrid questList;
	[SerializeField] private GameObject supportUserPrefab;
	[SerializeField] private UIGrid supportList;
	[SerializeField] private QuestPartySelector partySelector;
	[SerializeField] private GameObject returnBtn;

	/// <summary>
	/// Kept from OnStartScene because OnLoadAsset needs it again for the master file name and the
	/// preselected area and quest.
	/// </summary>
	private QuestData.QuestAreaBootParam bootParam;
	private QuestData.Loaders loaders;
	private List<QuestData.Area> areas = new List<QuestData.Area>();
	private List<QuestData.SupportUser> users = new List<QuestData.SupportUser>();
	private QuestData.Chapter chapter;
	/// <summary>
	/// Set only by OnClickArea; SelectQuest, OnSelectUser and the start request all read or write
	/// this area's choices.
	/// </summary>
	private QuestData.Area currentArea;

	void Awake()
	{
		// Kept hidden until OnLoadAsset has built the marks.
		main.SetActive(false);
		loaders = new QuestData.Loaders(loader);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		// The quest list, the support users and the parties show as the player goes on.
		questList.gameObject.SetActive(false);
		supportList.gameObject.SetActive(false);
		partySelector.gameObject.SetActive(false);
	}

	void OnStartScene(object param)
	{
		bootParam = param as QuestData.QuestAreaBootParam;
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.QUEST);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/";
		service.request.param.Add("qcid", bootParam.chapterId);
		service.onRecieveResponse += OnReceiveQuestArea;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true);
	}

	public void OnReceiveQuestArea(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		// Clearing first and calling Load only at the end brings the master bundle, the mark
		// assets and the navi in with one load, which ends in OnLoadAsset.
		loader.Clear();
		loader.Add("data/master/quest");
		if (param.TryGetValue("areas", out obj))
		{	// areas:Array/the chapter's areas
			foreach (object area in obj as object[])
			{
				areas.Add(new QuestData.Area(loaders, area as IDictionary<string, object>));
			}
		}
		if (param.TryGetValue("users", out obj))
		{	// users:Array/support users
			foreach (object user in obj as object[])
			{
				users.Add(new QuestData.SupportUser(loaders, user as IDictionary<string, object>));
			}
		}
		// The chapter is built from the whole reply, not from a single key.
		chapter = new QuestData.Chapter(loaders, param);

		QuestAreaMark.AddAssets(loader);
		navi.AddAssets(loader, MonoSingleton<DataManager>.instance.playerData.naviid);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		// For example, chapterId 3 reads "chapter3.json" from the data/master/quest bundle.
		string path = "chapter" + bootParam.chapterId + ".json";
		QuestData.ChapterMaster master = new QuestData.ChapterMaster(loader.LoadObject("data/master/quest", path) as TextAsset);
		// One cursor resource is made here and shared by every area's mark.
		QuestAreaMark.AreaCursorResource cursors = QuestAreaMark.CreateCursorResource(loader);
		foreach (QuestData.Area area in areas)
		{
			area.SetMaster(master);
			QuestAreaMark mark = NGUITools.AddChild(areaGrid.gameObject, areaMarkPrefab).GetComponent<QuestAreaMark>();
			mark.Init(area, null, cursors);
			mark.onClick = OnClickArea;
		}
		areaGrid.Reposition();
		navi.Init(loader, MonoSingleton<DataManager>.instance.playerData.naviid);

		main.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading();

		// If the boot param's area matches none of the areas, nothing opens and the player starts
		// at the marks. If the area matches but its quest is missing or locked, only that area's
		// quest list opens.
		QuestData.Area selected = areas.Find(a => a.id == bootParam.areaId);
		if (selected != null)
		{
			OnClickArea(selected);
			QuestData.Quest quest = selected.quests.Find(q => q.questId == bootParam.questId);
			if (quest != null && quest.status != QuestData.Quest.STATUS.LOCK)
			{
				SelectQuest(quest);
			}
		}
	}

	/// <summary>
	/// The area's quests; a locked quest cannot be chosen.
	/// </summary>
	public void OnClickArea(QuestData.Area area)
	{
		currentArea = area;
		// The previous area's items are destroyed, so the list only ever holds the current area's
		// quests.
		NGUITools.DestroyChildren(questList.transform);
		foreach (QuestData.Quest quest in area.quests)
		{
			QuestSelectItem item = NGUITools.AddChild(questList.gameObject, questItemPrefab).GetComponent<QuestSelectItem>();
			// The item is given a way to hide the quest list and to show it again.
			item.Init(quest, () => { questList.gameObject.SetActive(false); }, () => { questList.gameObject.SetActive(true); });
			// A locked quest gets no onClick, so tapping it does nothing here.
			if (quest.status != QuestData.Quest.STATUS.LOCK)
			{
				item.onClick = OnSelectQuest;
			}
		}
		questList.Reposition();
		questList.gameObject.SetActive(true);
		navi.PopupAnimation();
	}

	public void OnSelectQuest(QuestSelectItem item)
	{
		SelectQuest(item.Data);
	}

	void SelectQuest(QuestData.Quest quest)
	{
		currentArea.selectedQuest = quest;
		// The support users are built only for the first quest chosen; later quests reuse the same
		// rows without rebuilding them.
		if (supportList.transform.childCount == 0)
		{
			foreach (QuestData.SupportUser data in users)
			{
				QuestSupportUser user = NGUITools.AddChild(supportList.gameObject, supportUserPrefab).GetComponent<QuestSupportUser>();
				user.Init(loaders.iconAsset, data);
				// The delegate finds OnSelectUser by its name and passes the row itself, so
				// renaming that method cuts the rows off from it.
				EventDelegate dlg = new EventDelegate();
				dlg.target = this;
				dlg.methodName = "OnSelectUser";
				dlg.parameters[0].obj = user;
				EventDelegate.Add(user.onSelect, dlg);
			}
			supportList.Reposition();
		}
		supportList.gameObject.SetActive(true);
	}

	public void OnSelectUser(QuestSupportUser user)
	{
		currentArea.selectedUser = user.data;
		partySelector.gameObject.SetActive(true);
		// The selector gets the area whose selectedQuest and selectedUser were just set.
		partySelector.Init(loaders.iconAsset, chapter, currentArea);
	}

	/// <summary>
	/// The return button: back to the chapters.
	/// </summary>
	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Quest);
	}

	/// <summary>
	/// The start button under the parties: asks whether the quest can be played.
	/// </summary>
	public void OnClickDone()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/area/lastcheck/";
		service.request.param.Add("qid", currentArea.selectedQuest.questId);
		service.onRecieveResponse += OnReceiveQuestPlayableCheck;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	public void OnReceiveQuestPlayableCheck(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		// Any shortage_qpt key stops the start: the quest point recovery opens with the whole
		// reply and the return button, and no scene change happens.
		if (param.TryGetValue("shortage_qpt", out obj))
		{
			QuestAreaRecoveryQuestPointPopup.BootParam recovery = new QuestAreaRecoveryQuestPointPopup.BootParam();
			recovery.returnBtn = returnBtn;
			recovery.questId = currentArea.selectedQuest.questId;
			recovery.data = param;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestPointRecovery, recovery);
			return;
		}

		QuestData.QuestPlayBootParam boot = new QuestData.QuestPlayBootParam();
		boot.chapterId = currentArea.chapterId;
		boot.questId = currentArea.selectedQuest.questId;
		// The party is whichever one is currently selected in the party selector.
		boot.partyId = partySelector.GetSelected().pid;
		boot.supportUserId = currentArea.selectedUser.uid;
		boot.qType = QuestData.QUESTTYPE.NORMAL;
		// With an opening story, the Story scene plays it first and then goes on to QuestPlay with
		// the same boot param.
		if (string.IsNullOrEmpty(currentArea.selectedQuest.openingStory))
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, boot);
		}
		else
		{
			StoryData.BootParam story = new StoryData.BootParam();
			story.scenarioName = currentArea.selectedQuest.openingStory;
			story.areaCaption = currentArea.caption;
			story.areaName = currentArea.name;
			story.nextSceneId = SceneId.QuestPlay;
			story.nextSceneParam = boot;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Story, story);
		}
	}
}
