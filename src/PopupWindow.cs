using UnityEngine;

/// <summary>
/// A simple popup window: Show opens it; the window's close button hides it again.
/// </summary>
public class PopupWindow : MonoBehaviour {

	/// <summary>Opens the window. The subclasses set their content first and pass null.</summary>
	public virtual void Show(object param) {
		gameObject.SetActive(true);
	}

	/// <summary>Closes the window (the close button's handler).</summary>
	public void Hide() {
		gameObject.SetActive(false);
	}
}
