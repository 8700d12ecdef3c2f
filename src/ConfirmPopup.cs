/*
 * Shows a yes/no popup with an optional new message, and hides it after a button click unless the
 * assigned handler returns false.
 */
using UnityEngine;

public class ConfirmPopup : MonoBehaviour
{
	public delegate bool OnClickResult();

	public OnClickResult onClickYes;

	public OnClickResult onClickNo;

	public UILabel message;

	public void Show(string msg = null)
	{
		if (!string.IsNullOrEmpty(msg))
		{
			message.text = msg;
		}
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void OnClickYes()
	{
		// With no handler assigned, a click always closes the popup.
		bool shouldClose = true;
		if (onClickYes != null)
		{
			shouldClose = onClickYes();
		}
		if (shouldClose)
		{
			Hide();
		}
	}

	public void OnClickNo()
	{
		bool shouldClose = true;
		if (onClickNo != null)
		{
			shouldClose = onClickNo();
		}
		if (shouldClose)
		{
			Hide();
		}
	}
}
