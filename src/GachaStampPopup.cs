/*
 * Shows the stamp card popup in two forms: a confirm with yes buttons that stores an action and
 * runs it on OnTapYes, or a result with only the close button. Data copies title and msg from a
 * reply, keeping empty strings for absent keys.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup of the gacha stamp card: asks before a reset ("resetpop") and tells its result
/// ("resultpop").
/// </summary>
public class GachaStampPopup : MonoBehaviour
{
	public class Data
	{
		public string title = string.Empty;
		public string msg = string.Empty;

		public Data(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("title", out value))
			{
				title = value.ToString();
			}
			if (data.TryGetValue("msg", out value))
			{
				msg = value.ToString();
			}
		}
	}

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel msgLabel;
	[SerializeField]
	private GameObject confirmButtons;
	[SerializeField]
	private GameObject closeButton;

	private System.Action onExecute;

	public void ShowResetConfirm(Data data, System.Action onExecute)
	{
		this.onExecute = onExecute;
		Show(data, true);
	}

	/// <summary>
	/// Without result data nothing is shown.
	/// </summary>
	public void ShowResetResult(Data data)
	{
		// Cleared even when no result is shown, so a later OnTapYes cannot rerun an earlier
		// confirm's action.
		this.onExecute = null;
		if (data == null)
		{
			return;
		}
		Show(data, false);
	}

	private void Show(Data data, bool isConfirm)
	{
		titleLabel.text = data.title;
		msgLabel.text = data.msg;
		confirmButtons.SetActive(isConfirm);
		closeButton.SetActive(!isConfirm);
		gameObject.SetActive(true);
	}

	public void OnTapYes()
	{
		// Hidden before the action runs, so an action that reopens this popup, such as
		// ShowResetResult, leaves it shown.
		gameObject.SetActive(false);
		if (onExecute != null)
		{
			onExecute();
		}
	}
}
