/*
 * A toggleable row for one skill on the composition confirmation list. Data wraps a Skill_and_New:
 * it copies the master's id, attr, rare and name when a master exists, plus the check flag and the
 * acquire type. The check property sets the background sprite and the mask. disable clears the
 * background and hides the mask but keeps _check, so enabling again brings the earlier look back.
 * Init sets only the attribute, rarity and name, so check, type and disable must be set through
 * their properties.
 */
using UnityEngine;
using CompositionRecipe	= CompositionData.CompositionRecipes.Recipe;

public class CompositionCheckItem : MonoBehaviour
{
	public enum TYPE
	{
		NONE	= 0,
		ABILITY	= 1,
		SKILL	= 2,
	}

	public class Data
	{
		public int		id		= 0;
		public int		attr	= 0;
        public int      rare    = 0;
		public string	name	= null;
        public int      acquire = 0;

		public CompositionData.CompositionExecute.Skill_and_New skill_data;
		public TYPE		type	= TYPE.NONE;
		public bool		check	= false;

		public Data()
		{}
        public Data(CompositionData.CompositionExecute.Skill_and_New skill_data, TYPE type)
        {
            // Without a master, id, attr and rare stay 0 and name stays null.
            if (skill_data.master != null)
            {
                id = skill_data.master.id;
                attr = skill_data.master.attr;
                rare = skill_data.master.rare;
                name = skill_data.master.name;
            }
            check = skill_data.check;
            // acquire holds skill_data.type, which is separate from the TYPE given as the second
            // argument.
            acquire = skill_data.type;
            this.skill_data = skill_data;
            this.type = type;
        }
	}

	public delegate void OnValueChange (CompositionCheckItem item);

	[SerializeField]
	private UISprite		borderSprite	= null;
	[SerializeField]
	private UISprite		maskSprite		= null;
	[SerializeField]
	private UISprite		attrSprite		= null;
  [SerializeField]
  private UISprite    rareSprite    = null;
  [SerializeField]
	private UILabel			nameLabel		= null;
	[SerializeField]
	private UISprite		bgSprite		= null;
	[SerializeField]
	private UILabel			typeLabel		= null;

	public OnValueChange	onValueChange	= null;

	private	Data			_data			= null;
	private bool			_check			= false;
	private	bool			_disable		= false;

	//==========================================
	//props ( setter/getter )
	//==========================================
	public bool disable
    {
		get { return _disable; }
        set
        {
			_disable	= value;
            if (_disable)
            {
				bgSprite.spriteName			= null;
                maskSprite.gameObject.SetActive(false);
            }
            else
            {
				// Turning disable off sets check to the stored value again, so the setter rebuilds
				// the background and mask.
				check	= _check;
            }
        }	
	}

	/// <summary>
	/// Write-only, and it takes a plain int, so values past the enum work: 1 shows the evolve
	/// label, 2 the inherit label, 3 or 4 the acquire label, and anything else hides it. Each label
	/// has its own top and bottom gradient.
	/// </summary>
	public int type
	{
        set
        {
            switch (value)
            {
                case (int) CompositionCheckItem.TYPE.ABILITY:
					typeLabel.gameObject.SetActive(true);
                    typeLabel.text = Localization.Get("CMP_EVOLVE");//進化素材
                    typeLabel.gradientTop = new Color32(255, 0, 0, 255);
                    typeLabel.gradientBottom = new Color32(255, 200, 0, 255);
                    break;
                case (int) CompositionCheckItem.TYPE.SKILL:
					typeLabel.gameObject.SetActive(true);
                    typeLabel.text = Localization.Get("CMP_INHERIT");//引き継ぎ
                    typeLabel.gradientTop = new Color32(255, 255, 255, 255);
                    typeLabel.gradientBottom = new Color32(255, 200, 0, 255);
                    break;
                case 3:
                case 4:
					typeLabel.gameObject.SetActive(true);
					typeLabel.text = Localization.Get("CMP_ACQUIRE");
					typeLabel.gradientTop		= new Color32(0, 255, 255, 255);
					typeLabel.gradientBottom	= new Color32(0, 255, 0, 255);
					break;
                default:
					typeLabel.gameObject.SetActive(false);
                    break;
            }
        }
    }

	public bool check
    {
		get { return _check; }
        set
        {
			_check	= value;
            if (_check)
            {
				bgSprite.spriteName = "itemselect";
                maskSprite.gameObject.SetActive(false);
            }
            else
            {
				bgSprite.spriteName = "itemnoselect";
                maskSprite.gameObject.SetActive(true);
            }
        }
    }

    public void Init(Data data, OnValueChange callback, bool confirm = false)
	{
		_data			= data;
		onValueChange	= callback;

		attrSprite.spriteName	= CommonAtlasSprite.SkillAttrSpriteName(_data.attr);
        rareSprite.spriteName = CommonAtlasSprite.RareSpriteName(_data.rare);
        rareSprite.MakePixelPerfect();
		nameLabel.text			= _data.name;
	}

	/// <summary>
	/// Shows or hides the border sprite, for example under the last row of a list.
	/// </summary>
	public bool bottom
    {
		get { return borderSprite.gameObject.activeSelf; }
		set { borderSprite.gameObject.SetActive(value); }
	}

	public Data	data
	{
		get { return _data; }
	}

	public Data	getData()
	{
		return _data;
	}

	/// <summary>
	/// NGUI click. A disabled item neither toggles nor notifies. Otherwise check flips first, so
	/// onValueChange reads the new value.
	/// </summary>
	private void OnClick()
	{
		if (!_disable)
		{
			check	= !check;
			if (onValueChange != null)
				onValueChange(this);
		}
	}
}
