/*
 * Subtype list item that shows an event image, which the inherited imageLoader loads using the
 * item's title.
 */
using UnityEngine;
namespace Ranking
{
	public class RankingEventItem : RankingSubtypeItem
	{
		[SerializeField] UITexture texture;
		public override SubTypeListData data{
			get {
				return _data;
			}
			set {
				_data = value;
				texture.mainTexture = null;
				imageLoader.LoadTexture(texture, data.title, false);
			}
		}
	}
	
}
