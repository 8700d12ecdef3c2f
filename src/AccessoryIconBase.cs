/*
 * Draws one accessory icon from an atlas supplied by AccessoryIconAsset: the picture and disable
 * mask, a rarity frame, an awake gauge, a flash for rarities 60 and 65, a lock mark, a party mark,
 * and a selection mark with an optional number. Init resets selection state and cancels pending
 * Invoke calls before drawing, so the same object can be reused for new data. SetDisable and
 * isflashframe work together: the flash is hidden while the icon is disabled and restored
 * afterwards. Selection calls write the number into data.select, and ReSelect and a later Init use
 * it to restore the mark.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccessoryIconBase : MonoBehaviour, IconInterface
{
	public class Data
	{
		public long mid;
		public string eid;
		public int rare;
		public int awake;
		public int flock;
		public int price;
		public int type;
		public int select;
		public bool disable;
		public STATUS    status;
		public CharacterIconBase.JOIN_PARTY joinParty;
		public bool 	 dirty;
		public MasterData.Equipment master;

		public Data()
		{
		}
		
		/// <summary>
		/// Parses values from a string-keyed dictionary. Absent keys keep zero or null, and
		/// non-numeric values make Parse throw. type is taken from master data only when mid is
		/// non-zero and found.
		/// </summary>
		public Data(IDictionary<string,object> data)
		{
			object obj;
			if(data.TryGetValue("eid", out obj)) eid = obj.ToString();
			if(data.TryGetValue("mid", out obj)) mid = long.Parse(obj.ToString());
			if(data.TryGetValue("rare", out obj)) rare = int.Parse(obj.ToString());

			if(data.TryGetValue("awake_cnt", out obj)) awake = int.Parse(obj.ToString());
			if(data.TryGetValue("flock", out obj)) flock = int.Parse(obj.ToString());
			if (mid != 0) {
				master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				if (master != null) type = master.type;
			}
		}
		
		/// <summary>
		/// Copies every field except dirty, which starts false.
		/// </summary>
		public Data(AccessoryIconBase.Data src)
		{
			mid = src.mid;
			eid = src.eid;
			rare = src.rare;
			awake = src.awake;
			flock = src.flock;
			price = src.price;
			select = src.select;
			disable = src.disable;
			status = src.status;
			joinParty = src.joinParty;
			master = src.master;
			type = src.type;
		}
	}
	
	#region delegates
	public delegate void OnClickCallback(AccessoryIconBase icon);
	public OnClickCallback   onClickCallback = null;
	public OnClickCallback   onLongClickCallback = null;
	public enum STATUS {
		NONE,
		PARTY,
	}
	#endregion
	
	#region properties


	
	[SerializeField]
	TweenAlpha	_select;

	[SerializeField]
	UILabel		_number;

	[SerializeField]
	UISprite	_accessory;
	
	[SerializeField]
	UISprite	_frame;
	
	[SerializeField]
	UISprite	_awake;
	
	[SerializeField]
	UISprite	_lock;
	
	[SerializeField]
	FlashIcon	_flashIcon;

	[SerializeField]
	UISprite	_disableMask;

	[SerializeField]
	UISprite	_iconStatus;

	[SerializeField]
	bool _useDeco = true;
	#endregion

	#region unity event
	public UnityEngine.Vector3 baseScale = UnityEngine.Vector3.one;
	private float duration = 1.0f;

	void Awake()
	{
		// Captures the prefab scale so OnDown and OnUp scale relative to it.
		baseScale = transform.localScale;
	}

	#endregion
	
	public Data  data {
		get {
			return _data;
		}
		set {
			Init (value, iconAsset);
		}
	}
	
	#region properties
	bool	pressed = false;
	float	lastTime = 0;
	
	bool isselect = false;
	
	AccessoryIconAsset	iconAsset;
	
	/// <summary>
	/// Remembers whether the rarity calls for a flash, so SetDisable(false) can turn it back on.
	/// </summary>
	bool isflashframe = false;
	
	List<int> blinkAwake;
	int blinkIdx;
	#endregion
	
	Data _data;
	
	public void Init(Data data = null, AccessoryIconAsset asset = null, AssetBundleLoader loader = null)
	{
		_data = data;
		iconAsset = asset;
		// Stops a pending StopFlash and any BlinkAwakeMark repeat left from earlier data.
		CancelInvoke();
		_select.gameObject.SetActive(false);
		_number.gameObject.SetActive(false);
		_disableMask.gameObject.SetActive(false);
		isselect  = false;
		if (_data == null) {
			HideParts();
		}
		else {
			MasterData.Equipment master = MonoSingleton<DataManager>.instance.GetEquipment(data.mid);
			// Returns early when no master is found, after hiding the parts shown for earlier data.
			if (master == null) {
				HideParts();
				return;
			}
			if (_data.mid != 0 ) {
				_accessory.gameObject.SetActive(true);
			}
			if (iconAsset != null || loader != null) {
				// The picture and the disable mask use the same atlas, with the mid as the sprite
				// name.
				UIAtlas atlas = iconAsset.LoadAtlas(_data.mid);
				_accessory.atlas = atlas;
				_accessory.spriteName = _data.mid.ToString();
				_disableMask.atlas = atlas;
				_disableMask.spriteName = _data.mid.ToString();
			}
			
			// The frame uses the master rarity, while the flash check below uses the rarity stored
			// in data.
			_frame.spriteName = FrameSpriteName(master.rare);
			_awake.gameObject.SetActive(true);
			
			_awake.spriteName = AwakeSpriteName(data.awake);
			// A disabled icon keeps the flash hidden but still records isflashframe for later.
			if (data.rare == 60 || data.rare == 65) {
				if (!_data.disable) {
					EnableFlashIcon(true, data.rare);
				}
				isflashframe = true;
			}
			else {
				EnableFlashIcon(false);
				isflashframe = false;
			}
			if (0 < _data.select) {
				SelectMark(_data.select, false, 1.0f);
			}
			// With _useDeco off, the lock, status and disable state are left as they were; the
			// mask is already hidden above.
			if (_useDeco) {
				_lock.gameObject.SetActive(data.flock != 0);
				SetStatus(data.status, data.joinParty);
				SetDisable(_data.disable);
			}
		}
	}

	/// <summary>Hides the picture and the marks shown for earlier data.</summary>
	void HideParts()
	{
		_accessory.gameObject.SetActive(false);
		_awake.gameObject.SetActive(false);
		EnableFlashIcon(false);
		isflashframe = false;
		_lock.gameObject.SetActive(false);
		_iconStatus.gameObject.SetActive(false);
	}

	void EnableFlashIcon(bool enable, int rare = 60)
	{
		if(enable)
		{
			if(rare == 65)
			{
				_flashIcon.namePrefix = "S110_";
			}
			else
			{
				_flashIcon.namePrefix = "110_";
			}
			_flashIcon.gameObject.SetActive(true);
		}
		else
		{
			_flashIcon.gameObject.SetActive(false);
		}
	}

	public void SetStatus(STATUS sts, CharacterIconBase.JOIN_PARTY joinParty)
	{
		switch (sts) {
		case STATUS.PARTY:
			_iconStatus.gameObject.SetActive(true);
			if (joinParty == CharacterIconBase.JOIN_PARTY.TOURNAMENT) 
			{
				_iconStatus.spriteName = "select_tournament"; 
			} 
			else if(joinParty == CharacterIconBase.JOIN_PARTY.BATTALION)
			{
				_iconStatus.spriteName = "select_battalion";
			}
			else
			{
				_iconStatus.spriteName = "select_party";
			}
			break;
		default:
			_iconStatus.gameObject.SetActive(false);
			break;
		}

	}
	
	public static string FrameSpriteName(int rarity)
	{
		return "common_aframe01_" + CommonAtlasSprite.CharRarityName(rarity);
	}
	
	public static string AwakeSpriteName(int awake)
	{
		// Out-of-range counts clamp to 4: awake 7 and awake -1 both give common_aframe_gauge_4.
		if (awake < 0 || 4 < awake) awake = 4;
		return "common_aframe_gauge_" + awake;
	}
	
	public AccessoryIconAsset GetIconAsset()
	{
		return iconAsset;
	}
	#region interface
	public void SelectMark(int number)
	{
		SelectMark(number, false);
	}
	
	/// <summary>
	/// Requires non-null data. A number of zero or less shows the mark without a number and leaves
	/// data.select unchanged. With flash, the tween ping-pongs and StopFlash runs after flashTime
	/// seconds; a flashTime of zero or less keeps it pulsing until StopFlash or Init. Without
	/// flash, the mark fades in once over 0.3 seconds.
	/// </summary>
	public void SelectMark(int number, bool flash, float flashTime = 1.0f)
	{
		isselect = true;
		if (0 < number) {
			_number.text = number.ToString();
			_number.gameObject.SetActive(true);
			_data.select = number;
		}
		_select.gameObject.SetActive(true);
		if (flash) {
			_select.style = UITweener.Style.PingPong;
			if (0 < flashTime) Invoke("StopFlash", flashTime);
		}
		else {
			_select.style = UITweener.Style.Once;
			_select.from = 0;
			_select.to = 1f;
			_select.duration = 0.3f;
		}
		_select.PlayForward();
	}
	
	public void DeselectMark()
	{
		// Reverse play fades the mark out but leaves its object active, unlike ResetSelect and
		// StopFlash, which hide it at once.
		_select.PlayReverse();
		isselect = false;
		_data.select = 0;
	}

	public void ReSelect()
	{
		// Replays the mark for a stored selection number, or clears it when none is stored.
		if (_data.select > 0) {
			SelectMark(_data.select);
			return;
		}
		DeselectMark();
	}

	public void ResetSelect()
	{
		_select.ResetToBeginning();
		_select.gameObject.SetActive(false);
		isselect = false;
		_data.select = 0;
	}
	
	public void Renumber(int number)
	{
		_number.text = number.ToString();
	}
	
	public bool IsSelected()
	{
		return isselect;
	}
	
	public void StopFlash()
	{
		_select.ResetToBeginning();
		_select.gameObject.SetActive(false);
	}
	
	public void LockMark(bool on)
	{
		_lock.gameObject.SetActive(on);
	}
	
	public void SetDisable(bool disable)
	{
		// With null data the first assignment throws, and the catch logs while the mask and flash
		// stay unchanged.
		try {
			_data.disable = disable;
			_disableMask.gameObject.SetActive(disable);
			if (disable) {
				EnableFlashIcon(false);
			}
			else {
				if (isflashframe) {
					EnableFlashIcon(true, _data.rare);
				}
			}
		}
		catch {
			Debug.Log("is _data null?");
		}
	}
	
	public bool IsDisable()
	{
		// Reads the mask's active state rather than data.disable.
		return _disableMask.gameObject.activeSelf;
	}
	
	public void BlinkAwakeMark(int from, int to)
	{
		blinkAwake = new List<int>();
		blinkAwake.Add(from);
		blinkAwake.Add(to);
		// The gauge switches every 0.5 seconds, starting after the first 0.5 seconds, until
		// CancelInvoke in the next Init.
		InvokeRepeating("OnBlinkAwakeMark", 0.5f, 0.5f);
	}
	
	public void OnBlinkAwakeMark()
	{
		// blinkIdx flips between 0 and 1, so starting from 0 the first tick shows the to value.
		blinkIdx = blinkIdx == 0 ? 1 : 0;
		_awake.spriteName = AwakeSpriteName(blinkAwake[blinkIdx]);
	}
	#endregion
	
	#region Rendering
	public void Redraw()
	{
	}
	#endregion
	
	#region Commons.LongTap CallBack
	public void OnDown()
	{
		// Both x and y use baseScale.x, so a non-uniform base scale becomes uniform while pressed.
		transform.localScale = new Vector3(baseScale.x * 1.05f, baseScale.x * 1.05f, 1);
	}
	
	public void OnUp()
	{
		transform.localScale = baseScale;
	}
	
	public void OnTap()
	{
		// Empty icons, with no data or mid 0, ignore taps.
		if (_data == null) {
			return;
		}
		if (_data.mid == 0) {
			return;
		}
		if(onClickCallback != null) {
			onClickCallback(this);
		}
	}
	
	public void OnLongTap()
	{
		if (onLongClickCallback != null)
		{
			onLongClickCallback(this);
		}
	}
	#endregion
	

	
	#region MonoBehaviour Settings
	BoxCollider _collider = null;
	BoxCollider collider {
		get {
			return _collider ?? (_collider = GetComponent<BoxCollider>());
		}
	}
	public bool  enableCollider {
		get {
			return collider.enabled;
		}
		set {
			collider.enabled = value;
		}
	}
	
	public bool enableAwakeMark {
		set {
			_awake.gameObject.SetActive(value);
		}
		get {
			return _awake.gameObject.activeSelf;
		}
	}
	
	public void DisableLongTap(bool value = true)
	{
		var button = GetComponent<Commons.LongTap>();
		button.disableLongTap = value;
	}
	#endregion

	#region IconInterface
	T IconInterface.GetComponent<T>() { return GetComponent<T>(); }
	Transform IconInterface.transform { get { return transform; } }
	GameObject IconInterface.gameObject { get { return gameObject; } }
	#endregion
}
