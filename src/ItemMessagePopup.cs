/*
 * A popup with a confirm panel and a result panel for sending an item to another user. Show caches
 * the item and user, activates the popup and fills the label of the chosen panel. A button press
 * closes the popup and reports the pressed button's GameObject name through onClickButton.
 */
using UnityEngine;

public class ItemMessagePopup : MonoBehaviour
{
	public enum TYPE
	{
		CONFIRM,
		RESULT
	}

	public delegate void OnClick(object obj);

	public ItemMessagePopup.OnClick onClickButton;

	[SerializeField]
	private GameObject confirmPanel;

	[SerializeField]
	private GameObject resultPanel;

	[SerializeField]
	private UILabel confirmLabel;

	[SerializeField]
	private UILabel resultLabel;

	private ItemListData.Item item;

	private ItemListData.SendUser user;

	public void Show(ItemMessagePopup.TYPE type, ItemListData.Item item, ItemListData.SendUser user, int count)
	{
		this.item = item;
		this.user = user;
		base.gameObject.SetActive(true);
		// An unlisted TYPE value still activates the popup but leaves both panels and labels as
		// they were.
		switch (type)
		{
		case ItemMessagePopup.TYPE.CONFIRM:
			this.confirmPanel.SetActive(true);
			this.resultPanel.SetActive(false);
			this.confirmLabel.text = Localization.Format("ITEM_GIFT_FORMAT", new object[]
			{
				user.name,
				item.name,
				count
			});
			break;
		case ItemMessagePopup.TYPE.RESULT:
			this.confirmPanel.SetActive(false);
			this.resultPanel.SetActive(true);
			this.resultLabel.text = Localization.Format("ITEM_GIFTED_FORMAT", new object[]
			{
				user.name,
				item.name,
				count
			});
			break;
		}
	}

	public void OnClickCancel()
	{
		base.gameObject.SetActive(false);
	}

	public void OnClickButton(GameObject go)
	{
		// The popup is deactivated before the callback runs, so a callback that calls Show again
		// reopens it cleanly.
		base.gameObject.SetActive(false);
		if (this.onClickButton != null)
		{
			// Listeners get the button's GameObject name, not the GameObject, so the scene object
			// names act as the button identifiers.
			this.onClickButton(go.name);
		}
	}
}
