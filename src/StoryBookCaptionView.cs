using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lists chapters for the current mode; the data is refetched only when the mode changes.
/// </summary>
public class StoryBookCaptionView : StoryBookView {
	[SerializeField]
	UIScrollView scrollView = null;
	[SerializeField]
	GameObject itemPrefab = null;	// normal story button prefab
	[SerializeField]
	GameObject eventItemPrefab = null;	// event story button prefab
	[SerializeField]
	ImageLoader imgLoader = null;
	[SerializeField]
	GameObject counter = null;
	[SerializeField]
	UILabel numCount = null;

	private AssetBundleLoader loader = null;
	private List<BookData.StoryCaption> listData = new List<BookData.StoryCaption>();
	private StoryBook.MODE mode = StoryBook.MODE.NONE;
	private bool updated = false;

	/// <summary>
	/// Raises the create request event.
	/// </summary>
	public override ProtocolService.DefaultService CreateRequest() {
		// Asking again for the same mode returns null, so the list already built is shown as it
		// is.
		if (mode == storyBook.Mode) {
			// same view
			return null;
		}

		// set caption mode.
		mode = storyBook.Mode;

		// reset data
		listData.Clear();

		// set title
		viewTitle = Localization.Get(storyBook.Mode == StoryBook.MODE.MAINSTORY ? "BOOK_MAIN_STORY" : "BOOK_EVENT_STORY");

		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "book/story/caption/";
		request.request.param.Add("mode", (int)mode);
		return request;
	}

	/// <summary>
	/// Raises the receive event.
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="data">service response data</param>
	public override bool OnReceive(AssetBundleLoader loader, IDictionary<string,object> data) {
		this.loader = loader;
		if (data != null) {
			object obj;
			if (data.TryGetValue("captions", out obj)) {
				// A response with no "captions" key leaves the list empty, because it was cleared
				// in CreateRequest.
				foreach (object o in (obj as object[])) {
					listData.Add(new BookData.StoryCaption(o as IDictionary<string,object>));
				}
			}

			int num = 0;
			int maxCount = 0;
			if (data.TryGetValue("num", out obj)) {
				num = System.Int32.Parse(obj.ToString());
			}
			if (data.TryGetValue("total", out obj)) {
				maxCount = System.Int32.Parse(obj.ToString());
			}
			SetCounter(num, maxCount);

			// update flag
			updated = true;

			// Only event chapters queue bundle images; main chapters load theirs through the image
			// URL instead.
			if (storyBook.Mode == StoryBook.MODE.EVENTSTORY) {
				// load all event image.
				foreach (BookData.StoryCaption data1 in listData) {
					loader.Add(data1.assetName);
				}
			}
		}
		// Returns true even when data is null, so in event mode the loader still runs.
		return (storyBook.Mode == StoryBook.MODE.EVENTSTORY);
	}

	/// <summary>
	/// On select story caption.
	/// </summary>
	private void OnSelectCaption(StoryBookButton btn) {
		// switch next view.
		storyBook.ShowStoryView(btn.id, btn.name);
	}

	/// <summary>
	/// On initialize item.
	/// </summary>
	private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex) {
		// Called by the recycling scroll view; realIndex indexes listData, and wrapIndex is not
		// used.
		StoryBookButton storyBtn = obj.GetComponent<StoryBookButton>();
		BookData.StoryCaption capt = listData[realIndex];
		storyBtn.Init(capt.id, capt.name, loader, capt, imgLoader);
		storyBtn.onClick = OnSelectCaption;
	}

	/// <summary>
	/// Raises the active event.
	/// </summary>
	public override void OnActive() {
		if (updated) {
			// reset scroll view
			GameObject prefab = (mode == StoryBook.MODE.MAINSTORY ? itemPrefab : eventItemPrefab);
			// The scroll view is rebuilt only after new data arrives, which keeps the position
			// when returning from a story.
			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, listData, OnInitializeItem, 10);

			updated = false;
		}
	}

	/// <summary>
	/// Raises the close event.
	/// </summary>
	public override bool OnClose() {
		storyBook.ChangeView("Top");
		return true;
	}

	/// <summary>
	/// Sets the counter.
	/// </summary>
	private void SetCounter(int num = 0,int max = 0) {
		// When total is 0 or missing, the counter is hidden.
		if (max != 0) {
			counter.SetActive(true);
			numCount.text = string.Format("{0}/{1}", num, max);
		}
		else {
			counter.SetActive(false);
		}
	}
}
