/*
 * A Unity UI component that draws one character or skill-book icon from a Data record and handles
 * taps on it. The Data record is built from a server dictionary or a master record looked up
 * through DataManager. Init is the single drawing path; the data setter and Redraw both go through
 * it. Init resets every overlay, then sets the atlas, frame, awake gauge, rarity flash, selection
 * mark and lock, status and disable marks. The isflashframe field connects Init and
 * SetFalseGodFrame with SetDisable. The selection methods keep isselect and _data.select in step.
 * OnTap and OnLongTap either open a profile or detail scene or call the click callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commons;
public class CharacterIconBase : MonoBehaviour, IconInterface {
	public delegate void OnClickCallback(CharacterIconBase icon);

	/// <summary>
	/// OnTap calls this when there is no data, or when neither the profile route nor the detail
	/// route applies to a tap.
	/// </summary>
	public OnClickCallback onClickCallback;
	public OnClickCallback onLongClickCallback;

	
	[SerializeField]
	protected bool		_useDeco = true;

	[SerializeField]
	private	TweenAlpha	_select;
	[SerializeField]
	private	UILabel		_number;
	[SerializeField]
	private UISprite	_character;
	[SerializeField]
	private	UISprite	_attrFrame;
	[SerializeField]
	private	UISprite	_awake;
	[SerializeField]
	private	UISprite	_lock;
	[SerializeField]
	private FlashIcon	_flashIcon;
    [SerializeField]
    private GameObject  _charInfo;
    [SerializeField]
    private GameObject  _disableMask;
	[SerializeField]
	private	UISprite	_iconStatus;

	/// <summary>
	/// SelectMark sets this, and DeselectMark, ResetSelect and Init clear it. StopFlash hides the
	/// mark but leaves this true.
	/// </summary>
	private	bool		isselect = false;
	private CharacterIconAsset	iconAsset = null;

	[HideInInspector]
	public Vector3		baseScale = Vector3.one;

	/// <summary>
	/// Remembers that the rarity flash belongs on this icon. SetDisable can then show the flash
	/// again after the icon is re-enabled.
	/// </summary>
	private	bool		isflashframe = false;
	/// <summary>
	/// Holds the two gauge values that OnBlinkAwakeMark switches between. blinkIdx chooses which
	/// one is shown.
	/// </summary>
	private	List<int>	blinkAwake;
	private	int			blinkIdx = 0;

	public enum STATUS {
		NONE,
		MIKO,
		FAVCHAR,
		PARTY
	}
	public enum JOIN_PARTY {
		NONE,
		PARTY,
		BATTALION,
		TOURNAMENT
	}

	[HideInInspector]
	public string	userID = string.Empty;
	[HideInInspector]
	public	string	charaID = string.Empty;
	public enum PROFILE {
		NONE,
		TAP,
		LONGTAP,
	}
	[HideInInspector]
	public PROFILE	profile = PROFILE.NONE;
	public enum DETAIL {
		NONE,
		TAP,
		LONGTAP,
	}
	[HideInInspector]
	public DETAIL	detail = DETAIL.NONE;

	[HideInInspector]
	public	bool		disableSelectNumber = false;
	
	/// <summary>
	/// Holds everything needed to draw one icon. A select value above 0 is the selection number. A
	/// negative awake value hides the gauge. Setting disable to true hides the rarity flash.
	/// </summary>
	public class Data {
		public long		mid;
		public string	cid;
		public int		attr;
		public int		rare;
		public int		awake;
		public int		flock;
		public int		price;
		public int		select;
		public bool		disable;
		public int		skillid;
		public STATUS	 status;
		public JOIN_PARTY	joinParty;
		public bool		dirty;
		public bool		system;
		
		public Data() {}
		/// <summary>
		/// Keys are applied in a fixed order, so a later key overwrites an earlier one. "rarity"
		/// beats "rare", "awake" beats "awake_cnt", and "attr" or "rare" replace the values taken
		/// from the "mid" master. "skillid" is read last and overwrites attr, rare and possibly
		/// mid. Values pass through ToString and Parse, so numbers and numeric strings both work.
		/// Example: rare 30 with rarity 40 gives rare 40.
		/// </summary>
		public Data(IDictionary<string, object> data) {

			object obj;
			if (data.TryGetValue("mid", out obj)) {
				MasterData.Character mst = MonoSingleton<DataManager>.instance.GetCharacter(long.Parse(obj.ToString()));
				if (mst != null) {
					ConvertFromMasterData(mst);
				}
			}
			if (data.TryGetValue("cid", out obj)) {
				cid = obj.ToString();
			}
			if (data.TryGetValue("rare", out obj)) {
				rare = int.Parse(obj.ToString());

			}
			if (data.TryGetValue("rarity", out obj)) {
				rare = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("attr", out obj)) {
				attr = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("awake_cnt", out obj)) {
				awake = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("awake", out obj)) {
				awake = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("flock", out obj)) {
				flock = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("system", out obj)) {
				// system becomes true only when the value parses to exactly 1.
				system = int.Parse(obj.ToString()) == 1 ? true : false;
			}
			if (data.TryGetValue("skillid", out obj)) {
				MasterData.Skill mst = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(obj.ToString()));
				if (mst != null) {
					ConvertFromSkillMasterData(mst);
				}
			}
		}

		/// <summary>
		/// Copies every field except dirty, so the copy starts with dirty false.
		/// </summary>
		public Data(Data src) {
			mid = src.mid;
			cid = src.cid;
			attr = src.attr;
			rare = src.rare;
			awake = src.awake;
			flock = src.flock;
			price = src.price;
			select = src.select;
			disable = src.disable;
			skillid = src.skillid;
			status = src.status;
			joinParty = src.joinParty;
			system = src.system;
		}

		public Data(long mid) {
			ConvertFromMasterData(MonoSingleton<DataManager>.instance.GetCharacter(mid));
		}
		public Data(MasterData.Character master)
		{
			ConvertFromMasterData(master);
		}
		void ConvertFromMasterData(MasterData.Character master)
		{
			mid = master.id;
			attr = master.attr;
			rare = master.rare;
		}
		void ConvertFromSkillMasterData(MasterData.Skill master)
		{
			skillid = master.id;
			attr = master.attr;
			rare = master.rare;
			// mid becomes the card that matches the skill when one exists. Otherwise mid keeps
			// whatever the "mid" key gave it, or 0.
			MasterData.Character cmst = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(master);
			if (cmst != null) {
				mid = cmst.id;
			}

		}

		public virtual string ID { get { return cid; }}
	};
	private Data		_data;
	public Data data {
		get {
			return _data;
		} set {
			// Assigning the data property redraws the icon through Init with the current iconAsset
			// and no loader.
			Init(value, iconAsset);
		}
	}
	
	/// <summary>
	/// Indexed by attr. FrameSpriteName and SetFalseGodFrame map an attr outside 0–6 to index 0.
	/// frameAttrName2 differs only at index 3 and is used only by ResourceAttrName.
	/// </summary>
	static readonly List<string> frameAttrName = new List<string>{
		"normal", "flame", "water", "wind", "light", "darkness", "god"
	};
	static readonly List<string> frameAttrName2 = new List<string>{
		"normal", "flame", "water", "wood", "light", "darkness", "god"
	};
	/// <summary>
	/// Maps rarity codes to frame name tokens. FrameSpriteName falls back to code 10 when a code is
	/// missing.
	/// </summary>
	static readonly Dictionary<int, string> frameRareName = new Dictionary<int, string> {
		{10,	"N"},
		{20,	"HN"},
		{30,	"R"},
		{35,	"Rp"},
		{40,	"SR"},
		{45,	"SRp"},
		{50,	"UR"},
		{55,	"URp"},
		{60,	"GOD"},
		{90,	"MR"},
	};
	void Awake() {
		baseScale = transform.localScale;
	}
	public void Init(Data data = null, CharacterIconAsset asset = null, AssetBundleLoader loader = null) {
		_data = data;
		iconAsset = asset;

		// 零れないように
		CancelInvoke();

		// The overlays are hidden here and pending invokes (StopFlash, the awake blink) were
		// cancelled just above. Nothing from earlier data survives into the new drawing.
		_select.gameObject.SetActive(false);
		_number.gameObject.SetActive(false);

		_disableMask.SetActive(false);
		_charInfo.SetActive(false);

		_flashIcon.gameObject.SetActive(false);

		isselect = false;

		// With no data, only the empty-book frame is shown. The atlas and sprite of _character
		// keep whatever they had before.
		if (_data == null) {
			_charInfo.SetActive(false);
			HideMarks();
			_attrFrame.spriteName = "frame_book_non";
			return;
		}

		if (data.system) {
			HideMarks();
			_attrFrame.spriteName = "chara_icon110_blank";
			return;
		}

		var mst = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
		// An unknown mid leaves only the reset state, with the marks of earlier data hidden. The
		// empty-book frame is set only when mid is 0.
		if (mst == null) {
			HideMarks();
			// キャラ詳細では未所持キャラもここに入る（charaIDが付かないようになった）
            if (data.mid == 0) {
				_attrFrame.spriteName = "frame_book_non";
			}
			return;
		}

        if (_data.mid != 0) {
            _charInfo.SetActive(true);
        }

		// Skill books get a book sprite and a plain attribute frame, and never show an awake gauge
		// or a flash. When both iconAsset and loader are null, the sprite is not touched. When
		// both are given, loader wins. sktyp 2 chooses the ability-book prefix, followed by the
		// lowercased skill rarity name.
		if (mst.type == MasterData.Character.TYPE.SKILL) {
            if (iconAsset == null && loader == null) {
			} else {
				UIAtlas atlas;
				if (loader != null) {
					atlas = CharacterIconAssetStatic.LoadAtlas(loader, (int)_data.mid);
				} else {
					atlas = iconAsset.LoadAtlas(_data.mid);
				}
				_character.atlas = atlas;
				string cat = mst.sktyp == 2 ? "frame_abilitybook_" : "frame_skillbook_";
				_character.spriteName = cat + CommonAtlasSprite.SkillRarityName(_data.rare, true).ToLower();
			}
			_attrFrame.spriteName = "frame_book_" + CommonAtlasSprite.AttrName(_data.attr);
			_awake.gameObject.SetActive(false);
			_flashIcon.gameObject.SetActive(false);
            isflashframe = false;
		} else {
			// Characters load their atlas the same way as skill books: loader first, then
			// iconAsset. The sprite name comes from mid.
			if (iconAsset == null && loader == null) {
			} else {
				UIAtlas atlas;
				if (loader != null) {
					atlas = CharacterIconAssetStatic.LoadAtlas(loader, (int)_data.mid);
				} else {
					atlas = iconAsset.LoadAtlas(_data.mid);
				}

				_character.atlas = atlas;
				_character.spriteName = CharacterIconAssetStatic.GetSpriteName(_data.mid);
			}
	        // 架空ゴッド対応
	        _attrFrame.spriteName = FrameSpriteName(data.attr, data.rare, mst);
	        
	        // AwakeSpriteName clamps values above 4 to 4, so an awake of 9 still draws gauge 4.
	        if (data.awake < 0) {
				_awake.gameObject.SetActive(false);
			} else {
				_awake.gameObject.SetActive(true);
				_awake.spriteName = AwakeSpriteName(data.awake);
			}

	        // 架空ゴッド対応
	        if (data.rare == 60 || data.rare != mst.rare) {
				// The flash appears for rare 60 or when the shown rarity differs from the master
				// rarity. For example, master rare 50 and data rare 55 flashes with "URp".
				// isflashframe is set even on disabled icons so that SetDisable(false) can show
				// the flash later.
				_flashIcon.SetSprite(frameRareName[data.rare]);
				if (!_data.disable) {
					_flashIcon.gameObject.SetActive(true);
				}
				isflashframe = true;
			} else {
				_flashIcon.gameObject.SetActive(false);
	            isflashframe = false;
			}
		}

		// A select of 0 or less leaves the mark hidden, as the reset above left it.
		if (0 < _data.select) {
			SelectMark(_data.select);
		}

		// With _useDeco false, the lock, status and disable overlays keep whatever state they had
		// before, because Init resets them only for null or system data.
		if (_useDeco) {
			_lock.gameObject.SetActive(data.flock == 0 ? false : true);
			SetStatus(data.status, data.joinParty);
			SetDisable(_data.disable);
		}
	}

	/// <summary>
	/// For PARTY, a joinParty of NONE or PARTY both use "select_party". Any other status hides the
	/// status mark.
	/// </summary>
	public void SetStatus(STATUS sts, JOIN_PARTY joinParty) {
		switch (sts) {
			case STATUS.PARTY:
				_iconStatus.gameObject.SetActive(true);
				if(joinParty == JOIN_PARTY.TOURNAMENT) {
					_iconStatus.spriteName = "select_tournament";
				} else if(joinParty == JOIN_PARTY.BATTALION) {
					_iconStatus.spriteName = "select_battalion";
				} else {
					_iconStatus.spriteName = "select_party";
				}
				break;
			case STATUS.FAVCHAR:
				_iconStatus.gameObject.SetActive(true);
				_iconStatus.spriteName = "select_mychara";
				break;
			case STATUS.MIKO:
				_iconStatus.gameObject.SetActive(true);
				_iconStatus.spriteName = "select_miko";
				break;
			default:
				_iconStatus.gameObject.SetActive(false);
				break;
		}
	}

    /// <summary>
    /// #21367 架空ゴッド対応
    /// </summary>
    public void SetFalseGodFrame()
    {
        // Draws the false-god frame and the GOD flash whatever the rarity is. It reads the current
        // data, so it is meant to run after Init with non-null data.
        var attrfix = data.attr;
        if (attrfix < 0 || frameAttrName.Count <= attrfix)
        {
            attrfix = 0;
        }
        string frameAtr = frameAttrName[attrfix];

        _attrFrame.spriteName = string.Format("common_frame_falseGOD_{0}", frameAtr);
        _flashIcon.SetSprite(frameRareName[60]);
        _flashIcon.gameObject.SetActive(true);
        isflashframe = true;
    }

	/// <summary>Hides the lock, status and awake marks shown for earlier data.</summary>
	void HideMarks() {
		_lock.gameObject.SetActive(false);
		_iconStatus.gameObject.SetActive(false);
		_awake.gameObject.SetActive(false);
	}

	/// <summary>
	/// The attr and rare fallbacks run before the master comparison. Example: attr 2, rare 40,
	/// master rare 40 gives "common_frame_SR_water". With master rare 30 it gives
	/// "common_frame_falseGOD_water". MR frames always use the "flame" attribute.
	/// </summary>
	public static string FrameSpriteName(int attr, int rare, MasterData.Character master = null) {
		if (attr < 0 || frameAttrName.Count <= attr) {
			attr = 0;
		}
        if (!frameRareName.ContainsKey(rare))
        {
            rare = 10;
        }
        // #25234 「架空ゴッド」対応(突破済み)
        string frameRare = master != null && rare != master.rare ? "falseGOD" : frameRareName[rare];
        string frameAtr = frameAttrName[attr];
        if (frameRare == "MR")
        {
            frameAtr = "flame";
        }
        return string.Format("common_frame_{0}_{1}", frameRare, frameAtr);
	}

	/// <summary>
	/// Uses the same clamp as FrameSpriteName but reads the second table, so attr 3 gives "wood"
	/// instead of "wind".
	/// </summary>
	public static string ResourceAttrName(int attr) {
		if (attr < 0 || frameAttrName2.Count <= attr) {
			attr = 0;
		}
		return frameAttrName2[attr];
	}
	/// <summary>
	/// Any value outside 0–4 becomes 4. Example: -1 and 7 both give "common_frame_gauge_4".
	/// </summary>
	public static string AwakeSpriteName(int awake) {
		if (awake < 0 || 4 < awake) {
			awake = 4;
		}
		return "common_frame_gauge_" + awake.ToString();
	}

    public CharacterIconAsset GetIconAsset()
    {
        return iconAsset;
    }

	/// <summary>
	/// A number of 0 or less shows the mark but keeps the stored select value and the current
	/// label. A positive number requires _data to be non-null. Flashing uses PingPong, and
	/// StopFlash ends it after flashTime. A flashTime of 0 or less flashes until a reset. Without
	/// flash, the mark fades from 0 to 1 in 0.3 s.
	/// </summary>
	public void SelectMark(int number, bool flash = false, float flashTime = 1) {
		isselect = true;
		if (0 < number) {
			_number.text = number.ToString();
			if (!disableSelectNumber) {
				_number.gameObject.SetActive(true);
			}
			_data.select = number;
		}
		_select.gameObject.SetActive(true);
		if (flash) {
			_select.style = UITweener.Style.PingPong;
			if (0 < flashTime) {
				Invoke("StopFlash", flashTime);
			}
		} else {
			_select.style = UITweener.Style.Once;
			_select.from = 0f;
			_select.to = 1f;
			_select.duration = 0.3f;
		}
		_select.PlayForward();
	}
	public void DeselectMark() {
		// Plays the fade backwards. The select object stays active and the number label is left as
		// it is.
		_select.PlayReverse();
		isselect = false;
		_data.select = 0;
	}
	/// <summary>
	/// 選択状態をリセットする
	/// </summary>
	/// <param name="iconOnly">アイコンだけ非表示にする</param>
	public void ResetSelect(bool iconOnly = false) {
		// Unlike DeselectMark, this snaps the tween back to its start and hides the mark at once.
		// With iconOnly, _data.select is kept, so ReSelect can restore the mark later.
		_select.ResetToBeginning();
		_select.gameObject.SetActive(false);
		isselect = false;
		if(!iconOnly) {
			_data.select = 0;
		}
	}

	public void ReSelect() {
		if (_data.select > 0) {
			SelectMark(_data.select);
		} else {
			DeselectMark();
		}
	}

	/// <summary>
	/// Changes only the label text. _data.select keeps its value.
	/// </summary>
	public void Renumber(int number) {
		_number.text = number.ToString ();
	}

	public bool IsSelected() {
		return isselect;
	}

	/// <summary>
	/// SelectMark calls this by name through Invoke. isselect stays true after it runs.
	/// </summary>
	public void StopFlash() {
		_select.ResetToBeginning();
		_select.gameObject.SetActive(false);
	}
	public void LockMark(bool on) {
		_lock.gameObject.SetActive(on);
	}
	public void SetDisable(bool disable) {
		// The flash follows the disable state. If any step throws, for example because _data is
		// null, the exception is caught and only logged.
		try {
			_data.disable = disable;
			_disableMask.SetActive(disable);
			if (disable) {
				_flashIcon.gameObject.SetActive(false);
			} else if (isflashframe) {
				_flashIcon.gameObject.SetActive(true);
			}
		} catch {
			Debug.Log("is _data null?");
		}
	}
	public bool IsDisable() {
		// Reads whether the mask is shown, not the value of _data.disable.
		return _disableMask.activeSelf;
	}
    public void SetCharinfo(bool setinfo)
    {
        _charInfo.SetActive(setinfo);
    }
	/// <summary>
	/// Every 0.5 s the gauge switches between the two values until Init cancels it. blinkIdx is not
	/// reset here, so which value shows first depends on earlier blinking. Starting from blinkIdx 0
	/// with from 1 and to 3, the gauges shown are 3, 1, 3, and so on.
	/// </summary>
	public void BlinkAwakeMark(int from, int to) {
		blinkAwake = new List<int>{from, to};
		InvokeRepeating("OnBlinkAwakeMark", 0.5f, 0.5f);
	}
	public void OnBlinkAwakeMark() {
		blinkIdx = blinkIdx == 0 ? 1 : 0;
		_awake.spriteName = AwakeSpriteName(blinkAwake[blinkIdx]);
	}
	public void Redraw() {
		if(data != null) {
			// Redraws only records flagged dirty, then clears the flag so the next Redraw skips
			// them.
			if (data.dirty) {
				Init(data, iconAsset);

				data.dirty = false;
			}
		}
	}
	public void OnDown() {
		// Both axes use baseScale.x, and z is set to 1. Example: a base of (2,2,1) becomes
		// (2.1,2.1,1).
		transform.localScale = new Vector3(baseScale.x * 1.05f, baseScale.x * 1.05f, 1);
	}

	public void OnUp() {
		transform.localScale = baseScale;
	}

	public void OnTap() {
		if (_data == null) {
			if (onClickCallback != null) {
				onClickCallback(this);
			}
			return;
		}

		// An icon with data but mid 0 ignores taps entirely.
		if (_data.mid == 0) {
			return;
		}

		if (profile == PROFILE.TAP && !string.IsNullOrEmpty(userID)) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, userID);
		} else if (detail == DETAIL.TAP && !string.IsNullOrEmpty(userID) && !string.IsNullOrEmpty(charaID)) {
			var param = new CharacterDetailData.BootParam();
			param.mid = data.mid;
			param.cid = charaID;
			param.uid = userID;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
		} else {
			if (onClickCallback != null) {
				onClickCallback(this);
			}
		}
	}

	public void OnLongTap() {
		// Unlike OnTap, there is no check for null data or mid 0 here. The detail route reads
		// data.mid.
		if (profile == PROFILE.LONGTAP && !string.IsNullOrEmpty(userID)) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, userID);
		} else if (detail == DETAIL.LONGTAP && !string.IsNullOrEmpty(userID) && !string.IsNullOrEmpty(charaID)) {
			var param = new CharacterDetailData.BootParam();
			param.mid = data.mid;
			param.cid = charaID;
			param.uid = userID;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
		} else {
			if (onLongClickCallback != null) {
				onLongClickCallback(this);
			}
		}
	}

	BoxCollider _collider = null;
	BoxCollider collider {
		get {
			// Fetched on first use and cached afterwards.
			return _collider ?? (_collider = GetComponent<BoxCollider>());
		}
	}
	public bool enbableCollider {
		get {
			return collider.enabled;
		}
		set {
			collider.enabled = value;
		}
	}

	public bool enableAwakeMark {
		get {
			return _awake.gameObject.activeSelf;
		}
		set {
			_awake.gameObject.SetActive(value);
		}
	}

	public void DisableLongTap(bool value = true)
	{
		// Requires a LongTap component on the same GameObject.
		var longTap = GetComponent<LongTap>();
		longTap.disableLongTap = value;
	}

    #region IconInterface
    /// <summary>
    /// Explicit IconInterface members that forward to the MonoBehaviour's own members.
    /// </summary>
    T IconInterface.GetComponent<T>() {
        return GetComponent<T>();
    }

    Transform IconInterface.transform {
        get {
            return transform;
        }
    }

    GameObject IconInterface.gameObject {
        get {
            return gameObject;
        }
    }
    #endregion
    }
