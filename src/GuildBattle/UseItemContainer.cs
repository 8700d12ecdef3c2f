/*
 * Fills a fixed set of item slots from a list of item info. Each slot gets the shared icon asset
 * before its data, since the slot's data setter uses that asset for the icon. Slots past the end
 * of the list receive null and hide themselves, and a null list hides the whole container. OnPress
 * passes a slot on to onPressButton when a handler is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildBattle
{
	public class UseItemContainer : MonoBehaviour 
	{
		public delegate void OnPressButton(UseItem info);
		public OnPressButton onPressButton;
		
		[SerializeField]
		List<UseItem> items = new List<UseItem>();
		
		[HideInInspector]
		public ItemIconAsset asset;
		
		private List<ItemInfo> _data;
		public List<ItemInfo> data {
			get {
				return _data;
			}
			set {
				_data = value;
				if (_data != null) {
					this.gameObject.SetActive(true);
					for (int i = 0; i < items.Count; i++) {
					    var item = items[i];
					    item.asset = asset;
					
						if (i < _data.Count) {
							item.data = _data[i];
						} else {
							item.data = null;
						}
					}
				} else {
					this.gameObject.SetActive(false);
				}
			}
		}
		
		public void OnPress(UseItem item)
		{
			if (onPressButton != null) {
				onPressButton(item);
			}
		}
	}
}
