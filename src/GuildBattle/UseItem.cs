/*
 * Shows one usable item slot with its icon, name and count. The long-tap button is enabled only
 * when the count is above zero, and a null data hides the slot.
 */
using UnityEngine;

namespace GuildBattle
{
	public class UseItem : MonoBehaviour , IUpdate
	{
		[SerializeField]
		ItemIcon icon;

		[SerializeField]
		UILabel name;
		
		[SerializeField]
		UILabel num;
		
		[SerializeField]
		Commons.LongTap button;
		
		[HideInInspector]
		public ItemIconAsset asset;
		
		private ItemInfo _data;
		public ItemInfo data {
			get {
				return _data;
			}
			set {
				_data = value;
				// Links the item info back to this slot, so code holding the info can reach its
				// display.
				if(_data != null) {
					_data.item = this;
				}
				
				if (_data != null) {
					this.gameObject.SetActive(true);
					icon.Init(
						asset,
						_data.category,
						_data.type,
						_data.mid);
					// When there is no master record, the name label keeps whatever text it
					// already had.
					if (_data.master != null) {
						name.text = _data.master.name;
					}
					num.text =  Localization.Format("CMN_ITEM_UNIT_FORMAT", _data.num);
					button.isEnabled = (_data.num > 0);
				} else {
					this.gameObject.SetActive(false);
				}
			}
		}
		
		public void OnUpdateData()
		{
		}
	}
}
