/*
 * Shows a message by setting the label and activating the popup; Hide deactivates it.
 */
using UnityEngine;

public class ShopPurchaseResultPopup : MonoBehaviour
{
	[SerializeField] private UILabel msgLabel;

	public void Show(string text)
	{
		msgLabel.text = text;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
