/*
 * Drives one interactive, animated skill or ability slot in a composition result. Assigning data
 * redraws the slot for the configured type and sets the salvage-select mask from the entry's
 * isSalvage when the slot is selectable. It then either plays the reveal animation, clearing the
 * entry's anim flag so it plays only once, or goes straight to OnAnimationFinished. That method
 * shows the tap button only when useButton is set and the entry had a master, then raises
 * onAnimFinish. OnClickSelect reports the entry's master and, when selectable, toggles the entry's
 * isSalvage. isLock and isSelectable are read by the data setter, so they take effect only if set
 * before it.
 */
using UnityEngine;

public class CompositionResultSkillItem : MonoBehaviour {
    /// <summary>
    /// The item passes itself, so one handler can serve many slots.
    /// </summary>
    public delegate void OnCallback(CompositionResultSkillItem item);
    public OnCallback onClick;
    /// <summary>
    /// Raised at the end of OnAnimationFinished, whether the animation played or was skipped.
    /// </summary>
    public OnCallback onAnimFinish;
    [SerializeField]
    public Composition.TYPE  type = Composition.TYPE.SKILL;

    [SerializeField]
    private UISprite      baseSprite;
    [SerializeField]
    private UISprite      plateSprite;
    [SerializeField]
    private UISprite      rareSprite;
    [SerializeField]
    private UISprite      lockSprite;
    [SerializeField]
    private UISprite      markSprite;

    [SerializeField]
    private UILabel     nameLabel;

    [SerializeField]
    private Commons.LongTap     button;

    [SerializeField]
    private UIAnimation anim;
    [SerializeField]
    private UISprite    glowSprite1;
    [SerializeField]
    private UISprite    glowSprite2;
    [SerializeField]
    private UISprite    flashSprite1;
    [SerializeField]
    private UISprite    flashSprite2;
    [SerializeField]
    private UISprite    squareSprite;
    [SerializeField]
    private GameObject  flashPanel;
    [SerializeField]
    private GameObject  glowPanel;
    [SerializeField]
    private GameObject  squarePanel;

    /// <summary>
    /// Read only when data is null or has no master, to choose the locked plate over the empty one.
    /// </summary>
    public bool isLock {get;set;}
    /// <summary>
    /// Combined with enableButton in OnAnimationFinished, so setting this false keeps the button
    /// hidden even for filled slots.
    /// </summary>
    public bool useButton = true;

    /// <summary>
    /// Cleared at the start of each data assignment and set true only when the entry has a master.
    /// </summary>
    private bool enableButton;

    public bool enableBackground {set {baseSprite.gameObject.SetActive(value);}}

    public void OnPressButton()
    {
        if(onClick != null)
        {
            onClick(this);
        }
    }

	public void OnAnimationFinished()
    {
        // The button is hidden during the data setter and shown here only if both flags allow it.
        button.gameObject.SetActive(useButton && enableButton);
        if(onAnimFinish != null)
        {
            onAnimFinish(this);
        }
    }

    /// <summary>
    /// Halts the animation, returns the base and plate sprites to their origin with no rotation,
    /// and hides the three effect panels. It does not call OnAnimationFinished, so the button state
    /// is left as it was and onAnimFinish is not raised.
    /// </summary>
    public void Stop()
    {
        anim.Stop();
        baseSprite.transform.localPosition = Vector3.zero;
        baseSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        plateSprite.transform.localPosition = Vector3.zero;
        plateSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        flashPanel.SetActive(false);
        glowPanel.SetActive(false);
        squarePanel.SetActive(false);
    }
    
    /// <summary>
    /// Holds the caller's entry object itself, so the writes to anim and isSalvage below change
    /// that shared entry.
    /// </summary>
    private CompositionData.CompositionExecute.Skill_and_New    _data;

    public CompositionData.CompositionExecute.Skill_and_New data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;

            if(isSelectable)
            {
                // A selectable slot restores the mask from the entry's saved isSalvage; a
                // non-selectable slot always starts unselected.
                isSelecting = _data != null && _data.isSalvage;
            }
            else
            {
                isSelecting = false;
            }
            selectingMask.gameObject.SetActive(isSelecting);

            enableButton = false;
            if(type == Composition.TYPE.ABILITY)
            {
                glowSprite1.spriteName = "abi_set03";
                glowSprite2.spriteName = "abi_set03";
                flashSprite1.spriteName = "abi_set02";
                flashSprite2.spriteName = "abi_set02";
                squareSprite.spriteName = "abi_set01";

                lockSprite.gameObject.SetActive(false);
                // Hidden here and re-shown, if allowed, only when OnAnimationFinished runs.
                button.gameObject.SetActive(false);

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

                    // Activated first and hidden again by the default case; on that path the
                    // previous sprite name is left on the hidden mark.
                    markSprite.gameObject.SetActive(true);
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
                            markSprite.gameObject.SetActive(false);
                            break;
                    }

