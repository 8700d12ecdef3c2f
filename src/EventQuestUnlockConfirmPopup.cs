/*
 * Confirm dialog for temporarily unlocking an area with one unlock item. Show previews the item
 * count before and after. OnClickExecuteUnlock sends the area's chapter and area ids to the
 * server. OnReceiveTemporaryUnlock updates the item's dates, the shared item count and the top
 * page, then shows a result message chosen by status. Closing the result restores the top page.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestUnlockConfirmPopup : MonoBehaviour
{
	[SerializeField]
	EventQuestTopPopup topPopup;

	[SerializeField]
	GameObject mask;
	
	[SerializeField]
	GameObject popupTop;
	[SerializeField]
	UILabel descLabel;
	[SerializeField]
	UILabel beforeNumLabel;
	[SerializeField]
	UILabel afterNumLabel;
	[SerializeField]
	Commons.LongTap useButton;

	[SerializeField]
	GameObject resultPopup;
	[SerializeField]
	UILabel resultDesc;

	EventQuestItem unlockTarget;
	QuestData.EventQuestData evQuestData;

	public void Show(EventQuestItem item, QuestData.EventQuestData evQuestData)
	{
		this.evQuestData = evQuestData;

		unlockTarget = item;

		gameObject.SetActive (true);
		mask.SetActive (true);
		// popupTop stays hidden while this dialog is up, and Hide shows it again.
		popupTop.SetActive (false);

		int curNum = evQuestData.unlock_item_num;
		int needNum = 1;

		descLabel.text = Localization.Format ("EQUEST_UNLOCK_CONFIRM_FORMAT", System.Environment.NewLine, needNum.ToString (), item.area.name, evQuestData.unlock_minutes.ToString ());
		beforeNumLabel.text = evQuestData.unlock_item_num.ToString ("#,0");
		// The after-count never goes below 0: 5 items shows 4, while 1 or 0 items shows "0".
		if (curNum > needNum) {
			afterNumLabel.text = (evQuestData.unlock_item_num - needNum).ToString ("#,0");
		} else {
			afterNumLabel.text = "0";
		}
	}

	public void Hide()
	{
		gameObject.SetActive (false);
		mask.SetActive (false);
		popupTop.SetActive (true);
	}

	public void OnClickCancel()
	{
		Hide ();
	}

	public void OnClickExecuteUnlock()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "quest/eventarea/unlocktemp/";
		service.onRecieveResponse += OnReceiveTemporaryUnlock;
		service.request.param.Add ("qcid", unlockTarget.area.chapterId);
		service.request.param.Add ("qaid", unlockTarget.area.id);
		service.isLoading = false;

		ProtocolManager.Request (service);

		MonoSingleton<SceneManager>.instance.ShowLoading (true);
	}

	public void OnReceiveTemporaryUnlock(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> dic = service.responseObject.param;

		// The item's dates are refreshed from the response whatever the status.
		unlockTarget.UnlockUpdate (dic);

		// A missing status counts as 0.
		int status = 0;
		object obj;
		if (dic.TryGetValue ("status", out obj)) {
			status = int.Parse (obj.ToString ());
		}

		if (dic.TryGetValue ("unlock_item_num", out obj)) {
			evQuestData.unlock_item_num = int.Parse (obj.ToString ());
			topPopup.UpdateUnlockItemNum();
		}

		gameObject.SetActive (false);

		// Statuses 0 to 3 each pick their own message, and any other value picks the generic one.
		switch (status) {
		case 0:
			resultDesc.text = Localization.Get ("EQUEST_CAN_CHALLENGE");
			break;
		case 1:
			resultDesc.text = Localization.Get ("EQUEST_CAN_CHALLENGE_ALREADY");
			break;
		case 2:
			resultDesc.text = Localization.Get ("EQUEST_UNLOCK_NOT_ENOUGH_ITEM");
			break;
		case 3:
			resultDesc.text = Localization.Get ("EQUEST_FINISH_ALREADY");
			break;
		default:
			resultDesc.text = Localization.Get ("EQUEST_CANT_USE_ITEM");
			break;
		}

		resultPopup.SetActive (true);
		MonoSingleton<SceneManager>.instance.HideLoading ();
	}

	public void OnCloseTempUnlockResult()
	{
		resultPopup.SetActive (false);
		Hide ();
	}
}
