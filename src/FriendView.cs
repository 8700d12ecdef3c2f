/*
 * Base tab view that shows or hides its object, either on a click or according to a toggle's
 * on/off value.
 */
using UnityEngine;

public class FriendView : MonoBehaviour
{
	public Friend parent;

	public virtual void Show()
	{
		NGUITools.SetActive (this.gameObject, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive (this.gameObject, false);
	}

	public void OnClick()
	{
		Show ();
	}

	public void OnValueChange(UIToggle toggle)
	{
		if (toggle.value == true) {
			Show ();
		} else {
			Hide ();
		}
	}
}
