/*
 * Sort and filter popup for title lists. Show copies the caller's direction, sort key and filter,
 * limited to a mask, into toggles, and the toggle handlers update those values as the user changes
 * them. Callers read sortDir, sortParam and filterParam back in their callback. Containers whose
 * numeric names share no bit with the mask are hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupTitleSort : TitlePopup {

    [SerializeField]
    private UITable table;

    private CharacterTitle parent;
    private UIPopup.Callback callback;

    [SerializeField]
    List<GameObject> containers = new List<GameObject>();

    [SerializeField]
    List<UIToggle> dirToggles = new List<UIToggle>();

    [SerializeField]
    List<UIToggle> sortToggles = new List<UIToggle>();

    [SerializeField]
    List<UIToggle> filterToggles = new List<UIToggle>();
    TitleData.TYPE filterMask = TitleData.TYPE.ALL;

    public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.SORTDIR _dir, TitleData.SORT _sort, TitleData.TYPE _filter, TitleData.TYPE _mask = TitleData.TYPE.ALL) {
        parent = _parent;
        callback = _callback;
        filterMask = _mask;

        sortDir = _dir;
        sortParam = _sort;
        filterParam = _filter & filterMask;

        gameObject.SetActive(true);

        foreach (GameObject container in containers) {
            // Each container name is parsed as a bit value. For example, name "4" with mask 6
            // stays visible, while name "1" is hidden.
            container.gameObject.SetActive((int.Parse(container.name) & (int)filterMask) == 0 ? false : true);
        }
        table.Reposition();

        // Toggles use instant tweens while the initial state is set so it appears without
        // animation, and tweens are switched back on afterwards.
        foreach (UIToggle toggle in dirToggles) {
            toggle.instantTween = true;
        }
        foreach (UIToggle toggle in sortToggles) {
            toggle.instantTween = true;
        }
        foreach (UIToggle toggle in filterToggles) {
            toggle.instantTween = true;
        }

        int val = (int)sortDir;
        // A value of 0 and a value outside the toggle list both select the first toggle.
        if (val > 0 && val < dirToggles.Count) {
            dirToggles[val].value = true;
        } else {
            dirToggles[0].value = true;
        }

        val = (int)sortParam;
        if (val > 0 && val < sortToggles.Count) {
            sortToggles[val].value = true;
        } else {
            sortToggles[0].value = true;
        }

        val = (int)filterParam;
        // Toggle i is checked when bit i of the filter is set. OnFilterValueChange reads each
        // toggle's name as its bit, so toggle i is expected to be named for 1 << i.
        for (int i = 0; i < filterToggles.Count; i++) {
            filterToggles[i].value = ((val & (1 << i)) == 0 ? false : true);
        }

        foreach (UIToggle toggle in dirToggles) {
            toggle.instantTween = false;
        }
        foreach (UIToggle toggle in sortToggles) {
            toggle.instantTween = false;
        }
        foreach (UIToggle toggle in filterToggles) {
            toggle.instantTween = false;
        }

        Show(callback);
    }

    public void OnDirValueChange(UIToggle toggle) {
        if (toggle.value) {
            sortDir = (TitleData.SORTDIR)(int.Parse(toggle.name));
        }
    }

    public void OnSortValueChange(UIToggle toggle) {
        if (toggle.value) {
            sortParam = (TitleData.SORT)(int.Parse(toggle.name));
        }
    }

    public void OnFilterValueChange(UIToggle toggle) {
        int val = 0;
        for (int i = 0; i < filterToggles.Count; i++) {
            if (filterToggles[i].value) {
                val |= int.Parse(filterToggles[i].name);
            }
        }
        filterParam = (TitleData.TYPE)(val & (int)filterMask);
    }

    public override void OnTitleDataUpdate() {
    }
}
