/*
 * Shows a character icon with a name label, passing the picture, selection marks, lock and disable
 * state to a serialized CharacterIconBase. Init pushes Data into the base, then takes the label
 * text from DataManager and keeps it as the fore name. A second name can replace it, and each time
 * the alpha tween finishes, the label switches to the other name. Press, release, tap and long-tap
 * handlers scale the base or invoke registered callbacks. Redraw runs Init again only for data
 * flagged dirty, then clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



// キャラクター表示用のオブジェクト
public class CharacterIcon : MonoBehaviour, IconInterface
{
	[SerializeField]
	private CharacterIconBase iconBase;

	public delegate void OnClickCallback(CharacterIcon icon);
	public OnClickCallback onClickCallback;
	public OnClickCallback onClickLongCallback;

	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private TweenAlpha _nameAlpha;
	private string foreName;
	private string backName;
    private bool nameToggle = false;
    private float nameInterval = 1.0f;
	private static List<CharacterIcon> icons = new List<CharacterIcon>();
	private static CharacterIcon baseIcon = null;

	public string secondNameText
	{
		get { return backName; }
		set { backName = value; }
	}

	public bool enableName = true;

    /// <summary>
    /// Adds four things to the base icon data: a party slot, favourite and miko flags, and a
    /// display string used for sorting. UpdateState turns these into one status.
    /// </summary>
    public class Data : CharacterIconBase.Data
    {
        public int party;
        public bool fav;
        public bool miko;
        public string sortDispParam;

        public Data() { }

        /// <summary>
        /// Every key is optional; a missing key keeps its default (party 0, flags false). Values go
        /// through int.Parse on ToString, so non-numeric text throws. Any non-zero flag value, such
        /// as "2", counts as true.
        /// </summary>
        public Data(IDictionary<string, object> data)
            : base(data)
        {
            object val;
            if(data.TryGetValue("party", out val))
            {
                party = int.Parse(val.ToString());
            }
            if (data.TryGetValue("mikocard", out val))
            {
                miko = int.Parse(val.ToString()) != 0;
            }
            if (data.TryGetValue("favcard", out val))
            {
                fav = int.Parse(val.ToString()) != 0;
            }
            if (data.TryGetValue("join_party", out val))
            {
                // The parsed number is cast straight to the enum, so it maps to whichever member
                // has that underlying value.
                joinParty = (CharacterIconBase.JOIN_PARTY)int.Parse(val.ToString());
            }
        }

        /// <summary>
        /// fav and miko are copied along with party, so UpdateState on a copy gives the same status
        /// as on the source.
        /// </summary>
        public Data(CharacterIcon.Data src)
            : base(src)
        {
            this.party = src.party;
            this.fav = src.fav;
            this.miko = src.miko;
            this.sortDispParam = src.sortDispParam;
            this.joinParty = src.joinParty;
        }

        /// <summary>
        /// Checks run in priority order: party, then favourite, then miko. For example, party 3
        /// with fav true yields PARTY. A party of 0 or below counts as no party.
        /// </summary>
        public void UpdateState()
        {
            if(party > 0)
            {
                status = CharacterIconBase.STATUS.PARTY;
            }
            else if (fav)
            {
                status = CharacterIconBase.STATUS.FAVCHAR;
            }
            else if (miko)
            {
                status = CharacterIconBase.STATUS.MIKO;
            }
            else
            {
                status = CharacterIconBase.STATUS.NONE;
            }
        }
    }
    private CharacterIcon FindBaseIcon()
    {
		if (baseIcon == null)
		{
			// 今は最初のやつに設定
			foreach (CharacterIcon icon in icons)
			{
				if (icon._nameAlpha.enabled)
				{
					baseIcon = icon;
					break;
				}
			}
		}
        return baseIcon;
    }

	private void Awake()
	{
        // Applies the serialized enableName to the label, then disables the tween so the names do
        // not alternate until it is restarted.
        SetEnableName(enableName);
		_nameAlpha.enabled = false;
	}

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public void SetEnableName(bool enable)
    {
        enableName = enable;
        _name.gameObject.SetActive(enable);
    }

    private Data _data;
    public Data data
    {
        get { return _data; }
        // Assigning data runs a full Init with the base's current asset; reading it returns
        // whatever Init last stored.
        set
        { Init(value, iconBase.GetIconAsset()); }
    }

    /// <summary>
    /// Only the listed base fields are copied and party is forced to 0; all other fields keep their
    /// defaults.
    /// </summary>
    public static Data ConvertBaseData(CharacterIconBase.Data baseData)
    {
        Data data = new Data();
        data.mid = baseData.mid;
        data.attr = baseData.attr;
        data.rare = baseData.rare;
        data.awake = baseData.awake;
        data.flock = baseData.flock;
        data.party = 0;
        return data;
    }

    public void Init(Data data = null, CharacterIconAsset asset = null)
    {
        iconBase.Init(data, asset);
        // The base's own collider is switched off after every Init, whatever state it had before.
        iconBase.enbableCollider = false;
        _data = data;
        
        // This is captured before the null check, so with null data the fore name stays as
        // whatever text the label already held.
        foreName = _name.text;
        if (_data == null)
        {
			_name.gameObject.SetActive(false);
        }
        else
        {
			// If the character lookup returns null, the label keeps its previous text, and that
			// text becomes the fore name.
			var d = DataManager.instance.GetCharacter(_data.mid);
			if(d != null)
			{
				// Skill-type characters show their skill's name, or fall back to the character
				// name when skillid finds no skill.
				if (d.type == MasterData.Character.TYPE.SKILL)
				{
				    var skill = DataManager.instance.GetSkill(_data.skillid);
				    if (skill == null)
				    {
				        _name.text = d.name;
				    }
				    else
				    {
				        _name.text = skill.name;
				    }
				}
				else
				{
					_name.text = d.name;
				}
			}
			foreName = _name.text;

            // When enableName is false the label is left as it is, not shown.
            if (enableName)
            {
                _name.gameObject.SetActive(true);
            }
        }
        // A second name that was already set replaces the label right after Init. The fore name
        // only appears again when the alternation reaches it.
        if (!string.IsNullOrEmpty(backName))
        {
            SetSecondName(backName);
        }
	}

    public void SetSecondName(string name)
    {
        backName = name;
        UpdateName(false);
    }

	public void SetNameColor(Color color)
	{
		_name.color = color;
	}

    /// <summary>
    /// true shows the fore name, false shows the second name.
    /// </summary>
    void UpdateName(bool toggle) {
        _name.text = toggle ? foreName : backName;
    }

    /// <summary>
    /// Runs at the end of each tween cycle. It shows the name for the current toggle, flips the
    /// toggle and replays the tween. Starting from false, the first call shows the second name and
    /// the next shows the fore name.
    /// </summary>
    public void OnFinishedNameAlpha()
    {
        UpdateName(nameToggle);
        nameToggle = !nameToggle;
        _nameAlpha.ResetToBeginning();
        _nameAlpha.PlayForward();
    }

    public void OnDown()
    {
        // Press enlarges the base by 5% in x and y; OnUp restores unit scale.
        iconBase.transform.localScale = new Vector3(1.05f, 1.05f, 1.0f);
    }

    public void OnUp()
    {
        iconBase.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The click callback runs before the onSelect delegates.
    /// </summary>
    public void OnTap()
    {
        if (onClickCallback != null)
        {
            onClickCallback(this);
        }
	    EventDelegate.Execute(onSelect);
    }

    public void OnLongTap()
    {
        if (onClickLongCallback != null)
        {
            onClickLongCallback(this);
        }
    }

	public UILabel label
	{
		get
		{
			return _name;
		}
	}

	[HideInInspector]
	public List<EventDelegate> onSelect = new List<EventDelegate>();

    #region IconBase

    public void SelectMark(int number, bool flash = false, float time = 1.0f)
    {
        iconBase.SelectMark(number, flash, time);
    }
    public void DeselectMark()
    {
        iconBase.DeselectMark();
    }
    public void Renumber(int number)
    {
        iconBase.Renumber(number);
    }
    public bool IsSelected()
    {
        return iconBase.IsSelected();
    }
    public void StopFlash()
    {
        iconBase.StopFlash();
    }

    public void LockMark(bool on)
    {
        iconBase.LockMark(on);
    }

    public void SetDisable(bool disable)
    {
        iconBase.SetDisable(disable);
    }
    public bool IsDisable()
    {
        return iconBase.IsDisable();
    }
    public void ReSelect()
    {
        iconBase.ReSelect();
    }
    public BoxCollider collider
    {
        // Fetched on first access and cached; a null result is looked up again on the next access,
        // because ?? treats null as not cached.
        get { return _collider ?? (_collider = GetComponent<BoxCollider>()); }
    }
    public bool enbableCollider
    {
        get { return collider.enabled; }
        set
        {
            collider.enabled = value;
        }
    }

    public Commons.LongTap iconButton
    {
        get { return _iconButton ?? (_iconButton = gameObject.GetComponent<Commons.LongTap>()); }
    }

    public bool disableLongTap
    {
        get
        {
            return iconButton.disableLongTap;
        }
        set
        {
            iconButton.disableLongTap = value;
        }
    }

    public float infoDuration
    {
        get { return iconButton.infoDuration; }
        set
        {
            iconButton.infoDuration = value;
        }
    }

    public float expireTime
    {
        get
        {
            return iconButton.expireTime;
        }
        set
        {
            iconButton.expireTime = value;
        }
    }

    public Vector3 TouchPos
    {
        get { return iconButton.TouchPos; }
    }
    public UICamera.MouseOrTouch Touch
    {
        get { return iconButton.Touch; }
    }

    private BoxCollider _collider;
    private Commons.LongTap _iconButton;

    public CharacterIconBase GetIconBase()
    {
        return iconBase;
    }

    public CharacterIconAsset GetIconAsset()
    {
        return iconBase.GetIconAsset();
    }

    public bool enableAwakeMark
    {
        get
        {
            return iconBase.enableAwakeMark;
        }
        set
        {
            iconBase.enableAwakeMark = value;
        }
    }

    #endregion
    
    /// <summary>
    /// Init may first apply an older second name; a non-empty sortDispParam then overrides it.
    /// Clearing dirty afterwards makes repeated calls no-ops until the data is marked dirty again.
    /// </summary>
    public void Redraw()
    {
        if (data != null)
        {
            if (data.dirty)
            {
                Init(data, iconBase.GetIconAsset());
                if (!string.IsNullOrEmpty(data.sortDispParam))
                {
                    SetSecondName(data.sortDispParam);
                }
                data.dirty = false;
            }
        }
    }
}
