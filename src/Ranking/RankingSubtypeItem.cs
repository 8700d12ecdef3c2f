/*
 * Base list item for a ranking subtype. Subclasses override data to draw themselves, using the
 * iconAsset and imageLoader that the owner assigns beforehand. A button press passes the item to
 * onTap when a handler is set.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingSubtypeItem : MonoBehaviour
	{
		public delegate void OnTapButton (RankingSubtypeItem item);
		
		public OnTapButton onTap;
		
		[HideInInspector] public CharacterIconAsset iconAsset;
		[HideInInspector] public ImageLoader imageLoader;
		
		protected SubTypeListData _data;
		public virtual SubTypeListData data {
			get {
				return _data;
			}
			
			set {
				this._data = value;
			}
		}
		
		public void OnPressButton () {
			if (onTap != null) {
				onTap (this);
			}
		}
	}
	
}
