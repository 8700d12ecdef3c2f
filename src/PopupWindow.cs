using UnityEngine;

/// <summary>
/// A simple popup window: Show opens it.
/// </summary>
public class PopupWindow : MonoBehaviour {

	/// <summary>Opens the window. The subclasses set their content first and pass null.</summary>
	public virtual void Show(object param) {
		gameObject.SetActive(true);
	}
}
