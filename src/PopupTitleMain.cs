/*
 * Stores the parent and callback, then opens through the base Show.
 */
using UnityEngine;

public class PopupTitleMain : TitlePopup {
	CharacterTitle parent;
	UIPopup.Callback callback;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback) {
		parent = _parent;
		callback = _callback;

		Show(callback);
	}
}
