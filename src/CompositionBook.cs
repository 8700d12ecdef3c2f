/*
 * Shows one skill book as a list cell in the composition screen and lets the player pick how many
 * copies to use. Init fills the character icon, rarity, attribute, coloured name and description
 * from data.skill, and routes the icon's click and long click to the book's own callbacks. The
 * plus and minus buttons never change data.select themselves: OnPressButton only reports a
 * direction of +1 or -1 to onClickCallback, then runs onSelect and redraws. UpdateCounter is the
 * one place where the count label, its colour, the selection sprite and the button state are
 * worked out from data. Redraw runs Init again only while data.dirty is set, and then clears the
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionBook : MonoBehaviour, IconInterface
{
	public CharacterIcon cicon 		= null;
	public UISprite		rareSprite	= null;
	public UISprite attrSprite      = null;
	public UISprite		typeSprite	= null;
	public UILabel		nameLabel	= null;
	public UILabel		descLabel	= null;
	public UILabel		countLabel	= null;

	public UISprite selectSprite    = null;

	public bool			numOnly		= false;

	public	List<Commons.LongTap>	buttons				= new List<Commons.LongTap>();

	[HideInInspector]
	public	int			select				= 0;
	public	OnClickButtonCallback	onClickCallback		= null;
    public  OnClickCallback onClickLongCallback = null;
	public	OnClickCallback	onClickIconCallback	= null;
	[HideInInspector]
	public	List<EventDelegate>	onSelect		= new List<EventDelegate>();

	public delegate void OnClickButtonCallback (CompositionBook book, int num);
	public delegate void OnClickCallback (CompositionBook book);

	public CompositionData.SkillBook	data		= null;

    private bool pressed = false;
    private float lastTime;
    float duration = 0.5f;
    int marginIconHeight = 5;


    public void Init(CompositionData.SkillBook data = null, CharacterIconAsset asset = null)
	{
		this.data		= data;

		CharacterIcon.Data	charData = new CharacterIcon.Data(data);
		// The icon's own selection number is forced to 0, because this cell shows its selection
		// through countLabel and selectSprite.
		charData.select	= 0;

		cicon.Init(charData, asset);
		cicon.onClickCallback		= OnIconClick;
		cicon.onClickLongCallback	= OnIconClickLong;

		if (data.skill != null)
		{
			rareSprite.spriteName		= CommonAtlasSprite.SkillRareSpriteName(data.skill.rare);
            attrSprite.spriteName       = CommonAtlasSprite.GetAttrMarkSpriteName(data.skill.attr);
			CommonAtlasSprite.AttrInfo attr = CommonAtlasSprite.GetAttrInfo(data.skill.attr);
			// Each of r, g and b is written as two lowercase hex digits inside NGUI's
			// [rrggbb]...[-] colour tags, so components 255, 0, 16 become "ff0010". The outer
			// brackets from "[[" and "]]" stay as literal brackets around the coloured attribute
			// name.
			nameLabel.text				= string.Format("{0} [[{1}]{2}[-]]",
				data.skill.name, string.Format("{0:x2}{1:x2}{2:x2}", attr.col.r, attr.col.g, attr.col.b),
				attr.name.ToString());
			descLabel.text				= data.skill.info;
			// MakePixelPerfect resizes the widget to the size of the sprite that was just chosen,
			// so the ability and skill headers each keep their own proportions.
			typeSprite.spriteName		= data.type == CompositionData.BOOKTYPE.ABILITY ? "common_ability_info_name" : "common_skill_info_name";
			typeSprite.MakePixelPerfect();
		}

		// In count-only mode the plus and minus buttons are hidden, and the cell shows only the
		// number owned.
		if (numOnly)
		{
			foreach (var lb in buttons)
				lb.gameObject.SetActive(false);
		}

		UpdateCounter();

		cicon.onSelect	= onSelect;
	}

	public void	OnPressButton (GameObject go)
	{
		int	dir	= 0;
		// Plus is allowed only while select < num, and minus only while select > 0. For example,
		// with select 3 and num 3, a press on plus leaves dir at 0.
		if (go.name == "plus")
		{
			if (data.select < data.num)
				dir	= 1;
		}
		else if (go.name == "minus")
		{
			if (data.select > 0)
				dir	= -1;
		}

		// A press that is not allowed, or a button with any other name, does nothing: no callback,
		// no onSelect, no redraw.
		if (dir == 0)
			return;

		if (onClickCallback != null)
			onClickCallback(this, dir);

		// onSelect runs after onClickCallback, so its listeners see the value the callback has
		// already set.
		EventDelegate.Execute(onSelect);

		UpdateCounter();
	}

	private void UpdateCounter ()
	{
		if (numOnly)
		{
			countLabel.text	= Localization.Format("CMN_ITEM_UNIT_FORMAT", data.num);
		}
		else
		{
			// For example, select 2 of num 5 shows "2/5".
			countLabel.text	= string.Format("{0}/{1}", data.select, data.num);
		}

		// Any positive selection turns the count yellow and shows the selection sprite. Zero puts
		// both back.
		if (data.select > 0)
		{
			countLabel.color	= Color.yellow;
			selectSprite.gameObject.SetActive(true);
		}
		else
		{
			countLabel.color	= Color.white;
			selectSprite.gameObject.SetActive(false);
		}

		// The buttons can be used only while data.flock is 0. This is checked again on every
		// counter update.
		foreach (var lb in buttons)
			lb.isEnabled	= (data.flock == 0);
	}

	//================================================
	// IconInterface
	//================================================
	public void SelectMark (int number)
	{
	}

	public void SelectMark (int number, bool flash, float time = 1.0f)
	{
	}

	/// <summary>
	/// Unlike the button path, this resets data.select directly and redraws at once.
	/// </summary>
	public void DeselectMark ()
	{
		data.select	= 0;
		UpdateCounter();
	}

	public void Renumber (int number)
	{
	}

	public bool IsSelected ()
	{
		return (data.select > 0);
	}

	public void StopFlash ()
	{
		cicon.StopFlash();
	}

	public void LockMark (bool on)
	{
		cicon.LockMark(on);
	}

	public void SetDisable (bool disable)
	{
		cicon.SetDisable(disable);
	}

	public bool IsDisable ()
	{
		return cicon.IsDisable();
	}
	//================================================


	public void Redraw ()
	{
		if (data != null && data.dirty)
		{
			Init(data, cicon.GetIconAsset());
			data.dirty	= false;
		}
	}

	/// <summary>
	/// A positive selection goes to SelectMark, which changes nothing in this class. Only a zero
	/// selection leads to a redraw, through DeselectMark.
	/// </summary>
	public void ReSelect()
	{
		if (data.select > 0)
			SelectMark(data.select);
		else
			DeselectMark();
	}

	private void OnClick ()
	{
	}

	private void OnIconClick (CharacterIcon icon)
	{
		if (onClickIconCallback != null)
			onClickIconCallback(this);
	}

	private void OnIconClickLong (CharacterIcon icon)
	{
        if (onClickLongCallback != null)
            onClickLongCallback(this);
    }

	private void OnClickLong ()
	{
    }

    public void OnFinishedNameAlpha()
    {
        cicon.OnFinishedNameAlpha();
    }

    /// <summary>
    /// NGUI sends this on press and release. The press start time is saved for the long-press check
    /// in Update.
    /// </summary>
    private void OnPress(bool isDown)
    {
        pressed = isDown;
        if (isDown) { lastTime = Time.time; }
    }

    /// <summary>
    /// Once a press has been held longer than duration (0.5 s), OnClickLong fires a single time.
    /// pressed is cleared so it does not fire again until the next press.
    /// </summary>
    void Update()
    {
        if (pressed && Time.time - lastTime > duration)
        {
            pressed = false;
            OnClickLong();
        }
    }

    //継承クラスで表示切替の為にこのメソッドを用意
    public void DisableCollider()
    {
        cicon.enbableCollider = false;
    }
}
