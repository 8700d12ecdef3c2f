/*
 * Sets the label to msg, read as a string, then opens the popup window.
 */
using UnityEngine;

public class ErrorMessageWindow : PopupWindow {

	public UILabel	text;

	public override void Show (object msg)
	{
		this.text.text = msg as string;
		base.Show(null);
	}
}
