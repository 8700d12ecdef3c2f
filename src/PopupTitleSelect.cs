/*
 * Title picker for one slot, front or back, chosen by the name of the object that opened it. It
 * lists only owned titles whose type bits overlap both the saved filter and the mask. Tapping one
 * stores it in selectedTitle and hides the popup with the opener object. The list, shop and sort
 * buttons open related popups with keys and masks tied to the same slot, and an accepted sort is
 * saved and the list rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTitleSelect : PopupTitleList {
    [SerializeField]
    protected PopupTitleList titleList;

    [HideInInspector]
    public CharacterTitle.UserTitle selectedTitle;

    private GameObject cbobject;

    static TitleData.TYPE frontFilter = TitleData.TYPE.FIX | TitleData.TYPE.FRONT;
    static TitleData.TYPE backFilter = TitleData.TYPE.FIX | TitleData.TYPE.BACK;

    public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.TYPE _mask, GameObject _obj) {
        cbobject = _obj;
        selectedTitle = null;
        // The opener's name picks the key suffix: "front" gives "_Front", and any other name gives
        // "_Back".
        Show(_parent, _callback, _mask, cbobject.name == "front" ? "_Front" : "_Back");
    }

    protected override void CreateList() {
        List<CharacterTitle.UserTitle> list = parent.GetUserTitle(sortParam, sortDir);

        contents.Clear();
        foreach (var title in list) {
            // Titles with a count of zero or less are not owned and are left out.
            if (title.count <= 0) {
                continue;
            }

            // A title is kept only if a type bit is set in both filterParam and filterMask. For
            // example, filter FIX|FRONT with mask FIX|BACK keeps just FIX titles.
            if ((title.title.type & ((int)filterParam & (int)filterMask)) == 0) {
                continue;
            }

            contents.Add(title);
        }
    }

    protected override void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
        obj.GetComponent<TitleItem1>().data = contents[realIdx];
    }

    protected override void OnItemTap(TitleItem1 item) {
        selectedTitle = item.data;
        Hide(cbobject);
    }

    public void OnPressTitleList() {
        if (cbobject.name == "front") {
            titleList.Show(parent, null, filterMask, "_Select_Front");
        } else if (cbobject.name == "back") {
            titleList.Show(parent, null, filterMask, "_Select_Back");
        }
    }

    public void OnPressTitleShop() {
        if (cbobject.name == "front") {
            titleShop.Show(parent, null, filterMask, "_Select_Front");
        } else if (cbobject.name == "back") {
            titleShop.Show(parent, null, filterMask, "_Select_Back");
        }
    }

    public void OnPressSort() {
        if (cbobject.name == "front") {
            // The sort popup gets a fixed mask for the slot here rather than filterMask.
            titleSort.Show(parent, new UIPopup.Callback(OnSortCallback), sortDir, sortParam, filterParam, (TitleData.TYPE.FIX | TitleData.TYPE.FRONT));
        } else if (cbobject.name == "back") {
            titleSort.Show(parent, new UIPopup.Callback(OnSortCallback), sortDir, sortParam, filterParam, (TitleData.TYPE.FIX | TitleData.TYPE.BACK));
        }
    }

    void OnSortCallback(object obj) {
        // Only an "ok" result applies, saves and rebuilds; other results leave the list unchanged.
        if (obj.ToString() == "ok") {
            sortDir = titleSort.sortDir;
            sortParam = titleSort.sortParam;
            filterParam = titleSort.filterParam;
            SaveSortParam();
            Init();
        }
    }
}
