/*
 * Shows a composition error popup, either a localized shortage message chosen by pay type or a
 * given message, and OnClickOK hides it again.
 */
using UnityEngine;
using CompositionData;

public class CompositionExeError : MonoBehaviour {
	[SerializeField]private UILabel checkLabel;
	public void Show(PAYTYPE paytype)
	{
		// A pay type with no case here still shows the popup, but with the label's previous text.
		switch (paytype) {
		case PAYTYPE.COIN:
			checkLabel.text = Localization.Get ("CMPS_NOT_ENOUGH_COIN");
			break;
		case PAYTYPE.JEWEL:
			checkLabel.text = Localization.Get("CMPS_NOT_ENOUGH_JEWEL");
			break;
		case PAYTYPE.GRAN:
			checkLabel.text = Localization.Get("CMPS_NOT_ENOUGH_GRAN");
			break;
		}
		this.gameObject.SetActive (true);
	}
	public void ShowMessage(string messasge)
	{
		checkLabel.text = messasge;
		this.gameObject.SetActive (true);
	}
	public void OnClickOK()
	{
		this.gameObject.SetActive(false);
	}
}
