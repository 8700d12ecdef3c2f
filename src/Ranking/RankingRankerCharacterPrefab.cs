/*
 * Row for a ranked character: it shows the favorite icon with its collider off, the rank badge,
 * the user name, the score, and gname in the byword label. All of this is set in the data setter,
 * and null leaves the previous display.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingRankerCharacterPrefab : MonoBehaviour
	{
		[SerializeField] CharacterIconBase icon;
		[SerializeField] UISprite rankSprite;
		[SerializeField] UILabel rankLabel;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel bywordLabel;
		[SerializeField] UILabel pointLabel;
		
		/// <summary>
		/// Must be assigned before data, because the setter passes it to icon.Init.
		/// </summary>
		public CharacterIconAsset asset;
		
		private RankingUserData _data;
		public RankingUserData data {
			get {
				return _data;
			}
			set {
				_data = value;
				if (_data != null) {
					icon.Init (_data.favorite, asset);
					icon.enbableCollider = false;
					
					switch (_data.rank) {
					case 1:
						rankSprite.spriteName = "ranking_batch_a";
						break;
					case 2:
						rankSprite.spriteName = "ranking_batch_b";
						break;
					case 3:
						rankSprite.spriteName = "ranking_batch_c";
						break;
					default:
						rankSprite.spriteName = "ranking_batch_d";
						break;
					}
					rankLabel.text = _data.rank.ToString ();
					// The number label is shown only from rank 4 on; ranks 1–3 use their distinct
					// badge sprites instead.
					rankLabel.gameObject.SetActive (_data.rank > 3);
					bywordLabel.text = _data.gname;
					nameLabel.text = _data.uname;
					pointLabel.text = _data.score;
				}
			}
		}
	}
}
