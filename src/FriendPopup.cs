/*
 * Base popup that toggles itself and its background object together and maps a status code to
 * localized text.
 */
using UnityEngine;

public class FriendPopup : MonoBehaviour
{
	public GameObject Bg;

	public int status;

	public virtual void Show()
	{
		NGUITools.SetActive (this.gameObject, true);
		NGUITools.SetActive (Bg, true);
	}

	public virtual void Hide()
	{
		NGUITools.SetActive (this.gameObject, false);
		NGUITools.SetActive (Bg, false);
	}

	public string ErrorMassage(string srctext)
	{
		string ret = srctext;
		// Status 0 keeps srctext, while 2, 3 and 4 map to specific messages and any other nonzero
		// value gives the generic error.
		if (status == 2) {
			ret = Localization.Get("FRND_MAX_MYSELF");
		}else if (status == 3) {
			ret = Localization.Get("FRND_MAX_OTHER");
		}else if (status == 4) {
			ret = Localization.Get("FRND_APPLY_PERIOD");
		}else if(status != 0){
			ret = Localization.Get("FRND_APPLY_ERROR");
		}

		return ret;
	}
}
