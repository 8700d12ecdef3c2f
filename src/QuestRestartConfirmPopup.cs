using UnityEngine;

/// <summary>
/// Asks whether to go back to the quest left in the middle: resume plays it on from where it was
/// (QuestPlay with no boot parameter restarts it), retire gives it up.
/// </summary>
public class QuestRestartConfirmPopup : MonoBehaviour
{
	[SerializeField] private UILabel retireDesc;

	/// <summary>
	/// Opens only when the server says a quest can be resumed.
	/// </summary>
	public void Init(bool isEnableRestart, bool isSpecial)
	{
		retireDesc.text = Localization.Get(isSpecial ? "QST_CANT_RETRY_TODAY" : "QST_NO_RETURN_PT");
		gameObject.SetActive(isEnableRestart);
	}

	public void OnClickRestart()
	{
		gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay);
	}

	public void OnClickRetire()
	{
		ProtocolManager.Request(new ProtocolService.DefaultService
		{
			url = "quest/play/retire/",
			onRecieveResponse = response => gameObject.SetActive(false),
			isLoading = true
		});
	}
}
