/*
 * Shows a titled message popup whose OK button stays disabled until the toggle is checked; each
 * show resets the toggle, the button and the scroll position.
 */
using System;
using Commons;
using UnityEngine;

public class ContactPopup : UIPopup
{
	[SerializeField]
	private UILabel contactTitle;

	[SerializeField]
	private UILabel contactMessage;

	[SerializeField]
	private UIScrollView contactScrView;

	[SerializeField]
	private UIToggle contactToggle;

	[SerializeField]
	private LongTap contactOkBtn;

	/// <summary>
	/// The plain callback overload is a compile error to call, so callers must pass a title and
	/// message.
	/// </summary>
	[Obsolete("cannot use this function.", true)]
	public override void Show(Callback callback)
	{
	}

	public virtual void Show(string title, string msg, Callback callback)
	{
		base.Show(callback);
		contactTitle.text = title;
		contactMessage.text = msg;
		contactToggle.value = false;
		contactOkBtn.isEnabled = false;
		contactScrView.ResetPosition();
	}

	public void OnTapCheck()
	{
		// Unchecking the toggle disables the button again.
		contactOkBtn.isEnabled = contactToggle.value;
	}
}
