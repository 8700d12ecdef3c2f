/*
 * Drives a scrolling picker where the player chooses a base character or accessory for a rarity
 * change. Show(true) requests the card list from the server, builds ChangeRarityData.CardList from
 * the response, loads icon assets through the shared loader, and only then activates the panel and
 * builds rows through SetupList and UpdateList. UpdateList sorts, filters characters by the
 * attribute toggles, flattens entries into itemData and creates at most eight reusable row
 * containers. The variable scroll content then calls OnInitializeItem, OnItemSize, OnRealIndex and
 * OnRealItemPos, which all read itemData, viewType and the static ChangeRarity.godMode. Sort
 * choices persist per mode in PlayerPrefs, and taps report the chosen id through the callback
 * passed to Init.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class ChangeRarityBaseSelect : PopupParentInterface
{
    [SerializeField]
    private AssetBundleLoader loader;
    [SerializeField]
    private UILabel charCount;
    [SerializeField]
    private UILabel sortButtonLabel;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UISlider slider;
    [SerializeField]
    private GameObject charaPrefab;
    [SerializeField]
    private GameObject accsPrefab;
    [SerializeField]
    private GameObject listPrefab;
    [SerializeField]
    private UIScrollVariableContent variableContent;
    [SerializeField]
    private LongTap viewButton;
    [SerializeField]
    private UISprite viewSprite;
    [SerializeField]
    private GameObject helpButton;
    [SerializeField]
    private List<UIToggle> toggles = new List<UIToggle>();
    [SerializeField]
    private GameObject charMask;
    [SerializeField]
    private GameObject acceMask;
    [SerializeField]
    private UILabel infoLabel;

    /// <summary>
    /// Set by Init. It receives ACTIVATE once assets finish loading and COMPLETE with the chosen
    /// id; while it is null, short taps do nothing.
    /// </summary>
    private ChangeRarity.OnViewEventCallback eventCallback;
    /// <summary>
    /// Current sort for each mode. LoadSortParam fills them from PlayerPrefs, SaveSortParam writes
    /// them back, and UpdateList replaces the active mode's one with the result it last applied.
    /// </summary>
    private SortMenu.Result sortCharStatus;
    private SortMenu.Result sortAccsStatus;

    private int numCacheItem = 14;
    /// <summary>
    /// Last sort and order applied per mode; UpdateList falls back to these when it is handed a
    /// result whose sort type is NONE.
    /// </summary>
    private SortMenu.TYPE beforeCharSortType = SortMenu.TYPE.RARE;
    private SortMenu.ORDER_TYPE beforeCharOrderType = SortMenu.ORDER_TYPE.DESC;
    private SortMenu.TYPE beforeAccsSortType = SortMenu.TYPE.RARE;
    private SortMenu.ORDER_TYPE beforeAccsOrderType = SortMenu.ORDER_TYPE.DESC;

    /// <summary>
    /// Attribute ids of the toggles currently on, parsed from each toggle's name. OnValueChange
    /// compares against it to detect changes, while UpdateList reads the toggles themselves.
    /// </summary>
    private List<int> filters = new List<int>();
    /// <summary>
    /// Only affects character mode; accessory rows are always built as five-wide icon rows.
    /// </summary>
    private ChangeRarityBaseSelect.VIEWTYPE viewType;
    private ItemContainer firstContainer;

    private ChangeRarityData.CardList cardList;
    private CharacterIconAsset charAsset;
    private AccessoryIconAsset accsAsset;

    /// <summary>
    /// Flat list of the shown entries in sorted and filtered order. It holds Char objects in
    /// character mode and Accessory objects in accessory mode, so the casts in the scroll callbacks
    /// rely on godMode still matching the mode the list was built in.
    /// </summary>
    private List<object> itemData = new List<object>();

    /// <summary>
    /// Fixed row height used for icon rows and all accessory rows; OnRealIndex and OnRealItemPos
    /// derive row positions from it.
    /// </summary>
    private int iconHeight = 120;

    public enum VIEWTYPE
    {
        ICON,
        LIST
    }

    /// <summary>
    /// Each PlayerPrefs key is the ChangeRarity scene id text followed by a suffix naming the mode
    /// and whether it stores the sort type or the order.
    /// </summary>
    private string sortCharKey
    {
        get
        {
            return SceneId.ChangeRarity.ToString() + ":CharacterBaseSort";
        }
    }

    private string orderCharKey
    {
        get
        {
            return SceneId.ChangeRarity.ToString() + ":CharacterBaseOrder";
        }
    }

    private string sortAccsKey
    {
        get
        {
            return SceneId.ChangeRarity.ToString() + ":AccessoryBaseSort";
        }
    }

    private string orderAccsKey
    {
        get
        {
            return SceneId.ChangeRarity.ToString() + ":AccessoryBaseOrder";
        }
    }

    /// <summary>
    /// Hooks the scroll content's callbacks once. They read itemData and viewType at call time, so
    /// later rebuilds need no rehooking.
    /// </summary>
    public void Awake()
    {
        this.variableContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.OnInitializeItem);
        this.variableContent.onItemSize = new UIScrollVariableContent.OnItemSize(this.OnItemSize);
        this.variableContent.onRealIndex = new UIScrollVariableContent.OnRealIndex(this.OnRealIndex);
        this.variableContent.onRealItemPos = new UIScrollVariableContent.OnRealItemPos(this.OnRealItemPos);
    }

    /// <summary>
    /// Resets the panel to hidden, icon view and no filters, reloads saved sort settings and makes
    /// fresh icon assets on the loader. It must run before Show(true), because OnReceiveResponse
    /// hands these assets to the card list.
    /// </summary>
    public void Init(ChangeRarity.OnViewEventCallback callback)
    {
        base.gameObject.SetActive(false);
        this.eventCallback = callback;
        this.viewType = ChangeRarityBaseSelect.VIEWTYPE.ICON;

        this.LoadSortParam();
        this.filters.Clear();
        foreach (UIToggle toggle in this.toggles)
            toggle.value = false;

        this.charAsset = new CharacterIconAsset(this.loader);
        this.accsAsset = new AccessoryIconAsset(this.loader);
    }

    public void OnChangeMode(GameObject obj)
    {
        // The clicked button's GameObject name picks the mode: "accs" selects accessories, any
        // other name selects characters.
        ChangeRarity.MODE mode = obj.name == "accs" ? ChangeRarity.MODE.ACCESSORY : ChangeRarity.MODE.CHAR;

        // Clicking the active mode's button again returns early, leaving the current list and
        // scroll position untouched.
        if (ChangeRarity.godMode == mode) return;
        ChangeRarity.godMode = mode;

        // The label shows the stored sort of the mode just entered, before SetupList rebuilds with
        // it.
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR)
            this.sortButtonLabel.text = SortMenu.Utility.getSortString(this.sortCharStatus);
        else
            this.sortButtonLabel.text = SortMenu.Utility.getSortString(this.sortAccsStatus);
        this.SetupList();
    }

    public void LoadSortParam()
    {
        // Status objects are created on first use and then overwritten from PlayerPrefs; with no
        // stored key both fields take the value 1 cast to their enum.
        if (this.sortCharStatus == null)
            this.sortCharStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
        this.sortCharStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortCharKey, 1);
        this.sortCharStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderCharKey, 1);

        if (this.sortAccsStatus == null)
            this.sortAccsStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
        this.sortAccsStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortAccsKey, 1);
        this.sortAccsStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderAccsKey, 1);
    }

    public void SaveSortParam()
    {
        // Writes both modes whenever a sort is chosen, so the next Init restores them.
        if (this.sortCharStatus != null)
        {
            PlayerPrefs.SetInt(this.sortCharKey, (int)this.sortCharStatus.sortType);
            PlayerPrefs.SetInt(this.orderCharKey, (int)this.sortCharStatus.orderType);
        }
        if (this.sortAccsStatus != null)
        {
            PlayerPrefs.SetInt(this.sortAccsKey, (int)this.sortAccsStatus.sortType);
            PlayerPrefs.SetInt(this.orderAccsKey, (int)this.sortAccsStatus.orderType);
        }
    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }

    public void Show(bool reload = false)
    {
        // With reload the panel stays hidden behind a connect overlay until OnReceiveResponse and
        // then OnLoadAsset finish; without it the existing list is simply reactivated as it was.
        if (reload)
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "card/cardgodup/list/";

            service.request.param.Add("all", 1);
            service.onRecieveResponse += OnReceiveResponse;
            service.isLoading = false;
            ProtocolManager.Request(service);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
        }
        else
        {
            base.gameObject.SetActive(true);
        }
    }

    private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
    {
        // Clears the loader, builds the card list from the response with both icon assets, then
        // starts loading. EventDelegate.Set replaces earlier onLoad handlers, so repeated reloads
        // call OnLoadAsset once per load.
        this.loader.Clear();
        this.cardList = new ChangeRarityData.CardList(service.responseObject.param, this.charAsset, this.accsAsset);
        // The help button follows the response's enableHelp flag.
        this.helpButton.SetActive(this.cardList.enableHelp);
        EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
        this.loader.Load(true);
    }

    /// <summary>
    /// Last step of a reload: hides the overlay, tells the owner the view is active, shows the
    /// panel and builds the list for the current mode.
    /// </summary>
    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading(0, false);

        if (this.eventCallback != null) eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);
        this.gameObject.SetActive(true);
        this.SetupList();
    }

    public void OnChangeViewType()
    {
        // Flips between icon grid and one-per-row list and rebuilds; the change only shows in
        // character mode, since accessory building ignores viewType.
        this.viewType = (this.viewType == ChangeRarityBaseSelect.VIEWTYPE.ICON) ? ChangeRarityBaseSelect.VIEWTYPE.LIST : ChangeRarityBaseSelect.VIEWTYPE.ICON;
        this.SetupList();
    }

    /// <summary>
    /// Sets header text, count, masks and toggles for the current mode, then rebuilds through
    /// UpdateList with that mode's stored sort. It reads cardList, so it can only run after a
    /// response has arrived.
    /// </summary>
    private void SetupList()
    {
        if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
        {
            this.charMask.SetActive(false);
            this.acceMask.SetActive(true);
            this.charCount.text = string.Format("{0}/{1}", this.cardList.acces.Count, this.cardList.userMaxAcces);
            this.viewButton.gameObject.SetActive(false);
            this.infoLabel.text = Localization.Get("CMPS_SELECT_ACCE");

            // Attribute filters don't apply to accessories, so the toggles are cleared and
            // disabled here; the character branch clears and re-enables them, so switching mode
            // drops any filter picked before.
            foreach (UIToggle toggle in this.toggles)
            {
                toggle.value = false;
                toggle.GetComponent<UIButton>().isEnabled = false;
            }
            this.UpdateList(this.sortAccsStatus);
        }
        else
        {
            this.charMask.SetActive(true);
            this.acceMask.SetActive(false);
            this.charCount.text = string.Format("{0}/{1}", this.cardList.chars.Count, this.cardList.userMaxCards);
            this.infoLabel.text = Localization.Get("CMPS_SELECT_CHARA");
            this.viewButton.gameObject.SetActive(true);
            this.viewSprite.spriteName = this.viewType == ChangeRarityBaseSelect.VIEWTYPE.ICON ? "mark_change2" : "mark_change";

            foreach (UIToggle toggle in this.toggles)
            {
                toggle.value = false;
                toggle.GetComponent<UIButton>().isEnabled = true;
            }
            this.UpdateList(this.sortCharStatus);
        }
    }

    /// <summary>
    /// Clears select on every entry of both lists, then reports COMPLETE with the tapped entry's
    /// id: cid for character icons and list frames, eid for accessories. Components are checked in
    /// that order and the first match wins; with no match nothing is reported.
    /// </summary>
    private void OnSelect(IconInterface item)
    {
        if (this.eventCallback == null)
            return;
        foreach (ChangeRarityData.Char c in this.cardList.chars)
            c.select = 0;
        foreach (ChangeRarityData.Accessory a in this.cardList.acces)
            a.select = 0;

        CharacterIcon chara = item.GetComponent<CharacterIcon>();
        if (chara != null)
        {
            this.eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, chara.data.cid);
            return;
        }
        CompositionCharItemFrame frame = item.GetComponent<CompositionCharItemFrame>();
        if (frame != null)
        {
            this.eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, frame.data.cid);
            return;
        }
        AccessoryIcon acce = item.GetComponent<AccessoryIcon>();
        if (acce != null)
        {
            this.eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, acce.data.eid);
            return;
        }
    }

    /// <summary>
    /// A long press opens a detail scene with this panel as parent. Character entries open only
    /// when mid is nonzero and cid is non-empty; accessories open for any eid.
    /// </summary>
    private void OnSelectLong(IconInterface item)
    {
        CharacterIcon chara = item.GetComponent<CharacterIcon>();
        if (chara != null)
        {
            if (chara.data.mid != 0 && !string.IsNullOrEmpty(chara.data.cid))
            {
                CharacterDetailData.BootParam param = new CharacterDetailData.BootParam { parent = this, mid = chara.data.mid, cid = chara.data.cid };
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
            return;
        }
        CompositionCharItemFrame frame = item.GetComponent<CompositionCharItemFrame>();
        if (frame != null)
        {
            if (frame.data.mid != 0 && !string.IsNullOrEmpty(frame.data.cid))
            {
                CharacterDetailData.BootParam param = new CharacterDetailData.BootParam { parent = this, mid = frame.data.mid, cid = frame.data.cid };
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
            return;
        }
        AccessoryIcon acce = item.GetComponent<AccessoryIcon>();
        if (acce != null)
        {
            AcceDetail.BootParam param = new AcceDetail.BootParam { parent = this, eid = acce.data.eid };
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
            return;
        }
    }

    /// <summary>
    /// Wired only on list-view frames; opens the skill detail scene keyed by the skill's id.
    /// </summary>
    public void OnClickSkill(CompositionCharItemFrame frame, MasterData.Skill skill)
    {
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam { skillId = skill.id });
    }

    /// <summary>
    /// Receives the id of an entry whose lock changed, eid in accessory mode and cid in character
    /// mode. It sets flock and clears select on the first matching data entry, then re-inits any
    /// live icon showing that id so the lock shows without a rebuild. Off-screen rows pick up the
    /// new data when OnInitializeItem next fills them.
    /// </summary>
    public override void OnChangeLockState(string cid, bool lockState)
    {
        if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
        {
            foreach (ChangeRarityData.Accessory a in this.cardList.acces)
            {
                if (a.eid == cid)
                {
                    a.flock = lockState ? 1 : 0;
                    a.select = 0;
                    break;
                }
            }
            foreach (Transform t in this.variableContent.childrens)
            {
                ItemContainer container = t.GetComponent<ItemContainer>();
                if (container != null)
                {
                    foreach (AccessoryIcon a in container.Items<AccessoryIcon>())
                    {
                        if (a.data != null && a.data.eid == cid)
                        {
                            // SetSecondName follows Init here as it does in OnInitializeItem, so
                            // the refreshed icon shows the same sort text as its neighbours.
                            a.Init(a.data, this.accsAsset);
                            if (!string.IsNullOrEmpty(a.data.sortDispParam))
                                a.SetSecondName(a.data.sortDispParam);
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            foreach (ChangeRarityData.Char c in this.cardList.chars)
            {
                if (c.cid == cid)
                {
                    c.flock = lockState ? 1 : 0;
                    c.select = 0;
                    break;
                }
            }
            foreach (Transform t in this.variableContent.childrens)
            {
                ItemContainer container = t.GetComponent<ItemContainer>();
                if (container != null)
                {
                    foreach (CharacterIcon chara in container.Items<CharacterIcon>())
                    {
                        if (chara.data != null && chara.data.cid == cid)
                        {
                            chara.Init(chara.data, this.charAsset);
                            if (!string.IsNullOrEmpty(chara.data.sortDispParam))
                                chara.SetSecondName(chara.data.sortDispParam);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each toggle name must parse as an int, or int.Parse throws. The list is rebuilt only when
    /// the checked set differs from filters: turning on a toggle named "3" adds 3 and rebuilds,
    /// while an event that changes nothing leaves the list alone.
    /// </summary>
    public void OnValueChange()
    {
        bool changed = false;
        foreach (UIToggle toggle in this.toggles)
        {
            int attr = int.Parse(toggle.name);
            if (toggle.value == true)
            {
                if (!this.filters.Contains(attr))
                {
                    this.filters.Add(attr);
                    changed = true;
                }
            }
            else
            {
                if (this.filters.Contains(attr))
                {
                    this.filters.Remove(attr);
                    changed = true;
                }
            }
        }
        if (changed) this.UpdateList(ChangeRarity.godMode == ChangeRarity.MODE.CHAR ? this.sortCharStatus : this.sortAccsStatus);
    }

    /// <summary>
    /// Sorts the active mode's list, keeps characters whose attr matches any checked toggle, lays
    /// out rows and stores result as that mode's current sort. With isInit false every entry's
    /// select is cleared, UpdateState is called and disable is reset; isInit true keeps those
    /// states.
    /// </summary>
    public void UpdateList(SortMenu.Result result, bool isInit = false)
    {
        if (result == null) return;
        // NONE is rewritten in place to the last sort of this mode: after a RARE/DESC sort in
        // character mode, a NONE result becomes RARE/DESC before sorting.
        if (result.sortType == SortMenu.TYPE.NONE)
        {
            result.sortType = (ChangeRarity.godMode == ChangeRarity.MODE.CHAR) ? this.beforeCharSortType : this.beforeAccsSortType;
            result.orderType = (ChangeRarity.godMode == ChangeRarity.MODE.CHAR) ? this.beforeCharOrderType : this.beforeAccsOrderType;
        }
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR)
        {
            this.cardList.SortCharacter(result);
        }
        else
        {
            this.cardList.SortAccessory(result);
        }

        List<int> attrList = new List<int>();
        foreach (UIToggle toggle in this.toggles)
        {
            if (toggle.value == true)
            {
                attrList.Add(int.Parse(toggle.name));
            }
        }
        // Rows are rebuilt from scratch: existing containers are destroyed and itemData is
        // refilled.
        NGUITools.DestroyChildren(this.variableContent.transform);
        this.itemData.Clear();

        int itemWidth = 0;
        if(ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
        {
            foreach (ChangeRarityData.Accessory a in this.cardList.acces)
            {
                if (!isInit)
                {
                    a.select = 0;
                    a.UpdateState();
                    a.disable = false;
                }
                // Accessories are never filtered by attribute; each gets the sort text for the
                // chosen sort type.
                a.sortDispParam = a.getSecondName(result.sortType);

                this.itemData.Add(a);
            }
            itemWidth = 5;
        }
        else
        {
            float top = 0;
            foreach (ChangeRarityData.Char c in this.cardList.chars)
            {
                if (!isInit)
                {
                    c.select = 0;
                    c.UpdateState();
                    c.disable = false;
                }

                // An empty attrList means no filter, so every character is kept.
                if (attrList.Count == 0 || attrList.Contains(c.attr))
                {
                    c.sortDispParam = c.getSecondName(result.sortType);

                    // List rows are stacked downward from 0 and pos holds each entry's bottom
                    // edge: heights 200 then 150 give pos -200 and -350.
                    if (this.viewType == VIEWTYPE.LIST)
                    {
                        c.size = CompositionCharItemFrame.GetHeight(c);
                        top -= c.size;
                        c.pos = top;
                    }

                    this.itemData.Add(c);
                }
            }
            itemWidth = this.viewType == ChangeRarityBaseSelect.VIEWTYPE.ICON ? 5 : 1;
        }
        // Row count by ceiling division: 12 entries five wide give 2 + 1 = 3 rows; zero entries
        // give 0 rows and no containers.
        int max = itemData.Count / itemWidth + (itemData.Count % itemWidth > 0 ? 1 : 0);
        this.variableContent.maxIndex = max;

        // At most eight containers exist; the scroll content recycles them for later rows through
        // OnInitializeItem with a new realIndex.
        int num = Mathf.Min(max, 8);
        for (int i = 0; i < num; i++)
        {
            ItemContainer container = ItemContainer.Create(this.variableContent.gameObject);
            if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
            {
                for (int j = 0; j < itemWidth; j++)
                {
                    AccessoryIcon acc = container.AddItem<AccessoryIcon>(container.gameObject, this.accsPrefab);
                    acc.onClickCallback = this.OnSelect;
                    acc.onClickLongCallback = this.OnSelectLong;
                }
            }
            else
            {
                if (this.viewType == ChangeRarityBaseSelect.VIEWTYPE.LIST)
                {
                    container.pivot = UIWidget.Pivot.Top;
                    container.itemHeight = 200;
                }
                for (int j = 0; j < itemWidth; j++)
                {
                    if (this.viewType == ChangeRarityBaseSelect.VIEWTYPE.ICON)
                    {
                        CharacterIcon chara = container.AddItem<CharacterIcon>(container.gameObject, this.charaPrefab);
                        chara.onClickCallback = this.OnSelect;
                        chara.onClickLongCallback = this.OnSelectLong;
                    }
                    else
                    {
                        CompositionCharItemFrame frame = container.AddItem<CompositionCharItemFrame>(container.gameObject, this.listPrefab);
                        frame.onClickCallback = this.OnSelect;
                        frame.onClickLongCallback = this.OnSelectLong;
                        frame.onClickSkillCallback = this.OnClickSkill;
                    }
                }
            }
            container.ResetPosition();

            // Each new container is filled at once as row i, using the same routine the scroll
            // content calls when recycling.
            this.OnInitializeItem(container.gameObject, 0, i);
            // During a tutorial the first row of each build is kept, replacing the one from any
            // earlier build. GetCharIcon reads from it, so it must not be called before a list has
            // been built in tutorial mode.
            if (MonoSingleton<ProtocolManager>.instance.isTutorial && i == 0)
                this.firstContainer = container;
        }
        // Containers are reordered and the scroll view returns to its start, so every rebuild
        // shows the top of the list.
        this.variableContent.SortBasedOnScrollMovement();
        this.scrollView.ResetPosition();

        // Storing result and its types makes it the fallback for a later NONE and the status the
        // sort menu opens with.
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR)
        {
            this.sortCharStatus = result;
            this.beforeCharSortType = result.sortType;
            this.beforeCharOrderType = result.orderType;
        }
        else
        {
            this.sortAccsStatus = result;
            this.beforeAccsSortType = result.sortType;
            this.beforeAccsOrderType = result.orderType;
        }
        this.sortButtonLabel.text = SortMenu.Utility.getSortString(result);
    }

    /// <summary>
    /// Fills one row container for row realIndex. Its item count is the row width, so the entry
    /// index is width times realIndex plus slot, e.g. width 5, row 2, slot 3 gives 13. The
    /// component type read must match what UpdateList created for the current mode and view.
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
    {
        ItemContainer container = obj.GetComponent<ItemContainer>();
        int itemWidth = container.Count;

        for (int j = 0; j < itemWidth; j++)
        {
            int index = itemWidth * realIndex + j;
            if (ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
            {
                AccessoryIcon acc = container.Item<AccessoryIcon>(j);
                if (index < this.itemData.Count)
                {
                    acc.gameObject.SetActive(true);
                    ChangeRarityData.Accessory accData = this.itemData[index] as ChangeRarityData.Accessory;
                    acc.Init(accData, this.accsAsset);
                    acc.SetDisable(!accData.isValid);

                    if (!string.IsNullOrEmpty(accData.sortDispParam))
                        acc.SetSecondName(accData.sortDispParam);
                }
                else
                {
                    // Slots past the end are hidden and their data nulled, so lock refreshes skip
                    // them.
                    acc.gameObject.SetActive(false);
                    acc.data = null;
                }
            }
            else
            {
                if (this.viewType == ChangeRarityBaseSelect.VIEWTYPE.ICON)
                {
                    CharacterIcon chara = container.Item<CharacterIcon>(j);
                    if (index < this.itemData.Count)
                    {
                        chara.gameObject.SetActive(true);
                        ChangeRarityData.Char charData = this.itemData[index] as ChangeRarityData.Char;
                        chara.Init(charData, this.charAsset);
                        chara.SetDisable(!charData.isValid);

                        if (!string.IsNullOrEmpty(charData.sortDispParam))
                            chara.SetSecondName(charData.sortDispParam);
                    }
                    else
                    {
                        chara.gameObject.SetActive(false);
                        chara.data = null;
                    }
                }
                else
                {
                    CompositionCharItemFrame frame = container.Item<CompositionCharItemFrame>(j);
                    if (index < this.itemData.Count)
                    {
                        frame.gameObject.SetActive(true);
                        ChangeRarityData.Char charData = this.itemData[index] as ChangeRarityData.Char;
                        frame.Init(charData, this.charAsset);
                        // List frames get no sort text, unlike icons.
                        frame.SetDisable(!charData.isValid);
                    }
                    else
                    {
                        frame.gameObject.SetActive(false);
                        frame.data = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the sort menu seeded with the active mode's status; the choice comes back through
    /// OnSelectedSort.
    /// </summary>
    public void OnClickSortMenu()
    {
        SortMenu.BootParam param = new SortMenu.BootParam();
        param.onSelected = this.OnSelectedSort;
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR)
            param.initStatus = sortCharStatus;
        else
            param.initStatus = sortAccsStatus;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
    }

    /// <summary>
    /// Applies the chosen sort, persists both modes, then closes the sort menu.
    /// </summary>
    public void OnSelectedSort(SortMenu.Result result)
    {
        this.UpdateList(result, false);
        this.SaveSortParam();
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
    }

    /// <summary>
    /// Reads slot index of the row kept during a tutorial; index must be below that row's width,
    /// five in icon view.
    /// </summary>
    public CharacterIcon GetCharIcon(int index)
    {
        return this.firstContainer.Item<CharacterIcon>(index);
    }

    /// <summary>
    /// In character list mode one row holds one entry, so realIndex indexes itemData directly and
    /// the stored height is returned; every other case uses the fixed icon height.
    /// </summary>
    public int OnItemSize(int realIndex)
    {
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR && this.viewType == ChangeRarityBaseSelect.VIEWTYPE.LIST)
        {
            ChangeRarityData.Char charData = this.itemData[realIndex] as ChangeRarityData.Char;
            return (int)charData.size;
        }
        return this.iconHeight;
    }

    /// <summary>
    /// List mode returns the first entry whose bottom edge lies below pos: with edges -200 and
    /// -350, pos -250 gives 1, and 0 when none is found. Icon mode divides by the row height, so
    /// pos -250 gives row 2.
    /// </summary>
    public int OnRealIndex(float pos)
    {
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR && this.viewType == ChangeRarityBaseSelect.VIEWTYPE.LIST)
        {
            for (int i = 0; i < this.itemData.Count; i++)
            {
                ChangeRarityData.Char charData = this.itemData[i] as ChangeRarityData.Char;
                if (charData.pos < pos) return i;
            }
            return 0;
        }
        return (int)Mathf.Abs(pos) / this.iconHeight;
    }

    /// <summary>
    /// List mode returns an entry's top edge, pos plus size: the second entry above gives -350 +
    /// 150 = -200, and an index out of range gives 0. Icon mode returns minus the row height times
    /// the row, so row 3 gives -360.
    /// </summary>
    public float OnRealItemPos(int realIndex)
    {
        if (ChangeRarity.godMode == ChangeRarity.MODE.CHAR && this.viewType == ChangeRarityBaseSelect.VIEWTYPE.LIST)
        {
            if (realIndex >= 0 && realIndex < this.itemData.Count)
            {
                ChangeRarityData.Char charData = this.itemData[realIndex] as ChangeRarityData.Char;
                return (int)(charData.pos + charData.size);
            }
            return 0;
        }
        return -this.iconHeight * realIndex;
    }
}
