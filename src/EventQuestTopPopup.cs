/*
 * First page of the event quest scene. It lists the event's areas in a scroll view and wires each
 * item's callbacks. On an area tap, or a preselected area, it stores that area on the parent and
 * advances to the next page. It also shows the unlock item count.
 */
using UnityEngine;

public class EventQuestTopPopup : QuestPopup
{
	public EventQuestArea parent;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	UIScrollBar slider;
	[SerializeField]
	UILabel unlockItemNum;
	[SerializeField]
	UILabel unlockDesc;

	AssetBundleLoader loader;
	QuestData.EventQuestData evQuestData;


	public void Init(AssetBundleLoader loader, QuestData.EventQuestData evQuestData)
	{
		this.loader = loader;
		this.evQuestData = evQuestData;
		unlockDesc.text = Localization.Format ("EQUEST_UNLOCK_NOTE_FORMAT", System.Environment.NewLine, evQuestData.unlock_minutes.ToString ());
	}

	public override void Ready ()
	{
		unlockItemNum.text = evQuestData.unlock_item_num.ToString ("#,0");

		Commons.ScrollViewUtility.SetScrollView<QuestData.EventArea> (scrollView, prefab
		                                                              , evQuestData.areas, OnInitializeItem, 6);

		// Passes the page being left, prev when moving forward and next when moving back, so that
		// EventQuestArea.MovePopup can slide both pages.
		if (onFinishedInit != null) {
			onFinishedInit(nextFlag ? prev : next, this, nextFlag);
		}
	}



	public bool SetSelected(int qcid, int qaid)
	{
		bool ret = false;
		// Returns false when there is no data or no area matches both ids. Only the first match is
		// used.
		if (evQuestData == null || evQuestData.areas == null) {
			return ret;
		}

		foreach (var area in evQuestData.areas) {
			if (area.chapterId == qcid && area.id == qaid) {
				parent.currentAreaData = area;
				parent.NextPopup (this);
				ret = true;
				break;
			}
		}

		return ret;
	}


	public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
	{
		EventQuestItem eventquestitem = obj.GetComponent<EventQuestItem> ();
		// realIdx indexes evQuestData.areas. The item's Init and callbacks are set again each time
		// this runs for an object.
		eventquestitem.Init (loader, evQuestData.areas [realIdx]);
		eventquestitem.onTap = OnClickArea;
		eventquestitem.onTapUnlock = OnClickEventUnlock;
		eventquestitem.onDownLock = OnOpenLockInfo;
		eventquestitem.onUpLock = OnCloseLockInfo;
	}

	public void OnClickArea(EventQuestItem item)
	{
		parent.currentAreaData = item.area;
		parent.NextPopup (this);
		//これで、前のページに通知する。前のページには、nextで次のページを突っ込んでもらっておく
	}

	public void OnClickEventUnlock(EventQuestItem item)
	{
		// Temporary unlock is offered only for normal event quests.
		if (!parent.isSpecialQuest) {
			parent.ShowUnlockConfirmPopup (item);
		}
	}

	void OnOpenLockInfo(EventQuestItem item)
	{
		parent.ShowLockInfo (item.area.lockReasons);
	}

	void OnCloseLockInfo(EventQuestItem item)
	{
		parent.HideLockInfo ();
	}

	public void UpdateUnlockItemNum()
	{
		unlockItemNum.text = evQuestData.unlock_item_num.ToString ("#,0");
	}
}
