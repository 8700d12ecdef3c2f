/*
 * Opens with a message made from the purchased title's name and ignores title data updates.
 */
using UnityEngine;

public class PopupTitlePurchase : TitlePopup {
	[SerializeField] UILabel msgLabel;
	
	CharacterTitle parent;
	UIPopup.Callback callback;
	
	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, 
					 CharacterTitle.UserTitle _userTitle)
	{
		parent = _parent;
		callback = _callback;

		msgLabel.text = Localization.Format("POP_TITLE_PURCHASED_FORMAT", _userTitle.title.name);

		Show(callback);
	}

	public override void OnTitleDataUpdate() {
		// 何もしない
	}
}
