using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One material slot of a latent skill release: the item's icon and how many are held against how
/// many are needed. A tap is passed up as OnItemClick to the popup that holds the slots.
/// </summary>
public class LatentSkillItem : MonoBehaviour
{
	/// <summary>
	/// A release material as the server lists it ("category", "type", "mid", "need", "owned").
	/// </summary>
	public class Material
	{
		public BonusData.ITEMCATEGORY category;
		public int type;
		public int mid;
		public int need;
		public int owned;

		public Material(IDictionary<string, object> data)
		{
			object val;
			if (data.TryGetValue("category", out val)) {
				this.category = (BonusData.ITEMCATEGORY)int.Parse(val.ToString());
			}
			if (data.TryGetValue("type", out val)) {
				this.type = int.Parse(val.ToString());
			}
			if (data.TryGetValue("mid", out val)) {
				this.mid = int.Parse(val.ToString());
			}
			if (data.TryGetValue("need", out val)) {
				this.need = int.Parse(val.ToString());
			}
			if (data.TryGetValue("owned", out val)) {
				this.owned = int.Parse(val.ToString());
			}
		}
	}

	[SerializeField] ItemIcon icon;
	[SerializeField] UILabel numLabel;
	[SerializeField] BoxCollider collider;

	public Material matelial;

	/// <summary>
	/// Null data empties the slot.
	/// </summary>
	public void Init(ItemIconAsset itemAsset, Material data)
	{
		matelial = data;
		if (data == null) {
			icon.gameObject.SetActive(false);
			numLabel.gameObject.SetActive(false);
			if (collider != null) {
				collider.enabled = false;
			}
			return;
		}
		icon.gameObject.SetActive(true);
		icon.Init(itemAsset, data.category, data.type, data.mid);
		numLabel.gameObject.SetActive(true);
		numLabel.text = string.Format("{0}/{1}", data.owned, data.need);
		if (collider != null) {
			collider.enabled = true;
		}
	}

	void OnClick()
	{
		if (matelial != null) {
			SendMessageUpwards("OnItemClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
