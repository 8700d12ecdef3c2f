using UnityEngine;

/// <summary>
/// One page of the event quest screen (area list, quest list, support list, confirm). The screen
/// slides from page to page: it sets nextFlag and onFinishedInit, then calls Ready; the page sets
/// itself up and calls onFinishedInit with the page to slide out.
/// </summary>
public abstract class QuestPopup : MonoBehaviour
{
	public delegate void OnFinishedInit(QuestPopup hide, QuestPopup show, bool next);

	public QuestPopup prev;
	public QuestPopup next;

	[HideInInspector]
	public bool nextFlag;
	[HideInInspector]
	public OnFinishedInit onFinishedInit;

	public abstract void Ready();
}
