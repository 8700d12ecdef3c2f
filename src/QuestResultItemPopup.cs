/*
 * Shows a modal popup with an item's illustration, name and description, and hides it again. Show
 * loads the texture under a path built from the item id, looks up the item data, and turns on the
 * optional mask objects before the popup itself. Hide and the cancel click switch off the same
 * objects.
 */
using UnityEngine;

public class QuestResultItemPopup : MonoBehaviour
{
	[SerializeField] private UISprite popupMask;
	[SerializeField] private GameObject maskObject;
	[SerializeField] private UITexture itemIllust;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descLabel;

	public void Show(AssetBundleLoader loader, int mid)
	{
		this.itemIllust.mainTexture = loader.LoadObject("item_illust/" + mid , "N.png") as Texture2D;

		var item = MonoSingleton<DataManager>.instance.getItemData(mid);
		// With no item data, both labels are emptied so no text from an earlier item remains.
		if(item != null)
		{
			this.nameLabel.text = item.name;
			this.descLabel.text = item.desc;
		}
		else
		{
			this.nameLabel.text = "";
			this.descLabel.text = "";
		}

		if (this.popupMask != null) this.popupMask.gameObject.SetActive(true);
		if (this.maskObject != null) this.maskObject.SetActive(true);
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		if (this.popupMask != null) this.popupMask.gameObject.SetActive(false);
		if (this.maskObject != null) this.maskObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	public void OnClickCancel()
	{
		this.Hide();
	}
}
