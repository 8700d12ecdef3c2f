/*
 * Tracks which attribute toggles are selected and notifies one listener. OnChangeToggle rebuilds
 * the list of selected attribute values and their joined string from the items, then calls
 * onChange. Clear deselects every item and rebuilds once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class AttrFilterSwitch: MonoBehaviour {
	public delegate void OnChangeCallback();
	public OnChangeCallback onChange;

	[SerializeField] private List<AttrFilterSwitchItem> items = new List<AttrFilterSwitchItem>();
	private List<int> selectedList = new List<int> ();
	private string stringStatus = string.Empty;

	public List<int> Current { get {
			return this.selectedList;
		}
	}

	public string StringStatus { get {
			return stringStatus;
		}}

	public void Clear() {
		stringStatus = string.Empty;
		selectedList.Clear ();
		// onChange is detached while deselecting, so OnChangeToggle skips every rebuild until the
		// single call below.
		OnChangeCallback temp = onChange;
		onChange = null;
		foreach (AttrFilterSwitchItem obj in items) {
			obj.Selected =  false;
		}
		onChange = temp;
		OnChangeToggle ();
	}

    public void OnChangeToggle() {
        if (onChange != null) {
			stringStatus = string.Empty;
			selectedList.Clear ();
			foreach (AttrFilterSwitchItem obj in items) {
				if (obj.Selected) {
					selectedList.Add ((int)obj.Attr);
					// Values are joined with no separator; for example, FIRE and WATER selected
					// give "12".
					stringStatus += ((int)obj.Attr).ToString();
				}
			}
            onChange();
        }
    }
}
