/*
 * Title shop popup that lists titles with a positive price, filtered by the saved filter within
 * the caller's mask. It also shows the player's money and how many priced titles are owned. Show
 * stores the caller, mask and settings key, reads the money, loads the sort settings and builds
 * the list. Data updates and an accepted sort rebuild it the same way. Tapping an enabled item
 * opens the purchase confirmation with the current money.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupTitleShop : TitlePopup {
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private UISlider slider;

    [SerializeField]
    private UILabel itemCount;

    [SerializeField]
    private UILabel moneyLabel;
    [SerializeField]
    protected UILabel filterLabel;

    [SerializeField]
    private PopupTitleDetail titleDetail;
    [SerializeField]
    private PopupTitlePurchaseConfirm titlePurchaseConfirm;
    [SerializeField]
    private PopupTitleSort titleSort;

    private CharacterTitle parent;
    private UIPopup.Callback callback;
    private TitleData.TYPE filterMask;

    List<CharacterTitle.UserTitle> contents = new List<CharacterTitle.UserTitle>();

    long playerMoney;

    string prefKey = string.Empty;
    /// <summary>
    /// Returns the key given to Show, which Show sets before LoadSortParam runs.
    /// </summary>
    public override string prefix {
        get {
            return prefKey;
        }
    }

    public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.TYPE _mask, string _key) {
        parent = _parent;
        callback = _callback;
        filterMask = _mask;
        prefKey = _key;

        // Money falls back to 0 when no player data is loaded.
        playerMoney = DataManager.instance.playerData != null ? DataManager.instance.playerData.gran : 0;
        LoadSortParam();
        Init();

        Show(callback);
    }

    public override void OnTitleDataUpdate() {
        playerMoney = DataManager.instance.playerData != null ? DataManager.instance.playerData.gran : 0;
        Init();
    }

    private void Init() {
        gameObject.SetActive(true);

        moneyLabel.text = playerMoney.ToString("#,0");

        filterLabel.text = GetFilterString(filterParam & filterMask);

        List<CharacterTitle.UserTitle> list = parent.GetUserTitle(sortParam, sortDir);

        contents.Clear();
        int slotCount = 0;
        int userCount = 0;

        // slotCount counts every priced title whatever the filter, and userCount counts the owned
        // ones among them. For example, 10 priced titles with 3 owned pass 3 and 10 to the
        // fraction format, while contents holds only the titles that pass the filter.
        foreach (var title in list) {
            // Titles without a positive price are not for sale and are skipped entirely, so they
            // are not counted either.
            if (title.title.price <= 0) {
                continue;
            }

            if ((title.title.type & ((int)filterParam & (int)filterMask)) != 0) {
                contents.Add(title);
            }

            ++slotCount;
            if (title.count > 0) {
                ++userCount;
            }

        }
        

        
        itemCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", userCount, slotCount);

        UIScrollContent scroll = scrollView.GetComponent<UIScrollContent>();
        scroll.ResetAll();

        scrollView.restrictWithinPanel = true;
        scroll.onInitializeItem = OnInitializeItem;
        
        scroll.minIndex = 0;
        // An empty list gives a maxIndex of -1, and the loop below then creates no children.
        scroll.maxIndex = contents.Count - 1;

        // At most 16 item objects are created here. Items are filled through OnInitializeItem,
        // where realIdx is the index into contents.
        int n = Math.Min(contents.Count, 16);
        for (int i = 0; i < n; i++) {
            GameObject go = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
            TitleItem1 item1 = go.GetComponent<TitleItem1>();
            item1.type = TitleItem1.TYPE.PURCHASE;
            item1.money = playerMoney;
            item1.onItemTap = OnItemTap;
            OnInitializeItem(go, 0, i);
        }

        scroll.SortBasedOnScrollMovement();
        scrollView.ResetPosition();

        slider.value = 0;
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
        obj.GetComponent<TitleItem1>().data = contents[realIdx];
    }

    protected virtual void OnItemTap(TitleItem1 item) {
        // Items that TitleItem1 reports as disabled open nothing.
        if (item.isEnable) {
            titlePurchaseConfirm.Show(parent, null, item.data, playerMoney);
        }
    }

    public void OnPressSort() {
        titleSort.Show(parent, new UIPopup.Callback(OnSortCallback), sortDir, sortParam, filterParam, filterMask);
    }

    void OnSortCallback(object obj) {
        if (obj.ToString() == "ok") {
            sortDir = titleSort.sortDir;
            sortParam = titleSort.sortParam;
            filterParam = titleSort.filterParam;
            SaveSortParam();
            Init();
        }
    }
}
