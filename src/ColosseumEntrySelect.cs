/*
 * Drives the colosseum screen where the player picks one opponent from a scrolling list. The
 * server response builds the opponent list and the player's parties. The list is a small pool of
 * reused items on a wrapping grid, and every scroll movement rescales the items and turns two gear
 * graphics. When an item reaches the centre its button opens, and tapping it switches to a confirm
 * view. Confirming there passes the chosen party and opponent to the parent screen; returning goes
 * back to the list. `selectData`, `battleUsers` and `selectedUser` are shared by all these steps,
 * so `AddAssets` must run before `LoadAssets` and before any tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Commons;

public class ColosseumEntrySelect : ColosseumEntryBase
{
    [SerializeField]
    private TweenPosition select;

    [SerializeField]
    private TweenPosition confirm;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private PartySelector partySelector;

    [SerializeField]
    private PartyEditSkillPanel skillPanel;

    [SerializeField]
    private ColosseumEntryVSUser enemyInfo;

    [SerializeField]
    private UILabel ticketNum;

    [SerializeField]
    private UIAnimation gearAnim;

    [SerializeField]
    private GameObject gear1;

    [SerializeField]
    private GameObject gear2;

    [SerializeField]
    private GameObject recommendButton;

    [SerializeField]
    private ColosseumBattleConfirm confirmPopup;

    [SerializeField]
    private int numCacheItem = 12;

    [SerializeField]
    private GameObject selfPartyInfo;

    [SerializeField]
    private UILabel selfPartyName;

    [SerializeField]
    private UILabel selfPartyBpt;

    /// <summary>
    /// Opponents in display order, copied from the response. The recommend button sorts this list
    /// in place.
    /// </summary>
    private List<ColosseumData.User> battleUsers = new List<ColosseumData.User>();

    private CharacterIconAsset iconAsset;

    private ColosseumData.SelectData selectData;

    private ColosseumEntryVSUser selectedUser;

    private UIPanel scrollPanel;

    private UIWrapContentEx wrapContent;

    /// <summary>
    /// Last seen local position of the scroll view. `Update` compares it against the current
    /// position to tell whether the list moved this frame.
    /// </summary>
    private Vector3 scrollPosition;

    /// <summary>
    /// Item whose button is open at the centre of the list. At most one item has its button enabled
    /// at a time.
    /// </summary>
    private ColosseumEntryVSUser centerItem;

    private UICenterOnChild centerPanel;

    private float rotation;

    /// <summary>
    /// `opened` and `closed` track which gear animation last played for the centred item, so each
    /// animation starts once per change rather than every frame.
    /// </summary>
    private bool opened;

    private bool closed;

    private PartySelector.Data psData;

    /// <summary>
    /// Set after the first recommend sort, so later presses reuse the sorted order.
    /// </summary>
    private bool sorted;

    /// <summary>
    /// Time at which the recommend button will reappear; 0 means no wait is pending.
    /// </summary>
    private float stopTime;

    private AssetBundleLoader loader;

    private int useTotal;

    void Awake()
    {
        scrollPanel = scrollView.GetComponent<UIPanel>();
        wrapContent = grid.GetComponent<UIWrapContentEx>();
        centerPanel = grid.GetComponent<UICenterOnChild>();
        scrollPosition = scrollView.transform.localPosition;
        partySelector.onTapCharSkills = OnTapCharSkills;
        partySelector.onTapAccessary = OnTapAccessory;
        partySelector.onTapCharacter = OnTapCharacter;
        skillPanel.onClose = OnCloseSkillPanel;

        // `scrollPosition` was just set to the current position, so this first call takes the idle
        // branch and only arms the recommend-button timer if the button is hidden.
        Update();
    }

	public override ProtocolService.DefaultService CreateRequest()
	{
        var req = new ProtocolService.DefaultService();
        req.url = "colosseum/entry/select/";
        req.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
        return req;
	}

	public override void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
        // The icon asset is made once and reused on later reloads, so icons share one
        // loader-backed cache.
        if (iconAsset == null)
        {
            iconAsset = new CharacterIconAsset(loader);
        }

        select.gameObject.SetActive(true);
        confirm.gameObject.SetActive(false);

        selectData = new ColosseumData.SelectData(iconAsset, data);
        psData = ColosseumData.PartySelectorData.Create(selectData.parties);

        partySelector.AddAssets(loader, psData, selectData.lastPartyIndex);

        // Cleared first so a second `AddAssets` call replaces the opponents instead of appending
        // to them.
        battleUsers.Clear();

        foreach (var user in selectData.users)
        {
            battleUsers.Add(user);
        }

        // The self-party label starts on the party used last time, matching the index given to the
        // party selector above.
        var current = selectData.GetParty(selectData.lastPartyIndex);
        selfPartyName.text = current.GetName();
        selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + current.bpt.ToString();
        selfPartyInfo.SetActive(true);
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
        // Every load starts unsorted with `useTotal` back at 1. The loader is kept because
        // `ShowConfirm` reloads the party selector with it later.
        useTotal = 1;
        sorted = false;
        this.loader = loader;
        StartCoroutine(InitContent());
	}

    /// <summary>
    /// Rebuilds the list from `battleUsers`, used both on load and after a recommend sort. It waits
    /// one frame between creating items and centring on the first opponent.
    /// </summary>
    private IEnumerator InitContent()
    {
        NGUITools.DestroyChildren(grid.transform);
        wrapContent.onInitializeItem = OnInitializeItem;
        wrapContent.minIndex = 0;
        // Both indices start at 0. `OnInitializeItem` maps any real index back into `battleUsers`,
        // so the items are not limited to one pass over the list.
        wrapContent.maxIndex = 0;

        // Obejectをロードする.
        int itemsToCreate = System.Math.Min(battleUsers.Count, numCacheItem);
        // Only up to `numCacheItem` objects are created, 12 by default. With 30 opponents, 12
        // items are built and reused as the list scrolls; with 5 opponents, only 5 are built.
        for (int i = 0; i < itemsToCreate; i++)
        {
            GameObject item = NGUITools.AddChild(grid.gameObject, itemPrefab);
            ColosseumEntryVSUser component = item.GetComponent<ColosseumEntryVSUser>();
            component.onClick = OnSelectUser;
            component.onIconClick = OnIconClick;
        }

        scrollView.ResetPosition();
        wrapContent.SortBasedOnScrollMovement();

        // One frame passes so the wrap content has set positions and data on the new items before
        // `CenterOn` uses them.
        yield return null;

        if (battleUsers.Count > 0)
        {
            foreach (var item in wrapContent.childrens)
            {
                // Matched by reference, so after a sort this centres whichever item shows the new
                // first opponent, such as the lowest power.
                if (item.GetComponent<ColosseumEntryVSUser>().Data == battleUsers[0])
                {
                    centerPanel.CenterOn(item);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Called by the wrap content whenever an item takes a new real index; an empty list leaves the
    /// item untouched. Both branches give (-realIndex) mod size, so positive indices walk the list
    /// backwards and negative ones forwards. With size 5: real 1 gives (0+1)*5-1=4, real 7 gives
    /// (1+1)*5-7=3, real -7 gives 7%5=2, and real 0 gives 0.
    /// </summary>
    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
    {
        int size = battleUsers.Count;
        if (size == 0)
        {
            return;
        }

        int index;
        if (realIndex > 0)
        {
            index = (realIndex / size + 1) * size - realIndex;
            index %= size;
        }
        else
        {
            index = -realIndex % size;
        }

        ColosseumEntryVSUser component = obj.GetComponent<ColosseumEntryVSUser>();
        component.Init(iconAsset, battleUsers[index]);
    }

    /// <summary>
    /// Runs every frame. While the list moves it rescales the items, turns the gears and drives the
    /// centre-item animations. While the list is still, it brings back a hidden recommend button
    /// after 0.2 seconds.
    /// </summary>
    void Update()
    {
        if (scrollPosition != scrollView.transform.localPosition)
        {
            scrollPosition = scrollView.transform.localPosition;
            // An item counts as centred while within 40% of an item's size of the middle, for
            // example ±40 units when `itemSize` is 100.
            var itemHalf = (wrapContent.itemSize * 0.8f) / 2;

            // Half of the clip height plus two items. This is the distance at which items reach
            // their smallest scale and the gears have turned half a circle.
            var panelHalf = (scrollPanel.baseClipRegion.w + wrapContent.itemSize * 2) / 2;
            var scrollPos = scrollPanel.transform.localPosition;
            // The angle is in radians. Scrolling one `panelHalf` turns `gear1` by -π and `gear2`
            // by 2π, so the two gears spin in opposite directions and `gear2` spins twice as fast.
            rotation = Mathf.PI * scrollPos.y / panelHalf;
            gear1.transform.localRotation = Quaternion.EulerAngles(0.0f, 0.0f, -rotation);
            gear2.transform.localRotation = Quaternion.EulerAngles(0.0f, 0.0f, rotation * 2);
            foreach (var child in wrapContent.childrens)
            {
                var user = child.GetComponent<ColosseumEntryVSUser>();
                if (user != null)
                {
                    // Item offset from the panel centre: its own y plus the panel's scroll offset.
                    var ipos = child.localPosition.y + scrollPos.y;
                    // The scale is 1 at the centre and falls along a cosine to 0.6 at `panelHalf`
                    // and beyond. At half of `panelHalf`, cos(π/4)≈0.707 gives 0.6+0.4×0.707≈0.88.
                    var a = Mathf.Lerp(0.6f, 1f, Mathf.Cos(Mathf.PI / 2 * Mathf.Clamp(ipos / panelHalf, -1f, 1f)));
                    user.container.transform.localScale = new Vector3(a, a, 1);
                    if (ipos < itemHalf && ipos > -itemHalf)
                    {
                        // A new item entered the centre window. The previous item's button closes,
                        // this one opens, and "gear1" plays.
                        if (centerItem != user)
                        {
                            opened = true;
                            closed = false;

                            if (centerItem != null)
                            {
                                centerItem.enableButton = false;
                            }
                            centerItem = user;
                            gearAnim.Play("gear1", true, false);
                            centerItem.enableButton = true;
                        }
                        else if (ipos < 5f && ipos > -5f)
                        {
                            if (!closed)
                            {
                                opened = false;
                                closed = true;

                                gearAnim.Play("gear2", true, false);
                                centerItem.enableButton = true;
                            }
                        }
                        else
                        {
                            // The same item is in the window but more than 5 units off centre, so
                            // "gear3" plays once.
                            if (!opened)
                            {
                                opened = true;
                                closed = false;
                                gearAnim.Play("gear3", true, false);
                            }
                        }
                    }
                }
            }
        }
        else if (!recommendButton.activeSelf)
        {
            if (stopTime == 0f)
            {
                stopTime = Time.time + 0.2f;
            }
            if (Time.time > stopTime)
            {
                stopTime = 0;
                recommendButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the button until the list has stood still again. It sorts the opponents once, brings
    /// the scroll view back to its origin and rebuilds the items, so the first sorted opponent is
    /// centred.
    /// </summary>
    public void OnPressRecommend()
    {
        recommendButton.SetActive(false);
        if (!sorted)
        {
            battleUsers.Sort((a, b) =>
            {
                // Ascending by power, with ties ordered by user id. `Math.Sign` turns the long id
                // difference into -1, 0 or 1 for the int comparer.
                return a.bpt != b.bpt ? a.bpt - b.bpt : System.Math.Sign(a.uid - b.uid);
            });
            sorted = true;
        }
        // Moving by the negative of the current local position places the scroll view at local
        // position zero.
        scrollView.MoveRelative(-scrollView.transform.localPosition);
        StartCoroutine(InitContent());
    }

    private void OnTapCharSkills(bool isDown, PartySelector.Data.Char data)
    {
        // The skill panel is shown while the character is held and hidden on release.
        if (isDown)
        {
            skillPanel.Show(data.abilis, data.skills);
        }
        else
        {
            skillPanel.Hide();
        }
    }

    private void OnCloseSkillPanel()
    {
        partySelector.ResetSkillsSelected();
    }

    public void OnIconClick(ColosseumEntryVSUser user)
    {
        var manager = MonoSingleton<SceneManager>.instance;
        manager.AddScene(SceneId.CharacterProfile, user.Data.uid.ToString());
    }

    public void OnSelectUser(ColosseumEntryVSUser user)
    {
        // Further taps are ignored until `OnClickReturn` clears `selectedUser`, so the confirm
        // view only opens once per visit.
        if (selectedUser == null)
        {
            MonoSingleton<SoundManager>.instance.PlaySE("80");
            selectedUser = user;
            ShowConfirm();
        }
    }

    /// <summary>
    /// Switches to the confirm view for `selectedUser`. It takes over the return button so that
    /// back returns to the list, hides the header, and reloads the party selector for this view.
    /// </summary>
    public void ShowConfirm()
    {
        selfPartyInfo.SetActive(false);

        enemyInfo.Init(iconAsset, selectedUser.Data);
        ticketNum.text = selectData.ticket.ToString();
        // Ticket counts of 100 or more are shown with the gradient.
        ticketNum.applyGradient = selectData.ticket >= 100;
        parent.SetReturnButtonHook(OnClickReturn);
        MonoSingleton<SceneManager>.instance.HideHeader(true);
        StartChangeView(select, confirm, true);
        partySelector.OnLoadAssets(loader, psData);
    }

    public void StartChangeView(TweenPosition hide, TweenPosition show, bool next)
    {
        show.gameObject.SetActive(true);
        hide.gameObject.SetActive(false);
        OnFinishedHide(hide);
    }

    public void OnFinishedHide(TweenPosition hide)
    {
        hide.gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes `ShowConfirm`: clears the opponent's selection mark, restores the header and the
    /// default return handling, and shows the list again.
    /// </summary>
    public void OnClickReturn()
    {
        if (selectedUser != null)
        {
            selectedUser.ResetSelect();
            selectedUser = null;
        }

        MonoSingleton<SceneManager>.instance.ShowHeader(false);
        parent.SetReturnButtonHook(null);
        StartChangeView(confirm, select, false);

        // The party selector's current index is used here because the player may have changed
        // party on the confirm view.
        var current = selectData.GetParty(partySelector.CurrentIndex);
        selfPartyName.text = current.GetName();
        selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + current.bpt.ToString();
        selfPartyInfo.SetActive(true);
    }

    public override string GetTicketMessage()
    {
        return selectData.message;
    }

    public override bool IsUseEnergy()
    {
        return selectData.energy_flg;
    }

    /// <summary>
    /// The self-party info is hidden while the popup is open; `OnCloseConfirm` shows it again when
    /// the answer is not "yes".
    /// </summary>
    public void OnClickStart()
    {
        selfPartyInfo.SetActive(false);

        if (selectData.energy_flg)
        {
            confirmPopup.Show(false, 1, selectData.energy, selectData.ticket, selectData.message, OnCloseConfirm);
        }
        else
        {
            confirmPopup.Show(false, 1, selectData.ticket, selectData.message, OnCloseConfirm);
        }
    }

    /// <summary>
    /// Only the popup answer "yes" starts the battle, sending the chosen party's pid and the
    /// opponent's uid, type and main pid to the parent. Any other answer refreshes and shows the
    /// self-party info again.
    /// </summary>
    private void OnCloseConfirm(object obj)
    {
        if (obj.ToString() == "yes")
        {
            useTotal = confirmPopup.useTotal;
            parent.OnClickStartSelect(partySelector.GetCurrentPartyData().pid, selectedUser.Data.uid, selectedUser.Data.type, selectedUser.Data.mainpid, 0);
        }
        else
        {
            var current = selectData.GetParty(partySelector.CurrentIndex);
            selfPartyName.text = current.GetName();
            selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + current.bpt.ToString();
            selfPartyInfo.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the party whose pid matches the selector's current party. When no pid matches, it
    /// falls back to the first party.
    /// </summary>
    public override ColosseumData.Party GetPartyData()
    {
        var pid = partySelector.GetCurrentPartyData().pid;
        foreach (var p in selectData.parties)
        {
            if (p.pid == pid)
            {
                return p;
            }
        }
        return selectData.parties[0];
    }

    void OnTapAccessory(int mid, string eid, int pid, int pos)
    {
        // Empty ids and "0" mean no accessory is equipped, so nothing opens.
        if (!string.IsNullOrEmpty(eid) && eid != "0")
        {
            var manager = MonoSingleton<SceneManager>.instance;
            var param = new AcceDetail.BootParam();
            param.eid = eid;
            manager.AddScene(SceneId.AcceDetail, param);
        }
    }

    void OnTapCharacter(int mid, string cid)
    {
        // Empty ids and "0" mean an empty slot, so the detail scene only opens for a real
        // character.
        if (!string.IsNullOrEmpty(cid) && cid != "0")
        {
            var manager = MonoSingleton<SceneManager>.instance;
            var param = new CharacterDetailData.BootParam();
            param.mid = mid;
            param.cid = cid;
            manager.AddScene(SceneId.CharacterDetail, param);
        }
    }

    public void OnChangeCharacterAbility(object obj)
    {
        // Objects of any other type are ignored.
        if (obj is CharacterDetailData.Detail)
        {
            var info = obj as CharacterDetailData.Detail;
            partySelector.ChangeCharacterAbility(info);
        }
    }
}
