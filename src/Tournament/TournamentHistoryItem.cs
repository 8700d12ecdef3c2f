/*
 * Renders one tournament history row: two user panels with icon, name, rank, title and a winner or
 * loser look, plus round, points and elapsed time. Assigning data drives all of the rendering, and
 * null or spacer data hides the container. OnPressButton forwards the press to the onClick
 * delegate.
 */
using UnityEngine;

namespace Tournament
{
	/**
	 * トーナメント履歴
	 */
	public class TournamentHistoryItem : MonoBehaviour
	{
		[SerializeField]
		private GameObject container;

		[System.Serializable]
		public class UserInfo
		{
			public CharacterIconBase icon;
			public UILabel name;
			public UILabel rank;
			[SerializeField]
			internal Commons.UserTitlePrefab title;
			public TweenAlpha lights;
			public UISprite win;
			public GameObject mask;

			/// <summary>
			/// 1 plays the winner lights with a random 1.2–2.0 second duration from the start and
			/// shows the win mark; 2 shows only the mask; any other value hides all three.
			/// </summary>
			public int status
			{
				set
				{
					if (value == 1)
					{
						lights.gameObject.SetActive(true);
						lights.duration = Random.Range(1.2f, 2.0f);
						lights.ResetToBeginning();
						lights.PlayForward();

						win.gameObject.SetActive(true);
						mask.gameObject.SetActive(false);
					}
					else if (value == 2)
					{
						lights.gameObject.SetActive(false);
						win.gameObject.SetActive(false);
						mask.gameObject.SetActive(true);
					}
					else
					{
						lights.gameObject.SetActive(false);
						win.gameObject.SetActive(false);
						mask.gameObject.SetActive(false);
					}
				}
			}
		}

		[SerializeField]
		private UserInfo left;
		[SerializeField]
		private UserInfo right;

		[SerializeField]
		private UILabel roundLabel;

		[SerializeField]
		private UILabel pointLabel;

		[SerializeField]
		private UILabel timeLabel;

		[SerializeField]
		private Commons.LongTap button;

		/// <summary>
		/// Must be set before data, because both icons are initialised with it.
		/// </summary>
		[HideInInspector]
		public CharacterIconAsset asset;

		public delegate void OnClick(TournamentHistoryItem item);
		public OnClick onClick;

		public void OnPressButton()
		{
			if (onClick != null)
			{
				onClick(this);
			}
		}
		private HistoryListData _data;
		public HistoryListData data
		{
			get { return _data; }
			set
			{
				_data = value;
				if (_data != null && !_data.spacer)
				{
					container.gameObject.SetActive(true);

					// user_list needs at least two entries: index 0 fills the left panel and index
					// 1 the right.
					var l = _data.user_list[0];
					var r = _data.user_list[1];


					left.icon.Init(l, asset);
					left.name.text = l.name;
					left.rank.text = l.rank.ToString();
					left.title.Init(l.title1, l.title2);
					left.icon.profile = CharacterIconBase.PROFILE.TAP;
					left.icon.userID = l.uid.ToString();

					right.icon.Init(r, asset);
					right.name.text = r.name;
					right.rank.text = r.rank.ToString();
					right.title.Init(r.title1, r.title2);
					right.icon.profile = CharacterIconBase.PROFILE.TAP;
					right.icon.userID = r.uid.ToString();


					// A non-zero win marks the left user as winner and masks the right; zero
					// reverses this.
					if (_data.win != 0)
					{
						left.status = 1;
						right.status = 2;
					}
					else
					{
						left.status = 2;
						right.status = 1;
					}

					roundLabel.text = Localization.Format("TNMT_BATTLE_COUNT_FORMAT", _data.battle_no);
					pointLabel.text = string.Format("{0}BP", _data.score);
					timeLabel.text = Commons.Util.GetPastString(_data.rectime);
				}
				else
				{
					container.gameObject.SetActive(false);
				}
			}
		}
	}
}
