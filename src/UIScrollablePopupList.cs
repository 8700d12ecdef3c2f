using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list of strings. A tap opens the list under the control (one label per item, named
/// after it); tapping an item selects it and closes the list. One list is open at a time. Changing
/// value runs onChange.
/// </summary>
public class UIScrollablePopupList : MonoBehaviour {

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private string mSelectedItem = string.Empty;

	private GameObject mDropDown;
	private static UIScrollablePopupList mOpenList;

	/// <summary>Some list is open.</summary>
	public static bool isOpen {
		get { return mOpenList != null; }
	}

	/// <summary>The selected item; a change runs onChange.</summary>
	public string value {
		get { return mSelectedItem; }
		set {
			if (mSelectedItem == value) {
				return;
			}
			mSelectedItem = value;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>Closes the open list, if any.</summary>
	public void CloseSelf() {
		if (mDropDown != null) {
			Destroy(mDropDown);
			mDropDown = null;
		}
		if (mOpenList == this) {
			mOpenList = null;
		}
	}

	private void OnClick() {
		if (mDropDown != null) {
			CloseSelf();
			return;
		}
		if (mOpenList != null) {
			mOpenList.CloseSelf();
		}
		mOpenList = this;
		mDropDown = new GameObject("Drop-down List");
		mDropDown.transform.SetParent(transform, false);
		foreach (string item in items) {
			GameObject go = new GameObject(item);
			go.transform.SetParent(mDropDown.transform, false);
			go.AddComponent<UILabel>().text = item;
			go.AddComponent<Item>().list = this;
		}
	}

	private void OnDisable() {
		CloseSelf();
	}

	/// <summary>An item of the open list.</summary>
	private class Item : MonoBehaviour {
		public UIScrollablePopupList list;

		private void OnClick() {
			list.value = name;
			list.CloseSelf();
		}
	}
}
