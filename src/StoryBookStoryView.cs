/*
 * Lists the stories of one chapter for StoryBook and starts the chosen one as a Story scene.
 * CreateRequest returns null when mode and id match the last fetch, so the cached data is shown
 * again. Otherwise it clears the caches and builds a new request. OnReceive fills the story list,
 * counter, chapter texts and area tables, and OnActive rebuilds the scroll view only after fresh
 * data. onStartStory and onFinishedStory relay story start and finish to StoryBook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryBookStoryView : StoryBookView {
	public delegate void Callback();
	public Callback onStartStory;
	public Callback onFinishedStory;

	[SerializeField]
	UIScrollView scrollView = null;
	[SerializeField]
	private GameObject itemPrefab = null;
	[SerializeField]
	GameObject counter = null;
	[SerializeField]
	UILabel numCount = null;

	[HideInInspector]
	public string currentId = null;

	private StoryBook.MODE lastMode = StoryBook.MODE.NONE;
	private string lastId = null;
	private List<BookData.Story> listData = new List<BookData.Story>();
	private Dictionary<int, BookData.StoryArea> areaInfos = new Dictionary<int, BookData.StoryArea>();
	/// <summary>
	/// Maps each story id to its area id (qaid). On selection, this is combined with areaInfos to
	/// find the area texts.
	/// </summary>
	private Dictionary<string, int> areaLinks = new Dictionary<string, int>();
	private bool updated = false;

	/// <summary>
	/// One BootParam is reused for every story launch. Chapter fields persist from the last reply,
	/// and per-story fields are overwritten in OnSelectStory.
	/// </summary>
	private StoryData.BootParam storyBootParam = new StoryData.BootParam() {
		isNoNeedToCheckSkip = false
	};

	/// <summary>
	/// Raises the create request event.
	/// </summary>
	public override ProtocolService.DefaultService CreateRequest() {
		if (lastMode == storyBook.Mode && lastId == currentId) {
			// same view
			return null;
		}

		// Only the most recent mode and id are remembered. Switching to another chapter and back
		// therefore sends a fresh request.
		lastMode = storyBook.Mode;
		lastId   = currentId;

		// reset data
		listData.Clear();
		areaInfos.Clear();
		areaLinks.Clear();

		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "book/story/";
		request.request.param.Add("id", currentId);
		request.request.param.Add("mode", (int)storyBook.Mode);
		return request;
	}

	/// <summary>
	/// Raises the receive event.
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="data">service response data</param>
	public override bool OnReceive(AssetBundleLoader loader, IDictionary<string,object> data) {
		// unuse
		if (data != null) {
			object obj;
			if (data.TryGetValue("stories", out obj)) {
				foreach (object o in (obj as object[])) {
					var addClass = new BookData.Story(o as IDictionary<string,object>);
					// Dictionary.Add throws ArgumentException on a duplicate key, so each story id
					// must be unique within a reply.
					areaLinks.Add(addClass.id, addClass.qaid);
					listData.Add(addClass);
				}
			}

			int count = 0;
			int maxCount = 0;
			if (data.TryGetValue("total", out obj)) {
				maxCount = System.Int32.Parse(obj.ToString());
			}

			if (data.TryGetValue("num", out obj)) {
				count = System.Int32.Parse(obj.ToString());
			}
			// A total of 0 hides the counter; a num of 3 with a total of 12 shows "3/12".
			SetCounter(count, maxCount);

			// chapter title info
			if (data.TryGetValue("cname", out obj)) {
				storyBootParam.chapterCName = obj.ToString();
			}
			if (data.TryGetValue("ccapt", out obj)) {
				storyBootParam.chapterCaption = obj.ToString();
			}
			if (data.TryGetValue("ctitle", out obj)) {
				storyBootParam.chapterTitle = obj.ToString();
			}
			// area info
			if (data.TryGetValue("areas", out obj)) {
				foreach (object o in (obj as object[])) {
					var areaClass = new BookData.StoryArea(o as IDictionary<string,object>);
					// Area ids must likewise be unique within "areas".
					areaInfos.Add(areaClass.qaid, areaClass);
				}
			}

			// update flag
			updated = true;
		}
		// Returning false makes StoryBook activate this view directly without loading asset
		// bundles.
		return false;
	}

	/// <summary>
	/// On initialize item.
	/// </summary>
	private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex) {
		StoryBookButton storyBtn = obj.GetComponent<StoryBookButton>();
		BookData.Story story = listData[realIndex];
		storyBtn.Init(story.id, story.name);
		storyBtn.SetMode(storyBook.Mode);
		storyBtn.onClick = OnSelectStory;
	}

	/// <summary>
	/// On select story.
	/// </summary>
	private void OnSelectStory(StoryBookButton btn) {
		// called callbacks.
		storyBootParam.scenarioName = btn.id;
		storyBootParam.onFinished = OnFinishedStory;
		storyBootParam.onStart = OnStartStory;
		// A story with no area link, or with a link to an area missing from "areas", gets empty
		// area texts instead of the previous story's.
		if (areaLinks.ContainsKey(btn.id) == true && areaInfos.ContainsKey(areaLinks[btn.id]) == true) {
			var areaClass = areaInfos[areaLinks[btn.id]];
			storyBootParam.areaCaption = areaClass.areaCaption;
			storyBootParam.areaName = areaClass.areaName;
		}
		else {
			storyBootParam.areaCaption = string.Empty;
			storyBootParam.areaName = string.Empty;
		}

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, storyBootParam);
	}

	/// <summary>
	/// storyboot on event start scenario
	/// </summary>
	void OnStartStory() {
		if (onStartStory != null) {
			onStartStory();
		}
	}

	/// <summary>
	/// storyboot on event destroy scenario
	/// </summary>
	void OnFinishedStory() {
		// remove StoryBoot scene
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);

		// The Story scene is removed before StoryBook is notified, so StoryBook's main panel
		// reappears only after the story scene is gone.
		if (onFinishedStory != null) {
			onFinishedStory();
		}
	}

	/// <summary>
	/// Raises the active event.
	/// </summary>
	public override void OnActive() {
		if (updated) {
			// reset scroll view
			Commons.ScrollViewUtility.SetScrollView(scrollView, itemPrefab, listData, OnInitializeItem, 10);

			updated = false;
		}
	}

	/// <summary>
	/// Raises the close event.
	/// </summary>
	public override bool OnClose() {
		storyBook.ChangeView("Capt");
		return true;
	}

	/// <summary>
	/// Sets the counter.
	/// </summary>
	private void SetCounter(int num = 0,int max = 0) {
		if (max != 0) {
			counter.SetActive(true);
			numCount.text = string.Format("{0}/{1}",num,max);
		}
		else {
			counter.SetActive(false);
		}
	}
}
