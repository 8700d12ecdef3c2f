/*
 * Drives the material picker for composition: candidate characters, skill books or accessories
 * from compData are listed, marked by tap or by rarity shortcut, and previewed as exp and level
 * for the base. UpdateList rebuilds itemData and at most eight row containers, which
 * variableContent recycles through OnInitializeItem and the size and position callbacks.
 * OnUpdateMultiSelected then mirrors each item's select field into the summary grid and recomputes
 * the preview, so it must follow UpdateList. Confirming runs OnClickDone, then a server check for
 * characters outside awake mode, then the rare confirmation popup, and finally
 * FinishMaterialSelect, which passes the chosen ids to OnFinish.
 */
using Commons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Relies on inherited members used throughout: compData, cmpMode, matType, awakeMode, resetFilter,
/// charaAsset, accsAsset, OnPressReturn and OnFinish.
/// </summary>
public class CompositionMaterialSelect : CompositionContents
{
  /// <summary>
  /// Attribute filter toggles. Each GameObject name must parse as an int, because OnValueChange
  /// uses int.Parse on it, and that number is matched against each material's attr. In accessory
  /// mode Show turns them off and disables their buttons.
  /// </summary>
  public List<UIToggle> toggles = new List<UIToggle>();
  /// <summary>
  /// Objects shown only for character composition. Show deactivates every one of them for
  /// accessories and activates them otherwise.
  /// </summary>
  public List<GameObject> disables = new List<GameObject>();
  /// <summary>
  /// Rarity shortcut toggles. Each toggle's GameObject name is looked up in charaSelectRare or
  /// accsSelectRare. ClearSelectFilter hides toggles whose name is absent from the current table,
  /// and OnPressSelectFilter ignores them.
  /// </summary>
  public List<UIToggle> selectFilterButton = new List<UIToggle>();
  /// <summary>
  /// Maps shortcut toggle names to the rare values compared with each character's rare field. It is
  /// static, so all instances share it, and it is only read.
  /// </summary>
  private static Dictionary<string, int> charaSelectRare = new Dictionary<string, int>()
  {
    {
      "N",
      10
    },
    {
      "HN",
      20
    },
    {
      "R",
      30
    }
  };
  /// <summary>
  /// Accessory counterpart of charaSelectRare. Because it holds only "R", ClearSelectFilter hides
  /// the "N" and "HN" toggles in accessory mode.
  /// </summary>
  private static Dictionary<string, int> accsSelectRare = new Dictionary<string, int>()
  {
    {
      "R",
      30
    }
  };
  /// <summary>
  /// Raised after a successful tap selection, a book count change, a type switch in the tutorial,
  /// and the confirmation steps. Every call site checks it for null first.
  /// </summary>
  public CompositionMaterialSelect.OnEventCallback onSelected;
  /// <summary>
  /// Confirmation popup for the final step. Init points its toEndCallback at FinishMaterialSelect,
  /// so whatever triggers that callback commits the selection through OnFinish.
  /// </summary>
  [SerializeField]
  private CompositionRareConfirmPopup rareConfirmPopup;
  /// <summary>
  /// Icon of the character being strengthened. UpdateList compares against its data by reference to
  /// keep the base out of the candidate list. OnSelect compares its mid and awake with the tapped
  /// item to decide on the tip scene; baseAccsItem plays the same role for accessories.
  /// </summary>
  public CharacterIconBase baseCharaItem;
  public AccessoryIconBase baseAccsItem;
  public UIScrollView scrollView;
  public UISprite slider;
  public GameObject charaPrefab;
  public GameObject accsPrefab;
  public GameObject bookPrefab;
  public GameObject charaBasePrefab;
  public GameObject accsBasePrefab;
  public GameObject listPrefab;
  /// <summary>
  /// Summary grid of the currently selected materials. OnUpdateMultiSelected fills it with
  /// scaled-down copies, and UpdateList empties it.
  /// </summary>
  public UIGrid iconGrid;
  public UILabel charCount;
  public UILabel baselevel;
  public UILabel baseName;
  public UILabel sortButtonLabel;
  public UILabel selectedCount;
  public UIToggle skillToggle;
  public UIToggle abilityToggle;
  public List<UISprite> viewSprites;
  /// <summary>
  /// Recycling scroll content. Its childrens are the row containers built by UpdateList, and Awake
  /// wires its four callbacks.
  /// </summary>
  public UIScrollVariableContent variableContent;
  public UILabel nextExp;
  public UILabel getExp;
  public UILabel currLv;
  public UILabel nextLv;
  public UITable filterTable;
  public GameObject filter1;
  public GameObject filter2;
  public GameObject iconPanel;
  public GameObject viewPanel;
  public GameObject listPanel;
  public UIGrid buttonGrid;
  public LongTap clearButton;
  public GameObject selectFilter;
  public UIGrid selectFilterGrid;
  public GameObject okButtonObj;
  public GameObject charaHeader;
  public GameObject normalHeader;
  public GameObject viewIconChara;
  public GameObject viewIconNormal;
  public GameObject bookBackground;
  public GameObject charaMask;
  public GameObject bookMask;
  public GameObject bookButton;
  public UIPopup awakeNoticePopup;
  public UISprite decoSprite;
  public UILabel cmpLabel;
  public CompositionCheckMaterial checkMaterialPopup;
  /// <summary>
  /// Current sort key and order. LoadSortParam loads it from PlayerPrefs and OnSelectedSort
  /// replaces it. Its mode (book, character or equipment) must match matType and cmpMode, so it is
  /// reloaded whenever those change.
  /// </summary>
  private SortMenu.Result sortStatus;
  private CompositionMaterialSelect.VIEWTYPE viewType;
  /// <summary>
  /// Attribute numbers currently switched on. An empty list means no attribute filtering, not an
  /// empty result.
  /// </summary>
  private List<int> filters = new List<int>();
  /// <summary>
  /// Upper limit on selected materials. For books it counts copies, not kinds.
  /// </summary>
  private int maxSelect = 10;
  /// <summary>
  /// Awake-mode budget. The base's awake value, plus every selected item's awake value, plus the
  /// number of selected items, may not exceed this.
  /// </summary>
  private int maxAwakeSelect = 4;
  /// <summary>
  /// The filtered, ordered items behind the scroll list, one entry per cell. It holds Accessory,
  /// SkillBook or Char objects depending on mode, and readers cast with as, so its contents must
  /// match the current mode.
  /// </summary>
  private List<object> itemData = new List<object>();
  /// <summary>
  /// Row height in pixels for fixed-height rows (icon rows and book rows). OnRealIndex and
  /// OnRealItemPos use it to convert between a row number and a position.
  /// </summary>
  private int iconHeight = 120;
  private bool useAbilityFilter;
  private bool useSkillFilter;
  private bool isTween;
  /// <summary>
  /// First row container from the most recent UpdateList run during the tutorial. Only
  /// GetSelectableCharIcon reads it.
  /// </summary>
  private ItemContainer firstContainer;

  public GameObject confirmOkButtonObj
  {
    get
    {
      return this.rareConfirmPopup.okButtonObj;
    }
  }

