/*
 * Wraps an AccessoryIconBase with a name label, a party count and a second display name.
 * Selection, disable and long-tap settings are forwarded to the base or to the Commons.LongTap on
 * the same object. Init hands the data and atlas provider to the base, then writes the equipment
 * name from master data into the label. SetSecondName and OnFinishedNameAlpha swap the label
 * between that name and the second one each time the alpha tween ends. Redraw rebuilds only icons
 * whose data is flagged dirty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccessoryIcon : MonoBehaviour, IconInterface
{
	/// <summary>
	/// Adds party membership and the text shown as a second name to the base icon data.
	/// </summary>
	public class Data : AccessoryIconBase.Data
	{
		public int party;
		
		public string sortDispParam;
		
		public Data() : base()
		{
		}
		
		public Data(IDictionary<string,object> data) : base(data)
		{
			object obj;
			// Missing keys leave party at 0 and joinParty at its default. Present values that are
			// not integers make int.Parse throw.
			if(data.TryGetValue("party", out obj)) party   = int.Parse(obj.ToString());
			if(data.TryGetValue("join_party", out obj)) joinParty = (CharacterIconBase.JOIN_PARTY)int.Parse(obj.ToString());
		}
		
		public Data(AccessoryIcon.Data src) : base((AccessoryIconBase.Data)src)
		{
			party   = src.party;
			sortDispParam = src.sortDispParam;
		}
		
		/// <summary>
		/// Derives the base status from party: any positive count marks the icon as in a party, and
		/// zero or less clears it.
		/// </summary>
		public void UpdateState()
		{
			if (party > 0) {
				status = AccessoryIconBase.STATUS.PARTY;
			}
			else {
				status = AccessoryIconBase.STATUS.NONE;
			}
		}
	}

	public delegate void OnClickCallback(AccessoryIcon icon);

	[SerializeField]
	AccessoryIconBase iconBase;

	[SerializeField]
	UILabel _name;

    [SerializeField]
	TweenAlpha _nameAlpha;

    /// <summary>
    /// foreName holds the master name and backName the second name. nameToggle picks which one the
    /// next tween cycle shows.
    /// </summary>
    string foreName;
    string backName;
    bool nameToggle;
    
    //long press
    bool pressed = false;
    float lastTime = 0.0f;

    #region Base class handler
    public OnClickCallback onClickCallback = null;
    public OnClickCallback onClickLongCallback = null;
    #endregion

    [HideInInspector] public List<EventDelegate> onSelect = new List<EventDelegate>();

    private static List<AccessoryIcon> icons = new List<AccessoryIcon>();

    private static AccessoryIcon baseIcon = null;

	#region unity event

	private float nameInterval = 1.0f;
    private float duration = 0.5f;

	void Awake()
	{
        SetEnableName(enableName);
        // The name tween starts disabled, so the label does not alternate until something enables
        // _nameAlpha.
        _nameAlpha.enabled = false;
	}

    /// <summary>
    /// Returns the first registered icon whose name tween is enabled and keeps it in the static
    /// baseIcon. Later calls return that icon even if its tween is disabled afterwards.
    /// </summary>
    private AccessoryIcon FindBaseIcon()
    {
        if (baseIcon == null)
        {
            foreach (var icon in icons)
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
	#endregion

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
	
	public bool enableName = true;

    public void SetEnableName(bool enable)
    {
        enableName = enable;
        _name.gameObject.SetActive(enable);
    }
    
	#region
	Data _data;
	public  Data  data {
		get {
			return _data;
		}
		set {
			// Reuses the atlas provider the base already holds, so assigning data never changes
			// where atlases come from.
			Init(value, iconBase.GetIconAsset());
		}
	}
	#endregion
	
	/// <summary>
	/// Copies only mid, rare, awake and flock. Eid, status, select and the other fields keep their
	/// defaults, and party is 0.
	/// </summary>
	public static Data ConvertBaseData(AccessoryIconBase.Data baseData)
	{
		var data = new Data();
		data.mid   = baseData.mid;
		data.rare  = baseData.rare;
		data.awake = baseData.awake;
		data.flock = baseData.flock;
        data.party = 0;
		return data;
	}
	
	public void Init(Data data = null, AccessoryIconAsset asset = null)
	{
		iconBase.Init(data, asset);
		// The base collider is turned off, and enableCollider and the LongTap properties below act
		// on this object's own components instead.
		iconBase.enableCollider = false;
		_data = data;
        // When data is null, the label is hidden but its text, and so foreName, keeps whatever was
        // there.
        foreName = _name.text;
		if (_data == null) {
            _name.gameObject.SetActive(false);
		}
		else {
			MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(_data.mid);
			if (master != null) {
                _name.text = master.name;
			}
            // With no master entry, the label text, and so foreName, stays as it was before this
            // Init.
            foreName = _name.text;
            if (enableName)
            {
                _name.gameObject.SetActive(true);
            }
		}
        // A second name set earlier is applied again, so after Init the label shows the second
        // name rather than the master name until the tween swaps them.
        if (!string.IsNullOrEmpty(backName)) SetSecondName(backName);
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

    private void UpdateName(bool toggle)
    {
        _name.text = toggle ? foreName : backName;
    }

    /// <summary>
    /// Alternates the label on each tween end. With nameToggle true it shows foreName, then flips
    /// the flag and restarts the tween, so the two names take turns.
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
		iconBase.transform.localScale = new Vector3(1.05f,1.05f,1);
    }

    public void OnUp()
    {
		iconBase.transform.localScale = Vector3.one;
    }
    
    public void OnTap()
    {
        if(onClickCallback != null) {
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
        get { return _name; }
    }

    //////  Base method
    public void SelectMark(int number)
    {
        SelectMark(number, false, 1.0f);
    }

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

    BoxCollider _collider = null;
    public BoxCollider collider {
        get {
            return _collider ?? (_collider = GetComponent<BoxCollider>());
        }
    }
    public bool enableCollider {
        get {
            return collider.enabled;
        }
        set {
            collider.enabled = value;
        }
    }

    Commons.LongTap _iconButton;
    public Commons.LongTap  iconButton {
        get {
            if(_iconButton != null) return _iconButton;
            return _iconButton = gameObject.GetComponent<Commons.LongTap>();
        }
    }
    public bool disableLongTap{
        get { return iconButton.disableLongTap; }
        set { iconButton.disableLongTap = value; }
    }
    public float infoDuration {
        get { return iconButton.infoDuration; }
        set { iconButton.infoDuration = value; }
    }
    public float expireTime {
        get { return iconButton.expireTime; }
        set { iconButton.expireTime = value; }
    }
    public Vector3 TouchPos {
        get { return iconButton.TouchPos; }
    }
    
    public UICamera.MouseOrTouch Touch {
        get { return iconButton.Touch; }
    }
    
	public AccessoryIconBase GetIconBase()
	{
		return iconBase;
	}
	
	public AccessoryIconAsset GetIconAsset()
	{
		return iconBase.GetIconAsset();
	}
	
	public bool enableAwakeMark { set { iconBase.enableAwakeMark = value; } get { return iconBase.enableAwakeMark; } }
	
	public void Redraw()
	{
		// Init only reapplies the previous second name, so sortDispParam is applied here before
		// the dirty flag is cleared.
		if (data != null && data.dirty) {
			Init(data, iconBase.GetIconAsset());
			if (!string.IsNullOrEmpty(data.sortDispParam)) SetSecondName(data.sortDispParam);
			data.dirty = false;
		}
	}

	#region IconInterface
	T IconInterface.GetComponent<T>() { return GetComponent<T>(); }
	Transform IconInterface.transform { get { return transform; } }
	GameObject IconInterface.gameObject { get { return gameObject; } }
	#endregion
}
