/*
 * Holds character icon data in lines of five and loads one line into a row of CharacterIcon
 * children. DataSet.Add fills the current LineData and starts a new one after each fifth item.
 * SetLineData gives each icon the item at its index and routes its click callbacks to onSelect and
 * onSelectLong. It hides icons that have no item.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterIconContainer : MonoBehaviour {
	public class LineData {

		public List<CharacterIcon.Data>	line = new List<CharacterIcon.Data>();

		public bool		isEnableAwakeMark = true;

		public LineData () { }
		public bool Add(CharacterIcon.Data data) {
			line.Add(data);
			// Returns true once the line holds five items, which tells DataSet to start a new
			// line.
			return 5 <= line.Count;
		}
		public CharacterIcon.Data Get(int idx) {
			if (idx < line.Count) {
				return line[idx];
			}
			return null;
		}
		public void Clear() {
			line.Clear();
		}
	}
	public class DataSet {
		public List<LineData>	lines = new List<LineData>();
		public bool		isEnableAwakeMark = true;

		LineData		current = null;
		public DataSet () { }

		public int	numLine {
			get {
				return lines.Count;
			}
		}
		public void Add(CharacterIcon.Data data) {
			if (current == null) {
				LineData line = new LineData();
				// A line copies the flag when it is created, so later changes to the flag affect
				// only new lines.
				line.isEnableAwakeMark = isEnableAwakeMark;
				lines.Add(line);
				current = line;
			}
			// Example: seven adds give a line of 5 and a line of 2. current stays null until the
			// next add.
			if (current.Add(data)) {
				current = null;
			}
		}
		public LineData Get(int idx) {
			return lines[idx];
		}
		public void Clear() {
			foreach (var line in lines) {
				line.Clear();
			}
			lines.Clear();
			current = null;
		}
	}

	public List<CharacterIcon> icons = new List<CharacterIcon>();

	public delegate void OnSelectCallback(CharacterIcon icon);
	public OnSelectCallback onSelect;
	public OnSelectCallback onSelectLong;

    public void SetLineData(LineData lineData, CharacterIconAsset iconAsset) {
		for (int i = 0; i < icons.Count; i++) {
			var icon = icons[i];
			icon.onClickCallback = OnClickIcon;
			icon.onClickLongCallback = OnLongClickIcon;
			// Each icon shows only if it received an item, so a short last line hides the
			// remaining icons.
			icon.gameObject.SetActive(SetIconData(icon, lineData, i, iconAsset));
		}
	}

	public void OnClickIcon(CharacterIcon icon) {
		if (onSelect != null) {
			onSelect(icon);
		}
	}
	public void OnLongClickIcon(CharacterIcon icon) {
		if (onSelectLong != null) {
			onSelectLong(icon);
		}
	}

	int sortDispParamFontSize = 16;
	bool SetIconData(CharacterIcon icon, LineData lineData, int idx, CharacterIconAsset iconAsset) {
		if (lineData != null) {
			var d = lineData.Get(idx);
			if (d != null) {
				icon.Init(d, iconAsset);
				// Set after Init, because Init chooses the gauge visibility on its own.
				icon.enableAwakeMark = lineData.isEnableAwakeMark;
				if(d.sortDispParam != null && d.sortDispParam.Length > 0) {
					icon.SetSecondName(d.sortDispParam);
				}
				return true;
			}
		}
		return false;
	}
	public CharacterIcon GetIcon (int index) {
		// Returns null for an index outside the icon list.
		CharacterIcon icon = null;
		if (0 <= index && index < icons.Count) {
			icon = icons[index];
		}
		return icon;
    }
	public void Redraw() {
		foreach (var icon in icons) {
			icon.Redraw();
		}
	}
	public void SetButtonParam(float expireTime = 0.5f, float infoDuration = 0) {
		foreach (var icon in icons) {
			icon.expireTime = expireTime;
			icon.infoDuration = infoDuration;
		}
	}
}
