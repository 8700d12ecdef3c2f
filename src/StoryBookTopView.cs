/*
 * Top menu of the story book. Its title is set in Awake, and a tap on MainBtn or EventBtn opens
 * the caption view in the matching mode; other names are ignored.
 */
using UnityEngine;

public class StoryBookTopView : StoryBookView {
	void Awake() {
		viewTitle = Localization.Get("BOOK_STORY");
	}
	
	public void OnSelect(GameObject obj) {
		switch (obj.name) {
			case "MainBtn":
				storyBook.ShowCaptionView(StoryBook.MODE.MAINSTORY);
				break;
			case "EventBtn":
				storyBook.ShowCaptionView(StoryBook.MODE.EVENTSTORY);
				break;
		}
	}

	void OnEnable () {
		Commons.LongTap[] butons = GetComponentsInChildren<Commons.LongTap>();
		foreach(var item in butons)
		{
			item.transform.localScale = Vector3.one;
		}
	}
}
