/*
 * Row for a ranked user with an icon, an optional rank badge and number, optional titles, name,
 * score and guild name. Everything is applied in the data setter, and a null value leaves the
 * previous display.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingRankerUserPrefab : MonoBehaviour
	{
		[SerializeField] CharacterIconBase icon;
		[SerializeField] UISprite rankSprite;
		[SerializeField] UILabel rankLabel;
		[SerializeField] Commons.UserTitlePrefab titlePrefab;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel pointLabel;
		[SerializeField] UILabel guildLabel;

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
					// A uid of 0 leaves the icon with no profile and no collider; any other uid
					// makes it tappable for that user.
					if (_data.uid != 0) {
						icon.userID = _data.uid.ToString ();
						icon.profile = CharacterIconBase.PROFILE.TAP;
						icon.enbableCollider = true;
					} else {
						icon.profile = CharacterIconBase.PROFILE.NONE;
						icon.enbableCollider = false;
					}

					// rankSprite, rankLabel and titlePrefab may each be left unassigned and are
					// then skipped, while the name, point and guild labels must always be
					// assigned.
					if (rankSprite != null) {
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
					}
					
					if (rankLabel != null) {
						rankLabel.text = _data.rank.ToString ();
						rankLabel.gameObject.SetActive (_data.rank > 3);
					}

					if (titlePrefab != null) {
						titlePrefab.Init(_data.title1, _data.title2);
					}

					nameLabel.text = _data.uname;
					pointLabel.text = _data.score;
					guildLabel.text = _data.gname;
				}
			}
		}
	}
}
