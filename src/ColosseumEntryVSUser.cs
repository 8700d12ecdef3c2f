/*
 * One opponent entry in the colosseum selection list. It shows the user's titles, name, power,
 * rank, friend heart and leader icon, and forwards taps on the icon and the action button to
 * callbacks set by the owning screen. The owner opens or closes the button panel through
 * `enableButton`.
 */
using UnityEngine;
using Commons;

public class ColosseumEntryVSUser : MonoBehaviour
{
    /// <summary>
    /// All three callbacks receive this entry, so the owner can read `Data` from it.
    /// </summary>
    public delegate void OnClickCallback(ColosseumEntryVSUser user);

    public OnClickCallback onClick;

    public OnClickCallback onIconClick;

    public OnClickCallback onIconLongClick;

    [SerializeField]
    private CharacterIconBase icon;

    [SerializeField]
    private UserTitlePrefab titlePrefab;

    [SerializeField]
    private UILabel userName;

    [SerializeField]
    private UILabel userBpt;

    [SerializeField]
    private UILabel userRank;

    [SerializeField]
    private UISprite heart;

    [SerializeField]
    private GameObject buttonPanel;

    [SerializeField]
    private Commons.LongTap button;

    /// <summary>
    /// Public so the list screen can scale the visible content without changing the entry's own
    /// transform.
    /// </summary>
    [SerializeField]
    public UIWidget container;

    private ColosseumData.User _data;
    public ColosseumData.User Data
    {
        get
        {
            return _data;
        }
    }

    public void Init(CharacterIconAsset iconAsset, ColosseumData.User data)
    {
        _data = data;
        titlePrefab.Init(data.title1, data.title2);
        userName.text = data.name;
        userBpt.text = data.bpt.ToString();
        userRank.text = data.rank.ToString();

        // 1 shows the light heart and 2 the full heart; any other value clears the sprite, so no
        // heart is shown.
        switch (data.friend)
        {
            case 1:
                heart.spriteName = "user_data_friend_on_light";
                break;
            case 2:
                heart.spriteName = "user_data_friend_on";
                break;
            default:
                heart.spriteName = null;
                break;
        }

        // The icon callbacks are set again on each `Init`, so a reused entry always forwards to
        // this instance.
        icon.Init(data, iconAsset);
        icon.onClickCallback = OnIconTap;
        icon.onLongClickCallback = OnIconLongTap;
    }

    /// <summary>
    /// Converts battle user info into a `ColosseumData.User` so both sources share one display
    /// path. uid, rank and bpt arrive as strings and are parsed, so a non-numeric value throws.
    /// </summary>
    internal void Init(CharacterIconAsset iconAsset, BattleData.UserInfo enemyData)
    {
        Init(iconAsset, new ColosseumData.User()
        {
            uid = long.Parse(enemyData.uid),
            name = enemyData.name,
            rank = int.Parse(enemyData.rank),
            title1 = enemyData.title1,
            title2 = enemyData.title2,
            friend = enemyData.friend,
            mid = enemyData.leader_data.mid,
            awake = enemyData.leader_data.awake,
            rare = enemyData.leader_data.rare,
            attr = enemyData.leader_data.attr,
            bpt = int.Parse(enemyData.bpt)
        });
    }

    /// <summary>
    /// Setting true shows the panel and replays its tweens from the start only if it was hidden, so
    /// repeated sets do not restart the animation. Setting false only hides a visible panel.
    /// </summary>
    public bool enableButton
    {
        set
        {
            if (value == true)
            {
                if (!buttonPanel.gameObject.activeSelf)
                {
                    buttonPanel.gameObject.SetActive(true);
                    foreach (var t in buttonPanel.GetComponents<UITweener>())
                    {
                        t.ResetToBeginning();
                        t.PlayForward();
                    }
                }
            }
            else
            {
                if (buttonPanel.gameObject.activeSelf)
                {
                    buttonPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnIconTap(CharacterIconBase icon)
    {
        if (onIconClick != null)
        {
            onIconClick(this);
        }
    }

    public void OnIconLongTap(CharacterIconBase icon)
    {
        if (onIconLongClick != null)
        {
            onIconLongClick(this);
        }
    }

    public void OnButtonClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void SelectMark()
    {
        icon.SelectMark(0, true, 0f);
    }

    public void ResetSelect()
    {
        icon.ResetSelect(false);
    }

    public string GetUserTitle()
    {
        return titlePrefab.GetTitleText();
    }
}
