/*
 * Fills one row of the battle selection list from a BattleListData. The data setter hides the row
 * for null or spacer entries, sets the rank badge, and then fills either the opponent panel or the
 * viewer's own panel depending on whether the result is SELF. In the opponent panel, mode chooses
 * between battle or replay buttons and an info panel of wins, losses and remaining games, so mode
 * and asset must be set before data.
 */
using System;
using UnityEngine;

namespace Tournament
{
	public class SelectItem : MonoBehaviour
	{
		/// <summary>
		/// Inspector widgets shared by the opponent and self panels. The self panel uses only the
		/// icon, titles, name, level and total points.
		/// </summary>
		[Serializable]
		public class ItenInfo
		{
			public GameObject panel;
			public CharacterIconBase icon;
			[SerializeField]
			internal Commons.UserTitlePrefab title;
			public UILabel name;
			public UILabel level;
			public UILabel totalPoint;
			public UILabel point;
			public UILabel rectime;
			public UISprite resultSprite;
			public UILabel result;
			public UILabel remain;
			public Commons.LongTap battleBtn;
			public Commons.LongTap replayBtn;
			public GameObject battlePanel;
			public GameObject replayPanel;
			public GameObject infoPanel;
		}

		[SerializeField]
		private GameObject container;
		[SerializeField]
		private UISprite bgSprite;
		[SerializeField]
		private UISprite rankSprite;
		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private ItenInfo normalPanel;
		[SerializeField]
		private ItenInfo selfPanel;
		[HideInInspector]
		public CharacterIconAsset asset;
		private BattleListData _data;
		[HideInInspector]
		public TournamentBattleSelect.MODE mode = TournamentBattleSelect.MODE.SELECT;

		/// <summary>
		/// Both button properties return the opponent panel's buttons, never the self panel's.
		/// </summary>
		public Commons.LongTap battleButton
		{
			get
			{
				return normalPanel.battleBtn;
			}
		}

		public Commons.LongTap replayButton
		{
			get
			{
				return normalPanel.replayBtn;
			}
		}

		public BattleListData data
		{
			set
			{
				_data = value;
				if (_data == null || _data.spacer)
				{
					container.SetActive(false);
					return;
				}
				container.SetActive(true);
				long rank = _data.rank;
				// Rank 0 clears the badge, and ranks 1 to 3 use the top-three badges. Larger or
				// negative ranks use the generic badge with the number.
				if (rank >= 0 && rank <= 3)
				{
					switch (rank)
					{
					case 0L:
						rankSprite.spriteName = string.Empty;
						rankLabel.text = string.Empty;
						break;
					case 1L:
						rankSprite.spriteName = "ranking_batch_a";
						rankLabel.text = string.Empty;
						break;
					case 2L:
						rankSprite.spriteName = "ranking_batch_b";
						rankLabel.text = string.Empty;
						break;
					case 3L:
						rankSprite.spriteName = "ranking_batch_c";
						rankLabel.text = string.Empty;
						break;
					}
				}
				else
				{
					rankSprite.spriteName = "ranking_batch_d";
					rankLabel.text = _data.rank.ToString();
				}
				if (_data.result != RESULTTYPE.SELF)
				{
					normalPanel.panel.SetActive(true);
					selfPanel.panel.SetActive(false);
					if (mode == TournamentBattleSelect.MODE.SELECT)
					{
						// An unselected opponent offers a battle. Any other result offers a
						// replay, marked with the lose text only for LOSE and with the win text
						// otherwise.
						if (_data.result == RESULTTYPE.UNSELECTED)
						{
							normalPanel.battlePanel.SetActive(true);
							normalPanel.replayPanel.SetActive(false);
						}
						else
						{
							normalPanel.battlePanel.SetActive(false);
							normalPanel.replayPanel.SetActive(true);
							normalPanel.resultSprite.spriteName = ((_data.result != RESULTTYPE.LOSE) ? "tournament_text_win_l" : "tournament_text_lose_l");
							normalPanel.resultSprite.MakePixelPerfect();
						}
						normalPanel.infoPanel.SetActive(false);
					}
					else
					{
						// Outside SELECT mode neither button shows, and the info panel gives wins,
						// losses and games left.
						normalPanel.battlePanel.SetActive(false);
						normalPanel.replayPanel.SetActive(false);
						normalPanel.infoPanel.SetActive(true);
						normalPanel.result.text = Localization.Format("TNMT_WIN_LOSE_FORMAT", _data.win, _data.lose);
						normalPanel.remain.text = Localization.Format("TNMT_REST_GAME_FORMAT", _data.rest);
					}
					bgSprite.spriteName = "user_data_bg2";
					normalPanel.icon.Init(_data.favorite, asset);
					// Tapping opens a profile only when the favourite carries a user id. Otherwise
					// tapping is turned off.
					if (!string.IsNullOrEmpty(_data.favorite.uid))
					{
						normalPanel.icon.profile = CharacterIconBase.PROFILE.TAP;
						normalPanel.icon.userID = _data.favorite.uid;
					}
					else
					{
						normalPanel.icon.profile = CharacterIconBase.PROFILE.NONE;
					}
					normalPanel.title.Init(_data.title1, _data.title2);
					normalPanel.name.text = _data.uname;
					normalPanel.level.text = _data.level.ToString();
					normalPanel.totalPoint.text = _data.total_score.ToString();
					// A score of 15 shows as "+15pt".
					normalPanel.point.text = string.Format("+{0}pt", _data.score);
					normalPanel.rectime.text = Commons.Util.GetPastString(_data.rectime);
				}
				else
				{
					normalPanel.panel.SetActive(false);
					selfPanel.panel.SetActive(true);
					bgSprite.spriteName = "user_data_bg";
					selfPanel.icon.Init(_data.favorite, asset);
					if (!string.IsNullOrEmpty(_data.favorite.uid))
					{
						selfPanel.icon.profile = CharacterIconBase.PROFILE.TAP;
						selfPanel.icon.userID = _data.favorite.uid;
					}
					else
					{
						selfPanel.icon.profile = CharacterIconBase.PROFILE.NONE;
					}
					selfPanel.title.Init(_data.title1, _data.title2);
					selfPanel.name.text = _data.uname;
					selfPanel.level.text = _data.level.ToString();
					selfPanel.totalPoint.text = _data.total_score.ToString();
				}
				// Resizes the background to whichever of the two background sprites was chosen
				// above.
				bgSprite.MakePixelPerfect();
			}
			get
			{
				return _data;
			}
		}
	}
}
