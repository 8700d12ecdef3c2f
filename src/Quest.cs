using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest top: the chapters the "quest/" reply lists, one card each in the chapter selector,
/// named from the chapter masters. The chapter the player is on ("qcid") is the one shown; a tap
/// on a chapter opens its areas.
/// </summary>
public class Quest : MonoBehaviour
{
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private QuestChapterSelector chapterSelector;

	private List<QuestData.ChapterSummary> chapters = new List<QuestData.ChapterSummary>();
	private int chapterId;

	void Awake()
	{
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		chapterSelector.onClick = OnClickChapter;
	}

	void OnStartScene(object param)
	{
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.QUEST);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/";
		service.onRecieveResponse += OnReceiveQuest;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveQuest(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		chapters.Clear();
		if (param.TryGetValue("chapters", out obj))
		{	// chapters:Array/章
			foreach (object chapter in obj as object[])
			{
				chapters.Add(new QuestData.ChapterSummary(chapter as IDictionary<string, object>));
			}
		}
		if (param.TryGetValue("qcid", out obj))
		{	// qcid:int/進行中の章
			chapterId = int.Parse(obj.ToString());
		}

		loader.Clear();
		loader.Add("data/master/quest");
		loader.Load();
	}

	public void OnLoadAsset()
	{
		foreach (QuestData.ChapterSummary chapter in chapters)
		{
			string path = "chapter" + chapter.id + ".json";
			chapter.SetMaster(new QuestData.ChapterMaster(loader.LoadObject("data/master/quest", path) as TextAsset));
		}

		chapterSelector.Init(chapters, chapterId);
		chapterSelector.Show(chapters.Find(c => c.id == chapterId));

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnClickChapter(QuestData.ChapterSummary chapter)
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(chapter.id));
	}
}
