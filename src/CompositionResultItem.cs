/*
 * Draws one skill or ability slot of a composition result from a master entry or an
 * executed-composition entry, and keeps no reference to what it is given. Both setters branch on
 * the serialized type. ABILITY uses the ability base and ability plate, and every other value uses
 * the blank skill plate and skill plate. The data setter also picks a mark icon from the entry's
 * type code, while master always hides the mark. A null input hides the rare, plate and mark
 * sprites but leaves the name label's previous text in place.
 */
using UnityEngine;

public class CompositionResultItem : MonoBehaviour {

    [SerializeField]
    private UISprite		baseSprite;
    [SerializeField]
    private UISprite		plateSprite;
    [SerializeField]
    private UISprite		rareSprite;
    [SerializeField]
    private UISprite		lockSprite;
    [SerializeField]
    private UISprite		markSprite;

    [SerializeField]
    private UILabel			nameLabel;

    [SerializeField]
    private Composition.TYPE  type = Composition.TYPE.SKILL;

    /// <summary>
    /// Write-only: each assignment redraws the slot from scratch and no getter exists, so callers
    /// cannot read back which entry is shown.
    /// </summary>
    public MasterData.Skill master
    {
        set
        {
            if(type == Composition.TYPE.ABILITY)
            {
                if(value != null)
                {
                    baseSprite.spriteName = "ability_noability_l";
                    // MakePixelPerfect is called after each spriteName change so the widget takes
                    // the new sprite's native size.
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(true);
                    rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.rare, true);

                    plateSprite.gameObject.SetActive(true);
                    plateSprite.spriteName = CommonAtlasSprite.AbilityPlateName(value.attr, true);
                    plateSprite.MakePixelPerfect();

                    nameLabel.text = value.name;

                    markSprite.gameObject.SetActive(false);
                }
                else
                {
                    rareSprite.gameObject.SetActive(false);
                    plateSprite.gameObject.SetActive(false);
                    markSprite.gameObject.SetActive(false);
                }
                // The lock sprite is hidden on every path through this setter.
                lockSprite.gameObject.SetActive(false);
            }
            else
            {
                if(value != null)
                {
                    baseSprite.spriteName = "skill_brankplate_l";
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(true);
                    rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.rare, true);

                    plateSprite.gameObject.SetActive(true);
                    plateSprite.spriteName = CommonAtlasSprite.SkillPlateName(value.attr, true);
                    plateSprite.MakePixelPerfect();

                    nameLabel.text = value.name;

                    markSprite.gameObject.SetActive(false);
                }
                else
                {
                    baseSprite.spriteName = "skill_brankplate_l";
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(false);
                    plateSprite.gameObject.SetActive(false);
                    markSprite.gameObject.SetActive(false);
                }
                lockSprite.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same layout as master, but it reads everything through value.master, so both value and its
    /// master must be non-null to draw a filled slot.
    /// </summary>
    public CompositionData.CompositionExecute.Skill_and_New data
    {
        set
        {
            if(type == Composition.TYPE.ABILITY)
            {
                if(value != null && value.master != null)
                {
                    baseSprite.spriteName = "ability_noability_l";
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(true);
                    rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.master.rare, true);

                    plateSprite.gameObject.SetActive(true);
                    plateSprite.spriteName = CommonAtlasSprite.AbilityPlateName(value.master.attr, true);
                    plateSprite.MakePixelPerfect();

                    nameLabel.text = value.master.name;

                    // The type code selects the mark icon. For example, 2 selects the keishou
                    // icon, while 0 or 5 fall to default and clear the name.
                    switch(value.type)
                    {
                        case 1:
                            markSprite.spriteName = "party_st_icon_sinka_l";
                            break;

                        case 2:
                            markSprite.spriteName = "party_st_icon_keishou_l";
                            break;

                        case 3:
                            markSprite.spriteName = "party_st_icon_singi_l";
                            break;

                        case 4:
                            markSprite.spriteName = "party_st_icon_kyuukyoku_l";
                            break;

                        default:
                            markSprite.spriteName = string.Empty;
                            break;
                    }

                    // The mark is shown only when a name was assigned, so the empty default hides
                    // it and no icon is left over from an earlier entry.
                    if(!System.String.IsNullOrEmpty(markSprite.spriteName))
                    {
                        markSprite.gameObject.SetActive(true);
                        markSprite.MakePixelPerfect();
                    }
                    else
                    {
                        markSprite.gameObject.SetActive(false);
                    }
                }
                else
                {
                    rareSprite.gameObject.SetActive(false);
                    plateSprite.gameObject.SetActive(false);
                    markSprite.gameObject.SetActive(false);
                }
                lockSprite.gameObject.SetActive(false);

            }
            else
            {
                if(value != null && value.master != null)
                {
                    baseSprite.spriteName = "skill_brankplate_l";
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(true);
                    rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.master.rare, true);

                    plateSprite.gameObject.SetActive(true);
                    plateSprite.spriteName = CommonAtlasSprite.SkillPlateName(value.master.attr, true);
                    plateSprite.MakePixelPerfect();

                    nameLabel.text = value.master.name;

                    switch(value.type)
                    {
                        case 1:
                            markSprite.spriteName = "party_st_icon_sinka_l";
                            break;

                        case 2:
                            markSprite.spriteName = "party_st_icon_keishou_l";
                            break;

                        case 3:
                            markSprite.spriteName = "party_st_icon_singi_l";
                            break;

                        case 4:
                            markSprite.spriteName = "party_st_icon_kyuukyoku_l";
                            break;

                        default:
                            markSprite.spriteName = string.Empty;
                            break;
                    }

                    if(!System.String.IsNullOrEmpty(markSprite.spriteName))
                    {
                        markSprite.gameObject.SetActive(true);
                        markSprite.MakePixelPerfect();
                    }
                    else
                    {
                        markSprite.gameObject.SetActive(false);
                    }
                    // In the skill branch the lock sprite is hidden separately inside each
                    // sub-branch rather than once after them.
                    lockSprite.gameObject.SetActive(false);
                }
                else
                {
                    // A missing entry or master resets the base to the blank plate and hides every
                    // overlay; the name label keeps its old text.
                    baseSprite.spriteName = "skill_brankplate_l";
                    baseSprite.MakePixelPerfect();

                    rareSprite.gameObject.SetActive(false);
                    plateSprite.gameObject.SetActive(false);
                    lockSprite.gameObject.SetActive(false);
                    markSprite.gameObject.SetActive(false);
                }
            }
        }
    }
}
