/*
 * Row that shows one user's icon, rank badge, titles, name and score. Everything is applied in the
 * data setter; a null value is stored but leaves the previous display unchanged.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingGuildInsideUserPrefab : MonoBehaviour
	{
		[SerializeField] CharacterIconBase icon;
		[SerializeField] UISprite rankSprite;
		[SerializeField] UILabel rankLabel;
		[SerializeField] Commons.UserTitlePrefab titlePrefab;
		[SerializeField] UILabel nameLabel;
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
					// With uid 0 the icon gets no profile and no collider, so it cannot be tapped;
					// any other uid sets that user id with the TAP profile and enables the
					// collider.
					if (_data.uid != 0) {
						icon.userID = _data.uid.ToString ();
						icon.profile = CharacterIconBase.PROFILE.TAP;
						icon.enbableCollider = true;
					} else {
						icon.profile = CharacterIconBase.PROFILE.NONE;
						icon.enbableCollider = false;
					}
					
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
					// Ranks 1–3 show only their own badge sprite. From rank 4 on, the shared badge
					// d is shown with the number label, so rank 7 shows "7".
					rankLabel.gameObject.SetActive (_data.rank > 3);

					// titlePrefab may be left unassigned; the titles are then skipped.
					if (titlePrefab != null) {
						titlePrefab.Init(_data.title1, _data.title2);
					}

					nameLabel.text = _data.uname;
					pointLabel.text = _data.score;
				}
			}
		}
	}
}
