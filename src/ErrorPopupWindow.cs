/*
 * Maps each error id to sprite names and shows them in a popup: Text gives an optional heading
 * sprite and ErrText gives the message sprite.
 */
using UnityEngine;

public enum ErrorPopupId {
	NONE,
	NO_MONEY,            //!< お金が足りない
	NO_OWNERP,           //!< ポイントが足りない
	LIMIT_TRAINING,
	NO_TICKET,
	NO_TICKET_FREE,
	NO_TICKET_DAILY,

}

public static class ErrorPopupIdExt {
	/// <summary>
	/// Only NO_MONEY and NO_OWNERP have a heading sprite; every other id yields an empty string.
	/// </summary>
	public static string Text(this ErrorPopupId id) {
		var ret = string.Empty;

		switch (id) {
		case ErrorPopupId.NO_MONEY:
			ret = "text1";
			break;

		case ErrorPopupId.NO_OWNERP:
			ret = "text2";
			break;
		}
		return ret;
	}
	
	/// <summary>
	/// Every id except NONE has a message sprite; NONE yields an empty string.
	/// </summary>
	public static string ErrText(this ErrorPopupId id) {
		var ret = string.Empty;
		
		switch (id) {
		case ErrorPopupId.NO_MONEY:
			ret = "errtext1";
			break;

		case ErrorPopupId.NO_OWNERP:
			ret = "errtext2";
			break;

		case ErrorPopupId.LIMIT_TRAINING:
			ret = "errtext3";
			break;

		case ErrorPopupId.NO_TICKET:
			ret = "errtext4";
			break;

		case ErrorPopupId.NO_TICKET_FREE:
			ret = "errtext5";
			break;

		case ErrorPopupId.NO_TICKET_DAILY:
			ret = "errtext6";
			break;
		}
		return ret;
	}
}

public class ErrorPopupWindow : PopupWindow {

	public UISprite	text;
	public UISprite errtext;

	public void Show(ErrorPopupId id) {
		// An empty heading name hides the heading sprite instead of showing a blank one;
		// MakePixelPerfect sizes each sprite to its image.
		if (!string.IsNullOrEmpty(id.Text())) {
			NGUITools.SetActive(this.text.gameObject, true);
			text.spriteName = id.Text();
			text.MakePixelPerfect();
		} else {
			NGUITools.SetActive(this.text.gameObject, false);
		}
		errtext.spriteName = id.ErrText();
		errtext.MakePixelPerfect();
		base.Show(null);
	}
}
