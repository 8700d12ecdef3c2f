/*
 * Fills one ranking row from a RankingUserData: a rank badge or rank text, the favourite-character
 * icon with tap-to-profile, titles, name, score and guild. All of this happens in the data setter,
 * so the asset field must be set before data is assigned. A null value is stored but leaves the
 * widgets as they were.
 */
using UnityEngine;

namespace Tournament
{
	public class RankCharaIcon : MonoBehaviour
	{
		[SerializeField]
		private UISprite rankSprite;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private CharacterIconBase icon;
		[SerializeField]
		private Commons.UserTitlePrefab titlePrefab;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel pointLabel;
		[SerializeField]
		private UILabel guildLabel;
		[HideInInspector]
		public CharacterIconAsset asset;
		private RankingUserData _data;

		public RankingUserData data
		{
			set
			{
				_data = value;
				if (_data == null)
				{
					return;
				}
				// Rows with a badge sprite use the top-three badges or a numbered generic badge.
				// Rows without one show formatted rank text, with "--" for a rank of zero or less.
				if (rankSprite != null)
				{
					switch (_data.rank)
					{
					default:
						rankSprite.spriteName = "ranking_batch_d";
						rankLabel.text = _data.rank.ToString();
						break;
					case 1:
						rankSprite.spriteName = "ranking_batch_a";
						rankLabel.text = string.Empty;
						break;
					case 2:
						rankSprite.spriteName = "ranking_batch_b";
						rankLabel.text = string.Empty;
						break;
					case 3:
						rankSprite.spriteName = "ranking_batch_c";
						rankLabel.text = string.Empty;
						break;
					}
				}
				else
				{
					rankLabel.text = Localization.Format("CMN_RANK_UNIT_FORMAT", (_data.rank <= 0) ? "--" : _data.rank.ToString());
				}
				icon.Init(_data.favorite, asset);
				icon.profile = CharacterIconBase.PROFILE.TAP;
				icon.userID = _data.favorite.uid;
				titlePrefab.Init(_data.title1, _data.title2);
				nameLabel.text = _data.uname;
				// Only rows flagged with enableLastType, as PastRanking does for users below the
				// podium, put lasttype before the score.
				if (_data.enableLastType && !string.IsNullOrEmpty(_data.lasttype))
				{
					pointLabel.text = string.Format("{0} {1}BP", _data.lasttype, _data.score);
				}
				else
				{
					pointLabel.text = string.Format("{0}BP", _data.score);
				}
				// A null or empty guild name shows the localized no-guild text.
				guildLabel.text = ((string.IsNullOrEmpty(_data.guildname) == true) ? Localization.Get("GLD_NOT_BELONG") : _data.guildname);
			}
			get
			{
				return _data;
			}
		}
	}
}