  /// <summary>
  /// PlayerPrefs keys are prefixed with the parent SceneRoot's scene id, so each scene hosting this
  /// panel keeps its own sort. The parent is looked up on every access, so the panel must sit under
  /// a SceneRoot whenever sorts are loaded or saved.
  /// </summary>
  private string sortCharKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterMaterialSort";
    }
  }

  private string orderCharKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterMaterialOrder";
    }
  }

  private string sortBookKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookMaterialSort";
    }
  }

  private string orderBookKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookMaterialOrder";
    }
  }

  private string sortAccsKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessoryMaterialSort";
    }
  }

  private string orderAccsKey
  {
    get
    {
      return this.GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessoryMaterialOrder";
    }
  }

  /// <summary>
  /// Wires the base icon taps and the four scroll callbacks. These hookups happen only here, not in
  /// Init or Show, so they hold for the component's whole lifetime.
  /// </summary>
  public void Awake()
  {
    this.baseCharaItem.onClickCallback = new CharacterIconBase.OnClickCallback(this.OnTapBaseDetail);
    this.baseCharaItem.onLongClickCallback = new CharacterIconBase.OnClickCallback(this.OnLongTapBaseDetail);
    this.baseAccsItem.onClickCallback = new AccessoryIconBase.OnClickCallback(this.OnTapBaseDetail);
    this.baseAccsItem.onLongClickCallback = new AccessoryIconBase.OnClickCallback(this.OnLongTapBaseDetail);
    this.variableContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.OnInitializeItem);
    this.variableContent.onItemSize = new UIScrollVariableContent.OnItemSize(this.OnItemSize);
    this.variableContent.onRealIndex = new UIScrollVariableContent.OnRealIndex(this.OnRealIndex);
    this.variableContent.onRealItemPos = new UIScrollVariableContent.OnRealItemPos(this.OnRealItemPos);
  }

  /// <summary>
  /// Resets state for a fresh entry: icon view, no attribute filter, and skill and ability filters
  /// off. Toggle values are assigned directly here, so they animate, unlike the SetToggle calls in
  /// Show. It also routes both popups' end callbacks into this panel, which the whole confirmation
  /// chain depends on.
  /// </summary>
  public override void Init(Composition comp)
  {
    base.Init(comp);
    this.viewType = CompositionMaterialSelect.VIEWTYPE.ICON;
    this.filters.Clear();
    using (List<UIToggle>.Enumerator enumerator = this.toggles.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.value = false;
    }
    this.useAbilityFilter = false;
    this.useSkillFilter = false;
    this.skillToggle.value = false;
    this.abilityToggle.value = false;
    this.rareConfirmPopup.toEndCallback = new CompositionRareConfirmPopup.ToEndCallback(this.FinishMaterialSelect);
    this.checkMaterialPopup.toEndCallback = new CompositionCheckMaterial.ToEndCallback(this.FinishMaterialCheck);
  }

  /// <summary>
  /// Prepares the panel each time it appears. It reloads the saved sort for the current mode,
  /// re-finds the base entry inside the material list, sorts the lists, switches the UI between the
  /// accessory and character layouts, applies awake-mode geometry and rebuilds the list. The
  /// resetFilter flag is consumed here and cleared at the end, so filters are reset only on the
  /// first Show after the flag is set.
  /// </summary>
  public override void Show(AssetBundleLoader loader, CompositionContents.OnFinishCallback callback)
  {
    base.Show(loader, callback);
    this.LoadSortParam();
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      // compData.baseAccsData identifies the base only by eid. The matching object from the
      // accessories list is stored as baseAccs, so UpdateCompStatus reads the same instance the
      // list uses. If no eid matches, baseAccs keeps whatever value it had before.
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (this.compData.baseAccsData.eid == current.eid)
          {
            this.compData.baseAccs = current;
            break;
          }
        }
      }
      // Sorting reorders compData's own lists, so UpdateList later walks them in this order and
      // ResetNumber numbers selections by it.
      this.compData.SortAccessory(this.sortStatus);
      using (List<GameObject>.Enumerator enumerator = this.disables.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.gameObject.SetActive(false);
      }
      this.baseCharaItem.gameObject.SetActive(false);
      this.baseAccsItem.gameObject.SetActive(true);
      this.baseAccsItem.Init(this.compData.baseAccsData, this.accsAsset, null);
      MasterData.Equipment equipment = MonoSingleton<DataManager>.instance.GetEquipment(this.compData.baseAccsData.mid);
      this.baseName.text = equipment == null ? string.Empty : equipment.name;
      this.filter1.gameObject.SetActive(true);
      this.filter2.gameObject.SetActive(false);
      // UpdateList ignores attribute filters for accessories, so each toggle is switched off
      // without animation and its button disabled.
      using (List<UIToggle>.Enumerator enumerator = this.toggles.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          UIToggle current = enumerator.Current;
          this.SetToggle(current, false);
          current.GetComponent<UIButton>().isEnabled = false;
        }
      }
    }
    else
    {
      // Same lookup for characters, by cid. The found entry becomes baseChar, which is the
      // instance UpdateCompStatus reads exp and level from.
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (this.compData.baseCharaData.cid == current.cid)
          {
            this.compData.baseChar = current;
            break;
          }
        }
      }
      if (this.matType == Composition.MATTYPE.BOOK)
        this.compData.SortBook(this.sortStatus);
      else
        this.compData.SortCharacter(this.sortStatus);
      using (List<GameObject>.Enumerator enumerator = this.disables.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.gameObject.SetActive(true);
      }
      this.baseCharaItem.gameObject.SetActive(true);
      this.baseAccsItem.gameObject.SetActive(false);
      this.baseCharaItem.Init(this.compData.baseCharaData, this.charaAsset, null);
      MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(this.compData.baseCharaData.mid);
      this.baseName.text = character == null ? string.Empty : character.name;
      this.filter1.gameObject.SetActive(true);
      // The second filter row is hidden in awake mode.
      this.filter2.gameObject.SetActive(this.awakeMode != Composition.AWAKE.ON);
      // For characters, the attribute toggles keep their state unless a reset was requested and
      // compData allows one. The buttons are re-enabled in either case, undoing what accessory
      // mode did.
      using (List<UIToggle>.Enumerator enumerator = this.toggles.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          UIToggle current = enumerator.Current;
          if (this.resetFilter && this.compData.enableReset)
            this.SetToggle(current, false);
          current.GetComponent<UIButton>().isEnabled = true;
        }
      }
    }
    // The skill and ability evolution filters follow the same reset condition as the attribute
    // toggles.
    if (this.resetFilter && this.compData.enableReset)
    {
      this.useAbilityFilter = false;
      this.useSkillFilter = false;
      this.SetToggle(this.skillToggle, false);
      this.SetToggle(this.abilityToggle, false);
    }
    // Awake mode hides the summary icon panel and the clear button and gives the scroll area more
    // height: clip height 620 instead of 460 and slider 580 instead of 420. The view and list
    // panels are repositioned to match.
    if (this.awakeMode == Composition.AWAKE.ON)
    {
      this.iconPanel.SetActive(false);
      this.viewPanel.transform.localPosition = new Vector3(0.0f, -30f, 0.0f);
      this.listPanel.transform.localPosition = new Vector3(0.0f, -35f, 0.0f);
      this.scrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0.0f, 0.0f, 550f, 620f);
      this.slider.height = 580;
      this.clearButton.gameObject.SetActive(false);
    }
    else
    {
      this.iconPanel.SetActive(true);
      this.viewPanel.transform.localPosition = new Vector3(0.0f, -100f, 0.0f);
      this.listPanel.transform.localPosition = new Vector3(0.0f, 30f, 0.0f);
      this.scrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0.0f, 0.0f, 550f, 460f);
      this.slider.height = 420;
      this.clearButton.gameObject.SetActive(true);
    }
    // ClearSelectFilter changes which shortcut toggles are visible, so the grids and table are
    // repositioned afterwards to lay out the buttons that remain.
    this.ClearSelectFilter();
    this.buttonGrid.Reposition();
    this.filterTable.Reposition();
    this.selectFilterGrid.Reposition();
    // UpdateList must run before OnUpdateMultiSelected, because it empties the summary grid that
    // OnUpdateMultiSelected then refills from the select fields.
    this.UpdateList();
    this.OnUpdateMultiSelected();
    this.resetFilter = false;
  }

  /// <summary>
  /// Sets a toggle without its transition by turning instantTween on only for the assignment.
  /// instantTween is always set back to false afterwards, even if it was true beforehand.
  /// </summary>
  private void SetToggle(UIToggle toggle, bool value)
  {
    toggle.instantTween = true;
    toggle.value = value;
    toggle.instantTween = false;
  }

  /// <summary>
  /// Switches between skill books and characters. Only a button named "book" selects books; any
  /// other name selects characters, and nothing happens if the type is unchanged. The saved sort
  /// for the new type is loaded and applied before the rebuild. OnClickResetButton then clears all
  /// selections and refreshes the summary, and in the tutorial onSelected is raised afterwards.
  /// </summary>
  public void OnChangeType(GameObject button)
  {
    Composition.MATTYPE matType = button.name == "book" ? Composition.MATTYPE.BOOK : Composition.MATTYPE.CHARACTER;
    if (this.matType == matType)
      return;
    this.matType = matType;
    this.LoadSortParam();
    if (this.matType == Composition.MATTYPE.BOOK)
      this.compData.SortBook(this.sortStatus);
    else
      this.compData.SortCharacter(this.sortStatus);
    this.ClearSelectFilter();
    this.UpdateList();
    this.OnClickResetButton();
    if (!MonoSingleton<ProtocolManager>.instance.isTutorial || this.onSelected == null)
      return;
    this.onSelected();
  }

  /// <summary>
  /// Chooses the header. The character header is used only for character composition outside awake
  /// mode; its book and character variants differ in masks, the shortcut row and the book
  /// background. Every other case uses the normal header, whose character view icon appears only
  /// for character composition. Called at the end of every UpdateList.
  /// </summary>
  private void UpdateHeader()
  {
    if (this.cmpMode == Composition.MODE.CHARACTER && this.awakeMode != Composition.AWAKE.ON)
    {
      this.charaHeader.SetActive(true);
      this.normalHeader.SetActive(false);
      if (this.matType == Composition.MATTYPE.BOOK)
      {
        this.viewIconChara.SetActive(false);
        this.charaMask.SetActive(false);
        this.bookMask.SetActive(true);
        this.selectFilter.SetActive(false);
        this.bookBackground.SetActive(true);
      }
      else
      {
        this.viewIconChara.SetActive(true);
        this.charaMask.SetActive(true);
        this.bookMask.SetActive(false);
        this.selectFilter.SetActive(true);
        this.bookBackground.SetActive(false);
      }
    }
    else
    {
      this.charaHeader.SetActive(false);
      this.normalHeader.SetActive(true);
      this.viewIconNormal.SetActive(this.cmpMode == Composition.MODE.CHARACTER);
      this.selectFilter.SetActive(true);
      this.bookBackground.SetActive(false);
    }
  }

  /// <summary>
  /// Turns every rarity shortcut off without animation and shows only those named in the current
  /// mode's table. Accessory mode keeps only "R" visible, and character mode keeps "N", "HN" and
  /// "R". Selections made through the shortcuts are left in place.
  /// </summary>
  private void ClearSelectFilter()
  {
    Dictionary<string, int> rareTable = this.cmpMode == Composition.MODE.ACCESSORY ? CompositionMaterialSelect.accsSelectRare : CompositionMaterialSelect.charaSelectRare;
    using (List<UIToggle>.Enumerator enumerator = this.selectFilterButton.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        UIToggle current = enumerator.Current;
        current.instantTween = true;
        current.gameObject.SetActive(rareTable.ContainsKey(current.name));
        current.value = false;
        current.instantTween = false;
      }
    }
  }

  /// <summary>
  /// Builds a fresh sortStatus for the current mode from PlayerPrefs. Missing keys default to 1,
  /// and stored ints are cast straight to the enums with no range check. Books store bookType,
  /// characters and accessories store sortType, and every mode stores orderType.
  /// </summary>
  public void LoadSortParam()
  {
    if (this.cmpMode == Composition.MODE.CHARACTER)
    {
      if (this.matType == Composition.MATTYPE.BOOK)
      {
        this.sortStatus = new SortMenu.Result(SortMenu.MODE.BOOK);
        this.sortStatus.bookType = (SortMenu.BOO_KTYPE) PlayerPrefs.GetInt(this.sortBookKey, 1);
        this.sortStatus.orderType = (SortMenu.ORDER_TYPE) PlayerPrefs.GetInt(this.orderBookKey, 1);
      }
      else
      {
        this.sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
        this.sortStatus.sortType = (SortMenu.TYPE) PlayerPrefs.GetInt(this.sortCharKey, 1);
        this.sortStatus.orderType = (SortMenu.ORDER_TYPE) PlayerPrefs.GetInt(this.orderCharKey, 1);
      }
    }
    else
    {
      this.sortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
      this.sortStatus.sortType = (SortMenu.TYPE) PlayerPrefs.GetInt(this.sortAccsKey, 1);
      this.sortStatus.orderType = (SortMenu.ORDER_TYPE) PlayerPrefs.GetInt(this.orderAccsKey, 1);
    }
  }

  /// <summary>
  /// Writes the current sortStatus under the keys for the current mode. The keys are chosen from
  /// cmpMode and matType at call time, so this must run before either changes, or the values land
  /// under another mode's keys. Does nothing if no sort has been loaded yet.
  /// </summary>
  public void SaveSortParam()
  {
    if (this.sortStatus == null)
      return;
    if (this.cmpMode == Composition.MODE.CHARACTER)
    {
      if (this.matType == Composition.MATTYPE.BOOK)
      {
        PlayerPrefs.SetInt(this.sortBookKey, (int) this.sortStatus.bookType);
        PlayerPrefs.SetInt(this.orderBookKey, (int) this.sortStatus.orderType);
      }
      else
      {
        PlayerPrefs.SetInt(this.sortCharKey, (int) this.sortStatus.sortType);
        PlayerPrefs.SetInt(this.orderCharKey, (int) this.sortStatus.orderType);
      }
    }
    else
    {
      PlayerPrefs.SetInt(this.sortAccsKey, (int) this.sortStatus.sortType);
      PlayerPrefs.SetInt(this.orderAccsKey, (int) this.sortStatus.orderType);
    }
  }

  /// <summary>
  /// Returns the selection as icon data. For books, select is a copy count, so each book expands to
  /// that many entries, each a new SkillBook with a unique cid. For characters, select is an order
  /// number, and every entry above zero is returned once, in list order.
  /// </summary>
  private List<CharacterIcon.Data> GetSelectedMaterials()
  {
    if (this.matType == Composition.MATTYPE.BOOK)
    {
      List<CharacterIcon.Data> bookCopies = new List<CharacterIcon.Data>();
      using (List<CompositionData.SkillBook>.Enumerator enumerator1 = this.compData.books.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          CompositionData.SkillBook book = enumerator1.Current;
          for (int index = 0; index < book.select; ++index)
          {
            CompositionData.SkillBook skillBook = new CompositionData.SkillBook(book);
            // Packs the skill id into the high bits and the copy index into the low 16 bits. For
            // example, skillid 3 with index 2 gives 3 << 16 | 2 = 196610, so cid "196610".
            // Distinct cids let OnUpdateMultiSelected track each copy as its own summary icon, and
            // they stay unique while index is below 65536.
            skillBook.cid = (book.skillid << 16 | index).ToString();
            bookCopies.Add(skillBook);
          }
        }
      }
      return bookCopies;
    }
    return this.compData.materials.Where<CompositionData.Char>(c => c.select > 0).Cast<CharacterIcon.Data>().ToList<CharacterIcon.Data>();
  }

  /// <summary>
  /// Collects the skills carried by the selection for the confirmation popup. Books contribute one
  /// skill per selected kind, however many copies are chosen. Characters contribute both their
  /// skills and pskills lists.
  /// </summary>
  private MasterData.Skill[] GetSkillOfSelectedMaterial()
  {
    if (this.matType == Composition.MATTYPE.BOOK)
      return this.compData.books.Where<CompositionData.SkillBook>(b => b.select > 0).Select<CompositionData.SkillBook, MasterData.Skill>(b => b.skill).ToArray<MasterData.Skill>();
    List<MasterData.Skill> skillList = new List<MasterData.Skill>();
    using (IEnumerator<CompositionData.Char> enumerator = this.compData.materials.Where<CompositionData.Char>(ch => ch.select > 0).GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CompositionData.Char current = enumerator.Current;
        skillList.AddRange(current.skills);
        skillList.AddRange(current.pskills);
      }
    }
    return skillList.ToArray();
  }

  /// <summary>
  /// The Select(c =&gt; c) is an identity projection. The result is every accessory with select
  /// above zero, in list order.
  /// </summary>
  private List<CompositionData.Accessory> GetSelectedAccessories()
  {
    return this.compData.accessories.Select<CompositionData.Accessory, CompositionData.Accessory>(c => c).Where<CompositionData.Accessory>(c => c.select > 0).ToList<CompositionData.Accessory>();
  }

  /// <summary>
  /// Brings the summary grid and counters in line with the select fields. Existing summary icons
  /// are kept if their id is still selected and destroyed otherwise; icons are then added for
  /// selected ids not yet shown, so unchanged selections are not rebuilt. The counter shows the
  /// selected count against maxSelect, counting copies for books. It ends with UpdateCompStatus, so
  /// the exp preview always follows the selection.
  /// </summary>
  private void OnUpdateMultiSelected()
  {
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      List<CompositionData.Accessory> selectedAccessories = this.GetSelectedAccessories();
      this.selectedCount.text = Localization.Format("ACCE_DISPO_LUMP_RELEASE_FORMAT", selectedAccessories.Count, this.maxSelect);
      List<string> selectedEids = selectedAccessories.Select<CompositionData.Accessory, string>(c => c.eid).ToList<string>();
      List<string> shownEids = new List<string>();
      // Ids already on screen are recorded so that the loop below creates only the missing ones.
      foreach (AccessoryIconBase current in this.iconGrid.GetComponentsInChildren<AccessoryIconBase>())
      {
        if (selectedEids.Contains(current.data.eid))
          shownEids.Add(current.data.eid);
        else
          NGUITools.Destroy(current.gameObject);
      }
      using (List<CompositionData.Accessory>.Enumerator enumerator = selectedAccessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (!shownEids.Contains(current.eid))
          {
            // Summary icons are drawn at 0.52 scale and take no input. Each gets a copy of the
            // data with lock, select number and disabled state cleared, so the summary never shows
            // a number or a greyed look, and the list entry itself is left untouched.
            AccessoryIconBase summaryIcon = NGUITools.AddChild(this.iconGrid.gameObject, this.accsBasePrefab).GetComponent<AccessoryIconBase>();
            summaryIcon.transform.localScale = new Vector3(0.52f, 0.52f, 0.52f);
            summaryIcon.enableCollider = false;
            AccessoryIcon.Data data = new AccessoryIcon.Data(current);
            data.flock = 0;
            data.select = 0;
            data.disable = false;
            summaryIcon.Init(data, this.accsAsset, null);
          }
        }
      }
    }
    else
    {
      List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
      this.selectedCount.text = Localization.Format("ACCE_DISPO_LUMP_RELEASE_FORMAT", selectedMaterials.Count, this.maxSelect);
      List<string> selectedCids = selectedMaterials.Select<CharacterIcon.Data, string>(c => c.cid).ToList<string>();
      List<string> shownCids = new List<string>();
      foreach (CharacterIconBase current in this.iconGrid.GetComponentsInChildren<CharacterIconBase>())
      {
        if (selectedCids.Contains(current.data.cid))
          shownCids.Add(current.data.cid);
        else
          NGUITools.Destroy(current.gameObject);
      }
      using (List<CharacterIcon.Data>.Enumerator enumerator = selectedMaterials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CharacterIcon.Data current = enumerator.Current;
          if (!shownCids.Contains(current.cid))
          {
            CharacterIconBase summaryIcon = NGUITools.AddChild(this.iconGrid.gameObject, this.charaBasePrefab).GetComponent<CharacterIconBase>();
            summaryIcon.transform.localScale = new Vector3(0.52f, 0.52f, 0.52f);
            summaryIcon.enbableCollider = false;
            CharacterIcon.Data data = new CharacterIcon.Data(current);
            data.flock = 0;
            data.select = 0;
            data.disable = false;
            summaryIcon.Init(data, this.charaAsset, null);
          }
        }
      }
    }
    this.iconGrid.Reposition();
    this.UpdateCompStatus();
  }

  /// <summary>
  /// Previews the composition result. Gained exp is the sum of matrexp over selected items, with
  /// books multiplied by their copy count: a book with matrexp 500 and select 3 adds 1500. The
  /// base's exp plus that total gives the level after composition and the exp still needed for the
  /// next level, both through Composition helpers bounded by maxlevel. With no base entry,
  /// placeholder texts are shown.
  /// </summary>
  private void UpdateCompStatus()
  {
    int gainedExp = 0;
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (current.select > 0)
            gainedExp += current.matrexp;
        }
      }
      CompositionData.Accessory baseAccs = this.compData.baseAccs;
      if (baseAccs != null)
      {
        int afterLevel = Composition.GetAfterLevel(baseAccs.exp + gainedExp, baseAccs.maxlevel);
        long afterNextExp = Composition.GetAfterNextExp(baseAccs.exp + gainedExp, afterLevel, baseAccs.maxlevel);
        // A negative remaining exp is displayed as 0.
        if (afterNextExp < 0L)
          afterNextExp = 0L;
        // Pads the number to nine digits with leading zeros inside a separate color tag, which
        // differs by awake mode. For 1234 the length is 4, so five zeros come before it: "00000"
        // then "1234 EXP". Numbers with nine or more digits are printed unpadded.
        int length = afterNextExp.ToString().Length;
        if (length < 9)
        {
          if (this.awakeMode == Composition.AWAKE.ON)
            this.nextExp.text = string.Format("[D08080]{0}[-]{1} EXP", new string('0', 9 - length), afterNextExp);
          else
            this.nextExp.text = string.Format("[76D0DB]{0}[-]{1} EXP", new string('0', 9 - length), afterNextExp);
        }
        else
          this.nextExp.text = string.Format("{0} EXP", afterNextExp);
        this.getExp.text = gainedExp.ToString();
        this.currLv.text = Localization.Format("CMPS_LV_FROM_FORMAT", new object[1]
        {
          baseAccs.level.ToString()
        });
        this.nextLv.text = string.Format("Lv.{0}", afterLevel);
      }
      else
      {
        this.nextExp.text = "-- EXP";
        this.getExp.text = "0";
        this.currLv.text = string.Empty;
        this.nextLv.text = string.Empty;
      }
    }
    else
    {
      if (this.matType == Composition.MATTYPE.BOOK)
      {
        using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CompositionData.SkillBook current = enumerator.Current;
            if (current.select > 0)
              gainedExp += current.matrexp * current.select;
          }
        }
      }
      else
      {
        using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CompositionData.Char current = enumerator.Current;
            if (current.select > 0)
              gainedExp += current.matrexp;
          }
        }
      }
      CompositionData.Char baseChar = this.compData.baseChar;
      if (baseChar != null)
      {
        int afterLevel = Composition.GetAfterLevel(baseChar.exp + gainedExp, baseChar.maxlevel);
        long afterNextExp = Composition.GetAfterNextExp(baseChar.exp + gainedExp, afterLevel, baseChar.maxlevel);
        if (afterNextExp < 0L)
          afterNextExp = 0L;
        int length = afterNextExp.ToString().Length;
        if (length < 9)
        {
          if (this.awakeMode == Composition.AWAKE.ON)
            this.nextExp.text = string.Format("[D08080]{0}[-]{1} EXP", new string('0', 9 - length), afterNextExp);
          else
            this.nextExp.text = string.Format("[76D0DB]{0}[-]{1} EXP", new string('0', 9 - length), afterNextExp);
        }
        else
          this.nextExp.text = string.Format("{0} EXP", afterNextExp);
        this.getExp.text = gainedExp.ToString();
        this.currLv.text = Localization.Format("CMPS_LV_FROM_FORMAT", new object[1]
        {
          baseChar.level.ToString()
        });
        this.nextLv.text = string.Format("Lv.{0}", afterLevel);
      }
      else
      {
        this.nextExp.text = "-- EXP";
        this.getExp.text = "0";
        this.currLv.text = string.Empty;
        this.nextLv.text = string.Empty;
      }
    }
  }

  /// <summary>
  /// Handles a rarity shortcut press by replacing the whole selection. All select fields are
  /// cleared first. The shown, enabled items are then sorted by rare ascending, then level
  /// ascending, then higher id first; the shown items come from itemData, so the current filters
  /// apply. Those whose rare belongs to an active shortcut are picked in that order, up to
  /// maxSelect, and visible icons are then told to ReSelect so their marks follow the data.
  /// </summary>
  public void OnPressSelectFilter(GameObject go)
  {
    List<ItemContainer> itemContainerList = this.variableContent.childrens.Select<Transform, ItemContainer>(t => t.GetComponent<ItemContainer>()).Where<ItemContainer>(c => c != null).ToList<ItemContainer>();
    // A toggle adds its rare value only if it is visible, switched on and named in the current
    // mode's table.
    HashSet<int> selectedRares = new HashSet<int>();
    Dictionary<string, int> rareTable = this.cmpMode == Composition.MODE.ACCESSORY ? CompositionMaterialSelect.accsSelectRare : CompositionMaterialSelect.charaSelectRare;
    using (List<UIToggle>.Enumerator enumerator = this.selectFilterButton.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        UIToggle current = enumerator.Current;
        int rare;
        if (current.gameObject.activeSelf && current.value && rareTable.TryGetValue(current.name, out rare))
          selectedRares.Add(rare);
      }
    }
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      List<CompositionData.Accessory> candidates = Enumerable.Where<CompositionData.Accessory>(this.itemData.Cast<CompositionData.Accessory>().ToList<CompositionData.Accessory>(), c => !c.disable).ToList<CompositionData.Accessory>();
      candidates.Sort((a, b) =>
      {
        if (a.rare != b.rare)
          return a.rare - b.rare;
        return a.level != b.level ? a.level - b.level : Math.Sign(b.id - a.id);
      });
      int pickedCount = 0;
      int awakeSum = this.compData.baseAccsData.awake;
      using (List<CompositionData.Accessory>.Enumerator enumerator = candidates.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (selectedRares.Contains(current.rare))
          {
            // In awake mode, a candidate that would push base awake plus selected awake plus count
            // past maxAwakeSelect is skipped, but the scan goes on, so a later candidate with a
            // lower awake value can still fit. Example: with base awake 0 and every candidate at
            // awake 0, the checks give 1, 2, 3, 4 and then 5, so four are picked.
            if (this.awakeMode == Composition.AWAKE.ON && awakeSum + current.awake + pickedCount + 1 > this.maxAwakeSelect)
              continue;
            awakeSum += current.awake;
            // Select numbers run 1, 2, 3 in pick order, so the lowest rarity and level receive the
            // first numbers.
            current.select = pickedCount + 1;
            ++pickedCount;
            if (pickedCount >= this.maxSelect)
              break;
          }
        }
      }
      using (List<ItemContainer>.Enumerator enumerator1 = itemContainerList.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          using (IEnumerator<AccessoryIcon> enumerator2 = enumerator1.Current.Items<AccessoryIcon>().GetEnumerator())
          {
            while (enumerator2.MoveNext())
            {
              AccessoryIcon current = enumerator2.Current;
              if (current.data != null)
                current.ReSelect();
            }
          }
        }
      }
    }
    else
    {
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      List<CompositionData.Char> candidates = Enumerable.Where<CompositionData.Char>(this.itemData.Cast<CompositionData.Char>().ToList<CompositionData.Char>(), c => !c.disable).ToList<CompositionData.Char>();
      candidates.Sort((a, b) =>
      {
        if (a.rare != b.rare)
          return a.rare - b.rare;
        return a.level != b.level ? a.level - b.level : Math.Sign(b.id - a.id);
      });
      int pickedCount = 0;
      int awakeSum = this.compData.baseCharaData.awake;
      using (List<CompositionData.Char>.Enumerator enumerator = candidates.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (selectedRares.Contains(current.rare))
          {
            if (this.awakeMode == Composition.AWAKE.ON && awakeSum + current.awake + pickedCount + 1 > this.maxAwakeSelect)
              continue;
            awakeSum += current.awake;
            current.select = pickedCount + 1;
            ++pickedCount;
            if (pickedCount >= this.maxSelect)
              break;
          }
        }
      }
      using (List<ItemContainer>.Enumerator enumerator1 = itemContainerList.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          ItemContainer container = enumerator1.Current;
          // The item type requested from each row depends on the view. CharacterIcon is used for
          // icon view or book type, and CompositionCharItemFrame for the character list view. This
          // matches the check in OnChangeLockState.
          if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON || this.matType == Composition.MATTYPE.BOOK)
          {
            using (IEnumerator<CharacterIcon> enumerator2 = container.Items<CharacterIcon>().GetEnumerator())
            {
              while (enumerator2.MoveNext())
              {
                CharacterIcon icon = enumerator2.Current;
                if (icon.data != null)
                  icon.ReSelect();
              }
            }
          }
          else
          {
            using (IEnumerator<CompositionCharItemFrame> enumerator2 = container.Items<CompositionCharItemFrame>().GetEnumerator())
            {
              while (enumerator2.MoveNext())
              {
                CompositionCharItemFrame frame = enumerator2.Current;
                if (frame.data != null)
                  frame.ReSelect();
              }
            }
          }
        }
      }
    }
    this.OnUpdateMultiSelected();
  }

  public List<CharacterIcon.Data> GetMultiSelected2()
  {
    return new List<CharacterIcon.Data>();
  }

  /// <summary>
  /// Syncs the filters list with the attribute toggles, using each toggle's name parsed as an int;
  /// a non-numeric name throws. The list is rebuilt only when some attribute was actually added or
  /// removed, so change events with no net effect do nothing.
  /// </summary>
  public void OnValueChange()
  {
    bool filtersChanged = false;
    using (List<UIToggle>.Enumerator enumerator = this.toggles.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        UIToggle current = enumerator.Current;
        int attr = int.Parse(current.name);
        if (current.value)
        {
          if (!this.filters.Contains(attr))
          {
            this.filters.Add(attr);
            filtersChanged = true;
          }
        }
        else if (this.filters.Contains(attr))
        {
          this.filters.Remove(attr);
          filtersChanged = true;
        }
      }
    }
    if (!filtersChanged)
      return;
    this.UpdateList();
    this.OnUpdateMultiSelected();
  }

  /// <summary>
  /// Handles the skill and ability evolution filters, told apart by the sender's name; any other
  /// name is ignored. Each flag is copied from its toggle, and the list is rebuilt only when the
  /// value really changed.
  /// </summary>
  public void OnChangeSkillFilter(GameObject go)
  {
    if (go.name == "skill")
    {
      if (this.useSkillFilter == this.skillToggle.value)
        return;
      this.useSkillFilter = this.skillToggle.value;
      this.UpdateList();
      this.OnUpdateMultiSelected();
    }
    else
    {
      if (!(go.name == "ability") || this.useAbilityFilter == this.abilityToggle.value)
        return;
      this.useAbilityFilter = this.abilityToggle.value;
      this.UpdateList();
      this.OnUpdateMultiSelected();
    }
  }

  /// <summary>
  /// Tap handler for character icons, list frames and accessory icons; disabled items are ignored.
  /// Tapping a selected item unmarks it and renumbers the rest. Otherwise the item gets the next
  /// number, selected count plus one, if it passes the mode's limit: the awake budget in awake
  /// mode, maxSelect otherwise. The summary and preview refresh at the end unless a limit or a
  /// failed component lookup returns early.
  /// </summary>
  private void OnSelect(IconInterface item)
  {
    if (item.IsDisable())
      return;
    if (item.IsSelected())
    {
      item.DeselectMark();
      this.ResetNumber();
    }
    else if (this.awakeMode == Composition.AWAKE.ON)
    {
      // Awake check, worked: base awake 1, one selected material with awake 1, and a tapped item
      // with awake 0 give awakeSum 2 and materialCount 2. The total, 4, is not above
      // maxAwakeSelect 4, so the tap is allowed. A further awake-0 tap gives 2 + 3 = 5, and the
      // notice popup appears instead.
      int materialCount = 0;
      int awakeSum = 0;
      if (this.cmpMode == Composition.MODE.ACCESSORY)
      {
        awakeSum = this.compData.baseAccsData.awake;
        using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CompositionData.Accessory current = enumerator.Current;
            if (current.select > 0)
            {
              ++materialCount;
              awakeSum += current.awake;
            }
          }
        }
        AccessoryIcon accessoryIcon = item.GetComponent<AccessoryIcon>();
        if (accessoryIcon == null)
          return;
        awakeSum += accessoryIcon.data.awake;
      }
      else
      {
        awakeSum = this.compData.baseCharaData.awake;
        using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CompositionData.Char current = enumerator.Current;
            if (current.select > 0)
            {
              ++materialCount;
              awakeSum += current.awake;
            }
          }
        }
        CharacterIcon characterIcon;
        if ((characterIcon = item.GetComponent<CharacterIcon>()) != null)
        {
          awakeSum += characterIcon.data.awake;
        }
        else
        {
          CompositionCharItemFrame itemFrame;
          if ((itemFrame = item.GetComponent<CompositionCharItemFrame>()) != null)
            awakeSum += itemFrame.data.awake;
          else
            return;
        }
      }
      ++materialCount;
      if (awakeSum + materialCount > this.maxAwakeSelect)
      {
        this.awakeNoticePopup.Show(null);
        return;
      }
      item.SelectMark(materialCount, false, 1f);
    }
    else
    {
      int materialCount = 0;
      bool showNoAwakeTip = false;
      if (this.cmpMode == Composition.MODE.ACCESSORY)
      {
        using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (enumerator.Current.select > 0)
              ++materialCount;
          }
        }
        AccessoryIcon accessoryIcon = item.GetComponent<AccessoryIcon>();
        // Tapping an accessory whose master id matches a base with awake below 4 sets a flag to
        // show a tip after the selection is made. The character branch does the same with the base
        // character.
        if (accessoryIcon != null && this.baseAccsItem.data.mid == accessoryIcon.data.mid && this.baseAccsItem.data.awake < 4)
          showNoAwakeTip = true;
      }
      else
      {
        using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            if (enumerator.Current.select > 0)
              ++materialCount;
          }
        }
        CharacterIcon characterIcon = item.GetComponent<CharacterIcon>();
        if (characterIcon != null && this.baseCharaItem.data.mid == characterIcon.data.mid && this.baseCharaItem.data.awake < 4)
          showNoAwakeTip = true;
      }
      ++materialCount;
      // Taps beyond maxSelect are ignored silently, unlike the awake case, which shows a popup.
      if (materialCount > this.maxSelect)
        return;
      item.SelectMark(materialCount, false, 1f);
      if (this.onSelected != null)
        this.onSelected();
      // The tip scene is added only after the item has been marked and onSelected raised, so the
      // selection stands either way.
      if (showNoAwakeTip)
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.NOAWAKE_ALERT, null, false));
    }
    this.OnUpdateMultiSelected();
  }

  /// <summary>
  /// Changes a book's copy count by delta from its buttons. The cap compares total copies across
  /// all books with maxSelect, not only the books currently shown. Example: with 8 copies selected,
  /// +3 is rejected and +2 is accepted.
  /// </summary>
  private void OnSelectBook(CompositionBook book, int delta)
  {
    if (book.IsDisable())
      return;
    int selectedCopies = 0;
    using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CompositionData.SkillBook current = enumerator.Current;
        selectedCopies += current.select;
      }
    }
    if (selectedCopies + delta > this.maxSelect)
      return;
    // delta may be negative. Presumably it comes from a minus button, and the cap check above only
    // limits growth.
    book.data.select += delta;
    if (this.onSelected != null)
      this.onSelected();
    this.OnUpdateMultiSelected();
  }

  /// <summary>
  /// A long press opens the matching detail scene, chosen by the component the item carries.
  /// Character icons and list frames open character detail, accessory icons open accessory detail,
  /// and books open skill book detail. Units with mid 0 or an empty id open nothing; books have no
  /// such check.
  /// </summary>
  private void OnSelectLong(IconInterface item)
  {
    CharacterIcon characterIcon;
    if ((characterIcon = item.GetComponent<CharacterIcon>()) != null)
    {
      if (characterIcon.data.mid == 0L || string.IsNullOrEmpty(characterIcon.data.cid))
        return;
      CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
      bootParam.parent = this;
      bootParam.mid = characterIcon.data.mid;
      bootParam.cid = characterIcon.data.cid;
      MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
    }
    else
    {
      CompositionCharItemFrame itemFrame;
      if ((itemFrame = item.GetComponent<CompositionCharItemFrame>()) != null)
      {
        if (itemFrame.data.mid == 0L || string.IsNullOrEmpty(itemFrame.data.cid))
          return;
        CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
        bootParam.parent = this;
        bootParam.mid = itemFrame.data.mid;
        bootParam.cid = itemFrame.data.cid;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
      }
      else
      {
        AccessoryIcon accessoryIcon;
        if ((accessoryIcon = item.GetComponent<AccessoryIcon>()) != null)
        {
          if (accessoryIcon.data.mid == 0L || string.IsNullOrEmpty(accessoryIcon.data.eid))
            return;
          AcceDetail.BootParam bootParam = new AcceDetail.BootParam();
          bootParam.parent = this;
          bootParam.eid = accessoryIcon.data.eid;
          MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, bootParam);
        }
        else
        {
          CompositionBook compositionBook;
          if (!((compositionBook = item.GetComponent<CompositionBook>()) != null))
            return;
          MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(compositionBook.data.skillid, this, false, false));
        }
      }
    }
  }

  /// <summary>
  /// A tap on a skill inside a list frame opens that skill's detail scene by skill id.
  /// </summary>
  public void OnClickSkill(CompositionCharItemFrame frame, MasterData.Skill skill)
  {
    MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam()
    {
      skillId = skill.id
    });
  }

  /// <summary>
  /// Tapping the base icon goes through the inherited OnPressReturn; a long press opens its detail
  /// instead.
  /// </summary>
  private void OnTapBaseDetail(IconInterface item)
  {
    this.OnPressReturn();
  }

  /// <summary>
  /// A character base opens character detail and an accessory base opens accessory detail. A zero
  /// mid or an empty id does nothing.
  /// </summary>
  private void OnLongTapBaseDetail(IconInterface item)
  {
    CharacterIconBase characterIconBase;
    AccessoryIconBase accessoryIconBase;
    if ((characterIconBase = item.GetComponent<CharacterIconBase>()) != null)
    {
      if (characterIconBase.data.mid == 0L || string.IsNullOrEmpty(characterIconBase.data.cid))
        return;
      CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
      bootParam.parent = this;
      bootParam.mid = characterIconBase.data.mid;
      bootParam.cid = characterIconBase.data.cid;
      MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
    }
    else
    {
      if (!((accessoryIconBase = item.GetComponent<AccessoryIconBase>()) != null) || accessoryIconBase.data.mid == 0L || string.IsNullOrEmpty(accessoryIconBase.data.eid))
        return;
      AcceDetail.BootParam bootParam = new AcceDetail.BootParam();
      bootParam.parent = this;
      bootParam.eid = accessoryIconBase.data.eid;
      MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, bootParam);
    }
  }

  /// <summary>
  /// Applies a lock change to the first book with that skill id. Locked books become disabled and
  /// lose their copy count. The visible CompositionBook showing it is re-initialised so its look
  /// matches. The summary and preview are refreshed because selected copies may have been dropped.
  /// </summary>
  public override void OnChangeBookLockState(int skillid, bool lockState)
  {
    using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CompositionData.SkillBook current = enumerator.Current;
        if (current.skillid == skillid)
        {
          current.flock = lockState ? 1 : 0;
          current.disable = current.flock > 0;
          current.select = 0;
          break;
        }
      }
    }
    using (List<Transform>.Enumerator enumerator1 = this.variableContent.childrens.GetEnumerator())
    {
      while (enumerator1.MoveNext())
      {
        ItemContainer container = enumerator1.Current.GetComponent<ItemContainer>();
        if (container != null)
        {
          using (IEnumerator<CompositionBook> enumerator2 = container.Items<CompositionBook>().GetEnumerator())
          {
            while (enumerator2.MoveNext())
            {
              CompositionBook current = enumerator2.Current;
              if (current.data != null && current.data.skillid == skillid)
              {
                current.Init(current.data, this.charaAsset);
                break;
              }
            }
          }
        }
      }
    }
    this.OnUpdateMultiSelected();
  }

  /// <summary>
  /// Applies a lock change to one unit, matched by eid for accessories or by cid for characters.
  /// Its state is recomputed, disable is re-derived from status and lock, and select is cleared, so
  /// locking always removes the unit from the selection. The visible icon showing it is
  /// re-initialised and its second name reapplied, as OnInitializeItem does. Then the summary
  /// refreshes and ResetNumber closes the gap in the numbering.
  /// </summary>
  public override void OnChangeLockState(string cid, bool lockState)
  {
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (current.eid == cid)
          {
            current.flock = lockState ? 1 : 0;
            current.UpdateState();
            current.disable = current.status != AccessoryIconBase.STATUS.NONE || current.flock > 0;
            current.select = 0;
            break;
          }
        }
      }
      using (List<Transform>.Enumerator enumerator1 = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          ItemContainer container = enumerator1.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            using (IEnumerator<AccessoryIcon> enumerator2 = container.Items<AccessoryIcon>().GetEnumerator())
            {
              while (enumerator2.MoveNext())
              {
                AccessoryIcon current = enumerator2.Current;
                if (current.data != null && current.data.eid == cid)
                {
                  current.Init(current.data, this.accsAsset);
                  if (!string.IsNullOrEmpty(current.data.sortDispParam))
                  {
                    current.SetSecondName(current.data.sortDispParam);
                    break;
                  }
                  break;
                }
              }
            }
          }
        }
      }
    }
    else
    {
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (current.cid == cid)
          {
            current.flock = lockState ? 1 : 0;
            current.UpdateState();
            current.disable = current.status != CharacterIconBase.STATUS.NONE || current.flock > 0;
            current.select = 0;
            break;
          }
        }
      }
      using (List<Transform>.Enumerator enumerator = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ItemContainer container = enumerator.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON || this.matType == Composition.MATTYPE.BOOK)
            {
              using (IEnumerator<CharacterIcon> enumerator2 = container.Items<CharacterIcon>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CharacterIcon current = enumerator2.Current;
                  if (current.data != null && current.data.cid == cid)
                  {
                    current.Init(current.data, this.charaAsset);
                    if (!string.IsNullOrEmpty(current.data.sortDispParam))
                    {
                      current.SetSecondName(current.data.sortDispParam);
                      break;
                    }
                    break;
                  }
                }
              }
            }
            else
            {
              using (IEnumerator<CompositionCharItemFrame> enumerator2 = container.Items<CompositionCharItemFrame>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CompositionCharItemFrame current = enumerator2.Current;
                  if (current.data != null && current.data.cid == cid)
                  {
                    current.Init(current.data, this.charaAsset);
                    break;
                  }
                }
              }
            }
          }
        }
      }
    }
    this.OnUpdateMultiSelected();
    this.ResetNumber();
  }

  /// <summary>
  /// Renumbers selected items 1, 2, 3 in the order of compData's lists, not in tap order, then
  /// updates the visible marks. Example: if A, B and C are listed in that order and marked 3, 1 and
  /// 4 after another item was removed, they become 1, 2 and 3. Books are skipped because their
  /// select is a copy count, not an order.
  /// </summary>
  public void ResetNumber()
  {
    int nextOrder = 1;
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          if (current.select > 0)
            current.select = nextOrder++;
        }
      }
      using (List<Transform>.Enumerator enumerator1 = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          ItemContainer container = enumerator1.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            using (IEnumerator<AccessoryIcon> enumerator2 = container.Items<AccessoryIcon>().GetEnumerator())
            {
              while (enumerator2.MoveNext())
              {
                AccessoryIcon current = enumerator2.Current;
                if (current.data != null && current.data.select > 0)
                  current.Renumber(current.data.select);
              }
            }
          }
        }
      }
    }
    else
    {
      if (this.matType == Composition.MATTYPE.BOOK)
        return;
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (current.select > 0)
            current.select = nextOrder++;
        }
      }
      using (List<Transform>.Enumerator enumerator = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ItemContainer container = enumerator.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON)
            {
              using (IEnumerator<CharacterIcon> enumerator2 = container.Items<CharacterIcon>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CharacterIcon current = enumerator2.Current;
                  if (current.data != null && current.data.select > 0)
                    current.Renumber(current.data.select);
                }
              }
            }
            else
            {
              using (IEnumerator<CompositionCharItemFrame> enumerator2 = container.Items<CompositionCharItemFrame>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CompositionCharItemFrame current = enumerator2.Current;
                  if (current.data != null && current.data.select > 0)
                    current.Renumber(current.data.select);
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Fills one recycled row with the items of logical row realIdx. The item index is slots per row
  /// times the row plus the slot: with 5 slots, row 2 slot 3 shows itemData[13]. Slots past the end
  /// of itemData are hidden and their data set to null, which the data != null checks elsewhere use
  /// to skip empty cells.
  /// </summary>
  public void OnInitializeItem(GameObject row, int wrapIdx, int realIdx)
  {
    ItemContainer container = row.GetComponent<ItemContainer>();
    int count = container.Count;
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      for (int slot = 0; slot < count; ++slot)
      {
        int itemIndex = count * realIdx + slot;
        AccessoryIcon accessoryIcon = container.Item<AccessoryIcon>(slot);
        if (itemIndex < this.itemData.Count)
        {
          CompositionData.Accessory data = this.itemData[itemIndex] as CompositionData.Accessory;
          accessoryIcon.gameObject.SetActive(true);
          accessoryIcon.Init(data, this.accsAsset);
          if (!string.IsNullOrEmpty(data.sortDispParam))
            accessoryIcon.SetSecondName(data.sortDispParam);
        }
        else
        {
          accessoryIcon.gameObject.SetActive(false);
          accessoryIcon.data = null;
        }
      }
    }
    else
    {
      for (int slot = 0; slot < count; ++slot)
      {
        int itemIndex = count * realIdx + slot;
        if (this.matType == Composition.MATTYPE.BOOK)
        {
          CompositionBook compositionBook = container.Item<CompositionBook>(slot);
          if (itemIndex < this.itemData.Count)
          {
            compositionBook.gameObject.SetActive(true);
            CompositionData.SkillBook data = this.itemData[itemIndex] as CompositionData.SkillBook;
            compositionBook.Init(data, this.charaAsset);
          }
          else
          {
            compositionBook.gameObject.SetActive(false);
            compositionBook.data = null;
          }
        }
        else if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON)
        {
          CharacterIcon characterIcon = container.Item<CharacterIcon>(slot);
          if (itemIndex < this.itemData.Count)
          {
            characterIcon.gameObject.SetActive(true);
            CompositionData.Char data = this.itemData[itemIndex] as CompositionData.Char;
            characterIcon.Init(data, this.charaAsset);
            if (!string.IsNullOrEmpty(data.sortDispParam))
              characterIcon.SetSecondName(data.sortDispParam);
          }
          else
          {
            characterIcon.gameObject.SetActive(false);
            characterIcon.data = null;
          }
        }
        else
        {
          CompositionCharItemFrame itemFrame = container.Item<CompositionCharItemFrame>(slot);
          if (itemIndex < this.itemData.Count)
          {
            itemFrame.gameObject.SetActive(true);
            CompositionData.Char data = this.itemData[itemIndex] as CompositionData.Char;
            itemFrame.Init(data, this.charaAsset);
          }
          else
          {
            itemFrame.gameObject.SetActive(false);
            itemFrame.data = null;
          }
        }
      }
    }
  }

  /// <summary>
  /// Row height for the scroll content. In the character list view each row holds one Char, and its
  /// precomputed size is used, truncated to int. Every other layout uses the fixed iconHeight.
  /// </summary>
  public int OnItemSize(int realIndex)
  {
    if (this.cmpMode == Composition.MODE.CHARACTER && this.matType != Composition.MATTYPE.BOOK && this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST)
    {
      CompositionData.Char data = this.itemData[realIndex] as CompositionData.Char;
      return (int) data.size;
    }
    return this.iconHeight;
  }

  /// <summary>
  /// Maps a scroll position to a row. Fixed rows use integer division of the absolute position: pos
  /// -365 gives 365 / 120 = 3. In list view, positions are the negative row bottoms built by
  /// UpdateList, and the first row whose bottom lies below pos is returned. For example, sizes 200
  /// and 150 give bottoms -200 and -350, so pos -250 returns row 1. If no row qualifies, 0 is
  /// returned.
  /// </summary>
  public int OnRealIndex(float pos)
  {
    if (this.cmpMode == Composition.MODE.CHARACTER && this.matType != Composition.MATTYPE.BOOK && this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST)
    {
      for (int index = 0; index < this.itemData.Count; ++index)
      {
        if ((double) (this.itemData[index] as CompositionData.Char).pos < (double) pos)
          return index;
      }
      return 0;
    }
    return (int) Mathf.Abs(pos) / this.iconHeight;
  }

  /// <summary>
  /// Returns a row's top position. Fixed rows sit at -iconHeight times the row, so row 3 is at
  /// -360. In list view the top is the stored bottom plus the size, truncated to int; for the first
  /// row that is -200 + 200 = 0. Out-of-range rows in list view give 0.
  /// </summary>
  public float OnRealItemPos(int realIndex)
  {
    if (this.cmpMode == Composition.MODE.CHARACTER && this.matType != Composition.MATTYPE.BOOK && this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST)
    {
      if (realIndex >= 0 && realIndex < this.itemData.Count)
      {
        CompositionData.Char data = this.itemData[realIndex] as CompositionData.Char;
        return (float) (int) (data.pos + data.size);
      }
      return 0.0f;
    }
    return (float) -this.iconHeight * (float) realIndex;
  }

  /// <summary>
  /// Toggles between icon and list view and rebuilds, since rows must be recreated with the other
  /// prefab. Book and accessory lists ignore the view type when building rows, though the view
  /// sprites still change.
  /// </summary>
  public void OnChangeViewType()
  {
    this.viewType = this.viewType != CompositionMaterialSelect.VIEWTYPE.ICON ? CompositionMaterialSelect.VIEWTYPE.ICON : CompositionMaterialSelect.VIEWTYPE.LIST;
    this.UpdateList();
    this.OnUpdateMultiSelected();
  }

  /// <summary>
  /// Rebuilds the scroll list from compData under the current mode, filters and sort. It destroys
  /// all rows and summary icons, then refills itemData, skipping the base and filtered-out items
  /// and refreshing disable and second-name text. It then creates up to eight row containers and
  /// fills each for its starting row; variableContent recycles them for the rest. Summary icons are
  /// not recreated here, so callers follow this with OnUpdateMultiSelected.
  /// </summary>
  public void UpdateList()
  {
    this.sortButtonLabel.text = SortMenu.Utility.getSortString(this.sortStatus);
    using (List<UISprite>.Enumerator enumerator = this.viewSprites.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.spriteName = this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON ? "mark_change2" : "mark_change";
    }
    NGUITools.DestroyChildren(this.variableContent.transform);
    // The loop ends only because DestroyImmediate detaches each child at once. Unity's deferred
    // Destroy would leave childCount unchanged within the frame, and the loop would never finish.
    while (this.iconGrid.transform.childCount != 0)
      UnityEngine.Object.DestroyImmediate(this.iconGrid.transform.GetChild(0).gameObject);
    this.itemData.Clear();
    int itemsPerRow = 5;
    float nextPos = 0.0f;
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Accessory current = enumerator.Current;
          // The base is found by reference against the base icon's data. It supplies only the
          // level label and is never added as a candidate.
          if (current == this.baseAccsItem.data)
          {
            this.baselevel.text = string.Format("LV.{0}/{1}", current.level, current.maxlevel);
          }
          else
          {
            // Accessories refresh their status and disable flag on every rebuild, and their
            // second-name text follows the current sort type.
            current.UpdateState();
            current.disable = current.status != AccessoryIconBase.STATUS.NONE || current.flock > 0;
            current.sortDispParam = current.getSecondName(this.sortStatus.sortType);
            this.itemData.Add(current);
          }
        }
      }
      this.charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", this.compData.accessories.Count, this.compData.userMaxAcces);
      itemsPerRow = 5;
    }
    else if (this.matType == Composition.MATTYPE.BOOK)
    {
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (current == this.baseCharaItem.data)
          {
            this.baselevel.text = string.Format("LV.{0}/{1}", current.level, current.maxlevel);
            break;
          }
        }
      }
      using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.SkillBook current = enumerator.Current;
          // Book filtering: the attribute filter applies as it does for characters. A non-zero
          // bookfilter drops action books when its SKILL bit is clear and ability books when its
          // ABILITY bit is clear. With both evolution filters on, a book passes if either flag is
          // set; with only one on, that flag is required.
          if (this.filters.Count == 0 || this.filters.Contains(current.attr))
          {
            if (this.sortStatus.bookfilter != SortMenu.BOOKTYPE.NONE)
            {
              if ((this.sortStatus.bookfilter & SortMenu.BOOKTYPE.SKILL) == SortMenu.BOOKTYPE.NONE && current.type == CompositionData.BOOKTYPE.ACTION || (this.sortStatus.bookfilter & SortMenu.BOOKTYPE.ABILITY) == SortMenu.BOOKTYPE.NONE && current.type == CompositionData.BOOKTYPE.ABILITY)
                continue;
            }
            if (this.useSkillFilter && this.useAbilityFilter)
            {
              if (!current.skillEvoFlag && !current.pskillEvoFlag)
                continue;
            }
            else
            {
              if (this.useAbilityFilter && !current.pskillEvoFlag)
                continue;
              if (this.useSkillFilter && !current.skillEvoFlag)
                continue;
            }
            // Unlike accessories and characters, books do not call UpdateState here, so disable
            // comes from the status they already hold.
            current.disable = current.status != CharacterIconBase.STATUS.NONE || current.flock > 0;
            current.sortDispParam = current.getSecondName(this.sortStatus.sortType);
            this.itemData.Add(current);
          }
        }
      }
      this.charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", this.compData.books.Count, this.compData.maxbooks);
      itemsPerRow = 1;
    }
    else
    {
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CompositionData.Char current = enumerator.Current;
          if (current == this.baseCharaItem.data)
          {
            this.baselevel.text = string.Format("LV.{0}/{1}", current.level, current.maxlevel);
          }
          else
          {
            // In list view, entries with fav set, a party above 0, a lock, or rare 90 together
            // with maxlevel above 1 are left out entirely. Icon view keeps them, with disable set
            // from status and lock.
            if (this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST && (current.fav || current.party > 0 || (current.flock > 0 || current.rare == 90 && current.maxlevel > 1)))
              continue;
            if (this.filters.Count != 0 && !this.filters.Contains(current.attr))
              continue;
            if (this.useSkillFilter && this.useAbilityFilter)
            {
              if (!current.skillEvoFlag && !current.pskillEvoFlag)
                continue;
            }
            else
            {
              if (this.useAbilityFilter && !current.pskillEvoFlag)
                continue;
              if (this.useSkillFilter && !current.skillEvoFlag)
                continue;
            }
            current.UpdateState();
            current.disable = current.status != CharacterIconBase.STATUS.NONE || current.flock > 0;
            current.sortDispParam = current.getSecondName(this.sortStatus.sortType);
            // List view stacks rows downward. Each row's size is subtracted from a running
            // position, and the result is stored as that row's bottom: sizes 200 then 150 give pos
            // -200 and -350. OnRealIndex and OnRealItemPos read these values back.
            if (this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST)
            {
              current.size = CompositionCharItemFrame.GetHeight(current);
              nextPos -= current.size;
              current.pos = nextPos;
            }
            this.itemData.Add(current);
          }
        }
      }
      this.charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", this.compData.materials.Count, this.compData.userMaxCards);
      itemsPerRow = this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON ? 5 : 1;
    }
    // A non-empty rate_info text replaces the decoration sprite with a label showing that text.
    if (!string.IsNullOrEmpty(this.compData.rate_info))
    {
      this.decoSprite.gameObject.SetActive(false);
      this.cmpLabel.gameObject.SetActive(true);
      this.cmpLabel.text = this.compData.rate_info;
    }
    else
    {
      this.decoSprite.gameObject.SetActive(true);
      this.cmpLabel.gameObject.SetActive(false);
    }
    // The row count rounds up: 23 items at 5 per row give 4 + 1 = 5 rows. maxIndex tells
    // variableContent how many logical rows exist, while at most 8 containers are actually built.
    int rowCount = this.itemData.Count / itemsPerRow + (this.itemData.Count % itemsPerRow > 0 ? 1 : 0);
    this.variableContent.maxIndex = rowCount;
    int containerCount = Mathf.Min(rowCount, 8);
    int popupLayer = LayerMask.NameToLayer("Popup");
    for (int rowIndex = 0; rowIndex < containerCount; ++rowIndex)
    {
      ItemContainer container = ItemContainer.Create(this.variableContent.gameObject);
      if (this.cmpMode == Composition.MODE.ACCESSORY)
      {
        for (int slot = 0; slot < itemsPerRow; ++slot)
        {
          AccessoryIcon itemTemplate = container.AddItem<AccessoryIcon>(container.gameObject, this.accsPrefab);
          itemTemplate.onClickCallback = new AccessoryIcon.OnClickCallback(this.OnSelect);
          itemTemplate.onClickLongCallback = new AccessoryIcon.OnClickCallback(this.OnSelectLong);
        }
      }
      else if (this.matType == Composition.MATTYPE.BOOK)
      {
        for (int slot = 0; slot < itemsPerRow; ++slot)
        {
          CompositionBook itemTemplate = container.AddItem<CompositionBook>(container.gameObject, this.bookPrefab);
          itemTemplate.onClickCallback = new CompositionBook.OnClickButtonCallback(this.OnSelectBook);
          itemTemplate.onClickLongCallback = new CompositionBook.OnClickCallback(this.OnSelectLong);
        }
      }
      else
      {
        // List rows are pivoted at the top and given a nominal height of 200; per-row heights come
        // from OnItemSize.
        if (this.viewType == CompositionMaterialSelect.VIEWTYPE.LIST)
        {
          container.pivot = UIWidget.Pivot.Top;
          container.itemHeight = 200f;
        }
        for (int slot = 0; slot < itemsPerRow; ++slot)
        {
          if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON)
          {
            CharacterIcon characterIcon = container.AddItem<CharacterIcon>(container.gameObject, this.charaPrefab);
            characterIcon.onClickCallback = new CharacterIcon.OnClickCallback(this.OnSelect);
            characterIcon.onClickLongCallback = new CharacterIcon.OnClickCallback(this.OnSelectLong);
          }
          else
          {
            CompositionCharItemFrame itemFrame = container.AddItem<CompositionCharItemFrame>(container.gameObject, this.listPrefab);
            itemFrame.onClickCallback = new CompositionCharItemFrame.OnClickCallback(this.OnSelect);
            itemFrame.onClickLongCallback = new CompositionCharItemFrame.OnClickCallback(this.OnSelectLong);
            itemFrame.onClickSkillCallback = new CompositionCharItemFrame.OnClickSkillCallback(this.OnClickSkill);
          }
        }
      }
      container.ResetPosition();
      // Each new container is filled for row rowIndex right away, so the first screen shows
      // content before any scrolling.
      this.OnInitializeItem(container.gameObject, 0, rowIndex);
      // During the tutorial, the first container created is kept so that GetSelectableCharIcon can
      // point at a real icon. Each rebuild replaces it with its own first container.
      if (MonoSingleton<ProtocolManager>.instance.isTutorial && rowIndex == 0)
        this.firstContainer = container;
    }
    this.variableContent.SortBasedOnScrollMovement();
    this.scrollView.ResetPosition();
    this.UpdateHeader();
  }

  /// <summary>
  /// Starts confirmation once at least one item is selected. Awake mode and accessory composition
  /// go straight to the rare confirmation popup. Character or book composition outside awake mode
  /// first asks the server to check the materials, and OnReceiveCheckMaterial continues from there.
  /// Here, onSelected is raised only on the awake character path.
  /// </summary>
  public void OnClickDone()
  {
    if (this.awakeMode == Composition.AWAKE.ON)
    {
      if (this.cmpMode == Composition.MODE.ACCESSORY)
      {
        List<CompositionData.Accessory> selectedAccessories = this.GetSelectedAccessories();
        if (0 >= selectedAccessories.Count)
          return;
        this.rareConfirmPopup.ShowMaterialAccessories(this.compData.baseAccs, selectedAccessories, this.accsAsset, this.awakeMode);
      }
      else
      {
        List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
        if (0 >= selectedMaterials.Count)
          return;
        this.rareConfirmPopup.ShowMaterialCharacters(this.compData.baseChar, selectedMaterials, this.charaAsset, this.matType == Composition.MATTYPE.BOOK, this.awakeMode, this.GetSkillOfSelectedMaterial());
        if (this.onSelected == null)
          return;
        this.onSelected();
      }
    }
    else if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      List<CompositionData.Accessory> selectedAccessories = this.GetSelectedAccessories();
      if (0 >= selectedAccessories.Count)
        return;
      this.rareConfirmPopup.ShowMaterialAccessories(this.compData.baseAccs, selectedAccessories, this.accsAsset, this.awakeMode);
    }
    else
    {
      List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
      if (selectedMaterials.Count <= 0)
        return;
      ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
      defaultService.url = !MonoSingleton<ProtocolManager>.instance.isTutorial ? "composition/check/" : "tutorial/composition/check/";
      defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveCheckMaterial);
      defaultService.request.param.Add("cid", this.compData.baseCharaData.cid);
      List<string> materialIds = new List<string>();
      // Books are sent by skill id, one entry per selected copy, so a book with select 3 appears
      // three times in skillids. Characters are sent by cid under materials.
      if (this.matType == Composition.MATTYPE.BOOK)
      {
        using (List<CharacterIcon.Data>.Enumerator enumerator = selectedMaterials.GetEnumerator())
        {
          while (enumerator.MoveNext())
            materialIds.Add(enumerator.Current.skillid.ToString());
        }
        defaultService.request.param.Add("skillids", materialIds);
      }
      else
      {
        using (List<CharacterIcon.Data>.Enumerator enumerator = selectedMaterials.GetEnumerator())
        {
          while (enumerator.MoveNext())
            materialIds.Add(enumerator.Current.cid);
        }
        defaultService.request.param.Add("materials", materialIds);
      }
      // The request's own loading flag is off, and the scene manager's connect loading is shown
      // instead; OnReceiveCheckMaterial hides it.
      defaultService.isLoading = false;
      ProtocolManager.Request(defaultService);
      MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
    }
  }

  /// <summary>
  /// Handles the check response. The selection is read again from the data, and if it has become
  /// empty nothing more happens. A status of 1 opens the check popup with the server message; its
  /// end callback, set in Init, is FinishMaterialCheck. Any other status, including a missing one,
  /// goes to FinishMaterialCheck directly. A status that is not an integer makes int.Parse throw.
  /// </summary>
  private void OnReceiveCheckMaterial(ProtocolService.ProtocolServiceBase service)
  {
    MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
    List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
    if (selectedMaterials.Count == 0)
      return;
    int status = 0;
    string message = string.Empty;
    object value;
    if (service.responseObject.param.TryGetValue("status", out value))
      status = int.Parse(value.ToString());
    if (service.responseObject.param.TryGetValue("message", out value))
      message = value.ToString();
    if (status == 1)
      this.checkMaterialPopup.Show(selectedMaterials, this.charaAsset, message);
    else
      this.FinishMaterialCheck();
  }

  /// <summary>
  /// Second step of the character flow: shows the rare confirmation popup with the base, the
  /// selection and its skills, then raises onSelected. The popup's end callback leads on to
  /// FinishMaterialSelect.
  /// </summary>
  public void FinishMaterialCheck()
  {
    List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
    if (selectedMaterials.Count <= 0)
      return;
    this.rareConfirmPopup.ShowMaterialCharacters(this.compData.baseChar, selectedMaterials, this.charaAsset, this.matType == Composition.MATTYPE.BOOK, this.awakeMode, this.GetSkillOfSelectedMaterial());
    if (this.onSelected == null)
      return;
    this.onSelected();
  }

  /// <summary>
  /// Final step: passes the ids of the selection to the inherited OnFinish. Accessories are
  /// identified by eid, and characters and book copies by their ID property. An empty selection
  /// does nothing, and onSelected is raised only on the character side.
  /// </summary>
  public void FinishMaterialSelect()
  {
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      List<CompositionData.Accessory> selectedAccessories = this.GetSelectedAccessories();
      if (0 >= selectedAccessories.Count)
        return;
      List<string> eids = new List<string>();
      using (List<CompositionData.Accessory>.Enumerator enumerator = selectedAccessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
          eids.Add(enumerator.Current.eid);
      }
      this.OnFinish(eids);
    }
    else
    {
      List<CharacterIcon.Data> selectedMaterials = this.GetSelectedMaterials();
      if (0 >= selectedMaterials.Count)
        return;
      List<string> ids = new List<string>();
      using (List<CharacterIcon.Data>.Enumerator enumerator = selectedMaterials.GetEnumerator())
      {
        while (enumerator.MoveNext())
          ids.Add(enumerator.Current.ID);
      }
      this.OnFinish(ids);
      if (this.onSelected == null)
        return;
      this.onSelected();
    }
  }

  /// <summary>
  /// Clears every selection in the data and on visible icons; in character mode this covers both
  /// the characters and all books. It then refreshes the summary and turns the rarity shortcuts
  /// off.
  /// </summary>
  public void OnClickResetButton()
  {
    if (this.cmpMode == Composition.MODE.ACCESSORY)
    {
      using (List<CompositionData.Accessory>.Enumerator enumerator = this.compData.accessories.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      using (List<Transform>.Enumerator enumerator1 = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          ItemContainer container = enumerator1.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            using (IEnumerator<AccessoryIcon> enumerator2 = container.Items<AccessoryIcon>().GetEnumerator())
            {
              while (enumerator2.MoveNext())
              {
                AccessoryIcon current = enumerator2.Current;
                if (current.data != null)
                  current.DeselectMark();
              }
            }
          }
        }
      }
    }
    else
    {
      using (List<CompositionData.Char>.Enumerator enumerator = this.compData.materials.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      using (List<CompositionData.SkillBook>.Enumerator enumerator = this.compData.books.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.select = 0;
      }
      using (List<Transform>.Enumerator enumerator1 = this.variableContent.childrens.GetEnumerator())
      {
        while (enumerator1.MoveNext())
        {
          ItemContainer container = enumerator1.Current.GetComponent<ItemContainer>();
          if (container != null)
          {
            if (this.matType == Composition.MATTYPE.BOOK)
            {
              using (IEnumerator<CompositionBook> enumerator2 = container.Items<CompositionBook>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CompositionBook current = enumerator2.Current;
                  if (current.data != null)
                    current.DeselectMark();
                }
              }
            }
            else if (this.viewType == CompositionMaterialSelect.VIEWTYPE.ICON)
            {
              using (IEnumerator<CharacterIcon> enumerator2 = container.Items<CharacterIcon>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CharacterIcon current = enumerator2.Current;
                  if (current.data != null)
                    current.DeselectMark();
                }
              }
            }
            else
            {
              using (IEnumerator<CompositionCharItemFrame> enumerator2 = container.Items<CompositionCharItemFrame>().GetEnumerator())
              {
                while (enumerator2.MoveNext())
                {
                  CompositionCharItemFrame current = enumerator2.Current;
                  if (current.data != null)
                    current.DeselectMark();
                }
              }
            }
          }
        }
      }
    }
    this.OnUpdateMultiSelected();
    this.ClearSelectFilter();
  }

  /// <summary>
  /// Opens the sort menu starting from the current sortStatus; the result comes back through
  /// OnSelectedSort.
  /// </summary>
  public void OnClickSortMenu()
  {
    SortMenu.BootParam bootParam = new SortMenu.BootParam();
    bootParam.onSelected = new SortMenu.OnSelectedCallback(this.OnSelectedSort);
    bootParam.initStatus = this.sortStatus;
    MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, bootParam);
  }

  /// <summary>
  /// Applies the sort menu result. A result with no sort key falls back to rarity, descending.
  /// compData's lists are sorted, the result becomes sortStatus, and the list is rebuilt with a
  /// refreshed summary. A null result leaves the list as it is. In both cases the current
  /// sortStatus is saved and the menu scene removed.
  /// </summary>
  public void OnSelectedSort(SortMenu.Result result)
  {
    if (result != null)
    {
      if (this.cmpMode == Composition.MODE.CHARACTER)
      {
        if (this.matType == Composition.MATTYPE.BOOK)
        {
          if (result.bookType == SortMenu.BOO_KTYPE.NONE)
          {
            result.bookType = SortMenu.BOO_KTYPE.RARE;
            result.orderType = SortMenu.ORDER_TYPE.DESC;
          }
          this.compData.SortBook(result);
        }
        else
        {
          if (result.sortType == SortMenu.TYPE.NONE)
          {
            result.sortType = SortMenu.TYPE.RARE;
            result.orderType = SortMenu.ORDER_TYPE.DESC;
          }
          this.compData.SortCharacter(result);
        }
      }
      else
      {
        if (result.sortType == SortMenu.TYPE.NONE)
        {
          result.sortType = SortMenu.TYPE.RARE;
          result.orderType = SortMenu.ORDER_TYPE.DESC;
        }
        this.compData.SortAccessory(result);
      }
      this.sortStatus = result;
      this.UpdateList();
      this.OnUpdateMultiSelected();
    }
    this.SaveSortParam();
    MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
  }

  /// <summary>
  /// Returns the first enabled, unselected CharacterIcon in the row held by firstContainer, or null
  /// if there is none. firstContainer is assigned only during the tutorial, so this depends on
  /// UpdateList having run in the tutorial.
  /// </summary>
  public CharacterIcon GetSelectableCharIcon()
  {
    CharacterIcon selectableIcon = null;
    using (IEnumerator<CharacterIcon> enumerator = this.firstContainer.Items<CharacterIcon>().GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        CharacterIcon current = enumerator.Current;
        if (!current.IsDisable() && !current.IsSelected())
        {
          selectableIcon = current;
          break;
        }
      }
    }
    return selectableIcon;
  }

  /// <summary>
  /// Returns the first button of the book in row container index. This assumes book mode, where
  /// each row holds one CompositionBook, and an index within the built containers, of which there
  /// are at most eight.
  /// </summary>
  public GameObject GetSkillPlusButton(int index)
  {
    ItemContainer container = this.variableContent.childrens[index].GetComponent<ItemContainer>();
    CompositionBook compositionBook = container.Item<CompositionBook>(0);
    return compositionBook.buttons[0].gameObject;
  }

  public delegate void OnEventCallback();

  /// <summary>
  /// Character display style. ICON packs five icons per fixed-height row; LIST shows one
  /// variable-height frame per row and leaves out some units.
  /// </summary>
  public enum VIEWTYPE
  {
    ICON,
    LIST,
  }
}
