/*
 * Press-and-hold hint popup. A down event fills the title and condition with the event or special
 * quest unlock texts and shows the popup; the up event hides it.
 */
using UnityEngine;

public class QuestUnlockConditionPopup : MonoBehaviour
{
	[SerializeField]
	private GameObject popup;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel condition;

	public void OnDownEvent()
	{
		title.text = Localization.Get("QST_UNLOCK_EVENT_QUEST_TITLE");
		condition.text = Localization.Get("QST_UNLOCK_EVENT_QUEST_CONDITION");
		popup.SetActive(true);
	}

	public void OnDownSpecial()
	{
		title.text = Localization.Get("QST_UNLOCK_SP_QUEST_TITLE");
		condition.text = Localization.Get("QST_UNLOCK_SP_QUEST_CONDITION");
		popup.SetActive(true);
	}

	public void OnUp()
	{
		popup.SetActive(false);
	}
}