                    enableButton = true;
                    // The flag is cleared before Play, so assigning the same entry again skips the
                    // animation and finishes immediately.
                    if(_data.anim)
                    {
                        _data.anim = false;
                        anim.Play(true);
                    }
                    else
                    {
                        OnAnimationFinished();
                    }
                }
                else
                {
                    // In the ability branch a locked slot changes only the base sprite; the lock
                    // sprite stays hidden.
                    if(isLock)
                    {
                        baseSprite.spriteName = "ability_lockability_l";
                        baseSprite.MakePixelPerfect();

                        rareSprite.gameObject.SetActive(false);
                        plateSprite.gameObject.SetActive(false);
                        markSprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        baseSprite.spriteName = "ability_noability_l";
                        baseSprite.MakePixelPerfect();

                        rareSprite.gameObject.SetActive(false);
                        plateSprite.gameObject.SetActive(false);
                        markSprite.gameObject.SetActive(false);
                    }
                    // Without an entry the button stays hidden, but onAnimFinish still fires so
                    // callers waiting on every slot are notified.
                    enableButton = false;
                    OnAnimationFinished();
                }
            }
            else
            {
                glowSprite1.spriteName = "skill_set03";
                glowSprite2.spriteName = "skill_set03";
                flashSprite1.spriteName = "skill_set02";
                flashSprite2.spriteName = "skill_set02";
                squareSprite.spriteName = "skill_set01";

                button.gameObject.SetActive(false);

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

                    markSprite.gameObject.SetActive(true);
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
                            markSprite.gameObject.SetActive(false);
                            break;
                    }

                    lockSprite.gameObject.SetActive(false);

                    enableButton = true;
                    if(_data.anim)
                    {
                        _data.anim = false;
                        anim.Play(true);
                    }
                    else
                    {
                        OnAnimationFinished();
                    }
                }
                else
                {
                    // A locked skill slot uses the lock plate and also shows the separate lock
                    // sprite.
                    if(isLock)
                    {
                        baseSprite.spriteName = "skill_lockplate_l";
                        baseSprite.MakePixelPerfect();

                        rareSprite.gameObject.SetActive(false);
                        plateSprite.gameObject.SetActive(false);
                        markSprite.gameObject.SetActive(false);
                        lockSprite.gameObject.SetActive(true);
                    }
                    else
                    {
                        baseSprite.spriteName = "skill_brankplate_l";
                        baseSprite.MakePixelPerfect();

                        rareSprite.gameObject.SetActive(false);
                        plateSprite.gameObject.SetActive(false);
                        lockSprite.gameObject.SetActive(false);
                        markSprite.gameObject.SetActive(false);
                    }
                    enableButton = false;
                    OnAnimationFinished();
                }
            }
        }
    }


    [SerializeField] private UISprite           selectingMask;
    [SerializeField] private Commons.LongTap    selectLongTap;
    
    private bool    _isSelectable;
    public  bool    isSelectable   
    { 
        get
        {
            return _isSelectable;
        }
        set
        {
            _isSelectable = value;

            // Only acts when data is already set. It enables the long tap and sets the mask
            // sprite, the plain one for SKILL and the _abi variant for any other type, whatever
            // value is assigned.
            if(_data != null)
            {
                selectLongTap.isEnabled = true;
                selectingMask.spriteName = type == Composition.TYPE.SKILL ? "evo_eff_plate_select" : "evo_eff_plate_select_abi";
                selectingMask.MakePixelPerfect();
            }
        }
    }

    private bool    isSelecting;

    internal System.Action<MasterData.Skill> onClickThis;

    public void OnClickSelect()
    {
        // Fires even when the slot is not selectable, so onClickThis can react to any tap on a
        // filled slot.
        if(onClickThis != null && _data != null)
        {
            onClickThis(_data.master);
        }

        if(!isSelectable)
            return;

        // Example: with isSalvage false, one click sets isSelecting and the entry's isSalvage to
        // true and shows the mask; a second click reverses both.
        isSelecting = !isSelecting;

        if(_data != null)
        {
            _data.isSalvage = isSelecting;
        }
        
        selectingMask.gameObject.SetActive(isSelecting);
        selectingMask.MakePixelPerfect();
    }
    
}
