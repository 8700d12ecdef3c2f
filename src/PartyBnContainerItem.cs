/*
 * Shows one character slot with a status label. setup turns the slot on only for non-null data,
 * draws its icon and looks up the master record by mid. changeStatus then cycles the label through
 * level, attack, defense, HP, agility, skill slots, name and rarity in enum order, wrapping after
 * rarity.
 */
using UnityEngine;

public class PartyBnContainerItem : MonoBehaviour
{
    #region CONST

    /// <summary>
    /// Member order sets the display cycle; MAX is only the wrap bound and is never shown.
    /// </summary>
    private enum STATUS_VIEWTYPE{
        LV = 0,
        ATK,
        DEF,
        HP,
        SPD,
        SLOTNUM,
        NAME,
        RARE,
        MAX
    }
    #endregion

    #region Serialize

    [SerializeField]
    CharacterIconBase chara;

    [SerializeField]
    UILabel label;

    #endregion

    #region Members

    /// <summary>
    /// Index into STATUS_VIEWTYPE. setup does not reset it, so a new character keeps the view that
    /// is currently selected.
    /// </summary>
    int type = 0;
    PartyData.Char character = null;
    MasterData.Character cmaster = null;

    #endregion

    public void setup(PartyData.Char data, CharacterIconAsset asset)
    {
        character = data;
        base.gameObject.SetActive(data != null);
        if (data == null)
            return;
        CharacterIconBase.Data cdata = new CharacterIconBase.Data()
        {
            mid = data.mid,
            cid = data.cid,
            attr = data.attr,
            rare = data.rare,
            awake = data.cawake,
        };
        chara.Init(cdata,asset, null);
        cmaster = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
        // false redraws the current view without advancing it.
        changeStatus(false);
    }

    /// <summary>
    /// ステータス変更
    /// </summary>
    public void changeStatus(bool isChange = true)
    {
        if (isChange)
        {
            type++;
            // Example: from RARE (7), type becomes 8, which equals MAX, so it wraps to 0 (LV).
            if (type >= (int)STATUS_VIEWTYPE.MAX)
                type = 0;
        }

        // Parsing the number's text yields the member with that value; the wrap above keeps type
        // within 0 to 7.
        STATUS_VIEWTYPE currentTYPE = (STATUS_VIEWTYPE)System.Enum.Parse(typeof(STATUS_VIEWTYPE),type.ToString());

        switch (currentTYPE)
        {
            case STATUS_VIEWTYPE.LV:
                // The value is wrapped in NGUI colour markup after the localized caption, e.g. the
                // level shows as current/max; a null character shows an empty label.
                label.text = character != null ? Localization.Get("CMN_LV") + string.Format(" [000000FF]{0}/{1}[-]", character.level, character.levelmax) : string.Empty;
                break;
            case STATUS_VIEWTYPE.ATK:
                label.text = character != null ? Localization.Get("CMN_ATK") + string.Format(" [000000FF]{0}[-]", character.offense) : string.Empty;
                break;
            case STATUS_VIEWTYPE.DEF:
                label.text = character != null ? Localization.Get("CMN_DEF") + string.Format(" [000000FF]{0}[-]", character.defense) : string.Empty;
                break;
            case STATUS_VIEWTYPE.HP:
                label.text = character != null ? Localization.Get("CMN_HP") + string.Format(" [000000FF]{0}[-]" , character.hp) : string.Empty;
                break;
            case STATUS_VIEWTYPE.SPD:
                label.text = character != null ? Localization.Get("CMN_AGI") + string.Format(" [000000FF]{0}[-]", character.agility) : string.Empty;
                break;
            case STATUS_VIEWTYPE.SLOTNUM:
                label.text = character != null ? Localization.Get("CMN_SLOT_COUNT") + string.Format(" [000000FF]{0}[-]", character.skslot) : string.Empty;
                break;
            case STATUS_VIEWTYPE.NAME:
                // This case uses the master record, looked up by mid in setup, not the
                // per-character values.
                label.text = cmaster != null ? string.Format("[000000FF]{0}[-]", cmaster.name) : string.Empty;
                break;
            case STATUS_VIEWTYPE.RARE:
                label.text = character != null ? string.Format("[000000FF]{0}[-]", CommonAtlasSprite.CharRarityName(character.rare)) : string.Empty;
                break;
        }
    }
}
