/*
 * Displays one guild search result row. Init copies a GuildData.SearchList into the labels and the
 * master's icon and keeps the data in _data, which tap handlers read.
 */
using UnityEngine;

public class GuildSearchList : MonoBehaviour
{
    public delegate void OnClickCallback(GuildSearchList guild) ;
    public OnClickCallback onClick ;
	[SerializeField] private	UILabel			_guild_name ;				// ÉMÉãÉhñº
	[SerializeField] private	UILabel			_average_rank ;				// ïΩãœÉâÉìÉN
	[SerializeField] private	UILabel			_policy ;					// ìäïFï˚êj
	[SerializeField] private	UILabel			_master_name ;				// ÉMÉãÉhÉ}ÉXÉ^Å[ñº
	[SerializeField] private	UILabel			_level;					    // ÉMÉãÉhÉäÅ[É_Å[Lv
    public CharacterIconBase    charIcon;
    public GuildData.SearchList _data;

    public void Init(BonusData.Loaders loaders, GuildData.SearchList data)
    {
        _data               = data;
        charIcon.Init(_data.guildMaster, loaders.iconAsset, null);
        _guild_name.text    = _data.guildName;
        _average_rank.text  = _data.averageLevel.ToString();
        _policy.text        = _data.policy.GetPolicyTensText();
        _master_name.text   = _data.guildMaster.userName;
        _level.text         = _data.guildLevel;
    }

    /// <summary>
    /// Calls onClick with this row when a handler is set; with no handler the click does nothing.
    /// </summary>
    void OnClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    /// <summary>
    /// Each time the row is enabled, its scale is reset to one, and the icon's local scale, read
    /// beforehand, is written back afterwards.
    /// </summary>
    public void OnEnable()
    {
        Vector3 localScale  = charIcon.transform.localScale;
        this.transform.localScale = Vector3.one;
        charIcon.transform.localScale = localScale;
    }
}
