/*
 * Shows one row of the colosseum battle history: two users side by side, win/lose marks, damage,
 * turn count, how long ago the battle was, and the tower or shinou marker. Assigning `data` fills
 * the whole row, and a null or spacer entry hides it. `type` and `asset` are read during that
 * assignment, so they need to be set before `data`.
 */
using System;
using UnityEngine;

using Commons;

public class ColosseumHistoryItem : MonoBehaviour
{
    /// <summary>
    /// Widgets for one side of a history row; the row has a left and a right instance.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public CharacterIconBase icon;

        public UILabel name;

        public UILabel rank;

        [SerializeField]
        internal UserTitlePrefab titlePrefab;

        public TweenAlpha lights;

        public UISprite win;

        public GameObject mask;

        /// <summary>
        /// 1 marks a winner: the glow replays with a random 1.2–2 second duration so rows do not
        /// pulse together, and the win sprite shows. 2 marks a loser with the mask. Any other value
        /// clears all three.
        /// </summary>
        public int status
        {
            set
            {
                if (value == 1)
                {
                    lights.gameObject.SetActive(true);
                    lights.duration = UnityEngine.Random.Range(1.2f, 2f);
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

    public delegate void OnClick(ColosseumHistoryItem item);

    [SerializeField]
    private GameObject container;

    [SerializeField]
    private UserInfo left;

    [SerializeField]
    private UserInfo right;

    [SerializeField]
    private UILabel buttonLabel;

    [SerializeField]
    private UILabel groupLabel;

    [SerializeField]
    private UILabel damageLabel;

    [SerializeField]
    private UILabel countLabel;

    [SerializeField]
    private UILabel timeLabel;

    [SerializeField]
    private UISprite towerSprite;

    [SerializeField]
    private UISprite pickupSprite;

    [SerializeField]
    private LongTap button;

    [SerializeField]
    private UISprite shinouSprite;

    [HideInInspector]
    public ColosseumBattleList.TYPE _type;
    public ColosseumBattleList.TYPE type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            // The MOVIE type labels the button "play"; every other type labels it "replay".
            this.buttonLabel.text = Localization.Get((_type == ColosseumBattleList.TYPE.MOVIE) ? "BTL_PLAY" : "BTL_REPLAY");
        }
    }

    [HideInInspector]
    public CharacterIconAsset asset;

    public OnClick onClick;

    private ColosseumData.HistoryData _data;

    public void OnPressButton()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public ColosseumData.HistoryData data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
            // Spacer entries keep their slot in the list but show nothing.
            if (_data != null && !_data.spacer)
            {
                container.gameObject.SetActive(true);

                left.icon.Init(_data.left, asset);
                // In BATTLE lists the left side is labelled with the localized word for the player
                // instead of a name.
                left.name.text = (_type == ColosseumBattleList.TYPE.BATTLE) ? Localization.Get("CMN_MYSELF") : _data.left.name;
                left.rank.text = _data.left.rank.ToString();
                left.titlePrefab.Init(_data.left.title1, _data.left.title2);
                left.icon.profile = CharacterIconBase.PROFILE.TAP;
                left.icon.userID = _data.left.uid.ToString();

                right.icon.Init(_data.right, asset);
                right.name.text = _data.right.name;
                right.rank.text = _data.right.rank.ToString();
                right.titlePrefab.Init(_data.right.title1, _data.right.title2);
                right.icon.profile = CharacterIconBase.PROFILE.TAP;
                right.icon.userID = _data.right.uid.ToString();

                if (_type == ColosseumBattleList.TYPE.BATTLE)
                {
                    // Any nonzero `win` means the left side won and the right side lost; 0 means
                    // the reverse.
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
                    pickupSprite.gameObject.SetActive(false);
                }
                else
                {
                    // Non-battle lists show no win or lose marks, only the pickup marker when
                    // `pickup` is nonzero.
                    left.status = 0;
                    right.status = 0;
                    pickupSprite.gameObject.SetActive(_data.pickup != 0);
                }
                damageLabel.text = _data.total_damage.ToString();
                countLabel.text = _data.total_turn.ToString();

                // `rectime` is taken as minutes. For 1500: 1500/1440 gives 1 day, 60/60 gives 1
                // hour, and 1500%60 gives 0 minutes, so the text reads one day, one hour, then the
                // "before" suffix.
                var day = (_data.rectime / (24 * 60));
                var hour = ((_data.rectime % (24 * 60)) / 60);
                var min = (_data.rectime % 60);

                var str = string.Empty;
                // Zero units are left out, so a `rectime` of 0 leaves only the "before" suffix.
                if (day > 0)
                {
                    str += Localization.Format("CMN_DAYS_UNIT_FORMAT", day);
                }
                if (hour > 0)
                {
                    str += Localization.Format("CMN_HOURS_UNIT_FORMAT", hour);
                }
                if (min > 0)
                {
                    str += Localization.Format("CMN_MINUTES_UNIT_FORMAT", min);
                }
                str += Localization.Get("CMN_TIME_BEFORE");

                timeLabel.text = str;

				// In shinou mode the shinou marker replaces the tower plate and group label.
				if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
				{
                    shinouSprite.gameObject.SetActive(true);
                    towerSprite.gameObject.SetActive(false);
                    groupLabel.gameObject.SetActive(false);
				}
				else
				{
                    shinouSprite.gameObject.SetActive(false);
                    towerSprite.gameObject.SetActive(true);
                    groupLabel.gameObject.SetActive(true);
										
					towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(_data.group_name);
					groupLabel.text = Localization.Get("CMN_GROUP") + _data.group_name;
				}
			}
			else
			{
                container.gameObject.SetActive(false);
			}
		}
	}
}
