/*
 * Shows one party character's icon and a single status line. The line cycles through level,
 * attack, defense, HP, speed, skill slot count, name and rarity. setup stores the character and
 * its master record and draws the current view. Each later changeStatus call moves to the next
 * view and wraps around after rarity.
 */
using UnityEngine;

public class PlatoonContainerItem : MonoBehaviour
{
    [SerializeField] CharacterIconBase chara;
    [SerializeField] UILabel label;

    QuestData.Char character;
    MasterData.Character cmaster;
    int type;

    enum STATUS_VIEWTYPE
    {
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

    public void setup(QuestData.Char data, CharacterIconAsset asset)
    {
        character = data;
        
        // A null character hides the row and returns before the icon and master record are
        // touched, so later changeStatus calls see a null character and blank the label.
        gameObject.SetActive(data != null);

        if (data == null)
            return;

        chara.Init(data, asset, null);

        cmaster = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);

        // Passing false redraws the current view without advancing, so a row keeps its chosen view
        // across setup calls.
        changeStatus(false);
    }

    public void changeStatus(bool isChange = true)
    {
        if (isChange)
        {
            // After RARE (7), the next step reaches MAX (8) and resets to LV (0).
            type++;
            if (type >= (int)STATUS_VIEWTYPE.MAX)
                type = 0;
        }

        if (character == null || cmaster == null)
        {
            label.text = string.Empty;
            return;
        }

        // The number is turned into its digit string and parsed back into the enum, for example 3
        // into HP.
        var view = (STATUS_VIEWTYPE)System.Enum.Parse(typeof(STATUS_VIEWTYPE), type.ToString());

        switch (view)
        {
            case STATUS_VIEWTYPE.LV: label.text = string.Format(Localization.Get("CMN_LV") + " [000000FF]{0}/{1}[-]", character.level, character.levelmax); break;
            case STATUS_VIEWTYPE.ATK: label.text = string.Format(Localization.Get("CMN_ATK") + " [000000FF]{0}[-]", character.atk); break;
            case STATUS_VIEWTYPE.DEF: label.text = string.Format(Localization.Get("CMN_DEF") + " [000000FF]{0}[-]", character.def); break;
            case STATUS_VIEWTYPE.HP: label.text = string.Format(Localization.Get("CMN_HP") + " [000000FF]{0}[-]", character.hp); break;
            case STATUS_VIEWTYPE.SPD: label.text = string.Format(Localization.Get("CMN_AGI") + " [000000FF]{0}[-]", character.agi); break;
            case STATUS_VIEWTYPE.SLOTNUM : label.text = string.Format(Localization.Get("CMN_SLOT_COUNT")+ " [000000FF]{0}[-]", character.skslot); break;
            case STATUS_VIEWTYPE.NAME: label.text = string.Format("[000000FF]{0}[-]", cmaster.name); break;
		    case STATUS_VIEWTYPE.RARE: label.text = string.Format("[000000FF]{0}[-]", CommonAtlasSprite.CharRarityName(character.rare)); break;
        }
    }
}
