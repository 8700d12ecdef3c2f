/*
 * Holds accessory icon data in lines of up to five and fills a row of AccessoryIcon objects from
 * one line. Taps and long taps from those icons are relayed to onSelect and onSelectLong.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccessoryIconContainer : MonoBehaviour {

	public class LineData
	{
		public List<AccessoryIcon.Data>	line = new List<AccessoryIcon.Data>();
		public bool isEnableAwakeMark = true;
		
		public LineData()
		{
		}
		
		public bool Add(AccessoryIcon.Data data)
		{
			line.Add(data);
			// Returns true once the line holds five items, which tells DataSet to start a new line
			// on the next Add.
			return 5 <= line.Count;
		}

		public AccessoryIcon.Data Get(int idx)
		{
			if (idx < line.Count) return line[idx];
			return null;
		}

		public void Clear()
		{
			line.Clear();
		}
	}

	public class DataSet
	{
		public List<LineData> lines = new List<LineData>();
		private LineData current;
		public bool  isEnableAwakeMark = true;
		
		public DataSet() {
		}
		
		public int numLine {
			get { return lines.Count; }
		}

		/// <summary>
		/// For example, twelve Adds give lines of 5, 5 and 2, so numLine is 3. Each new line copies
		/// isEnableAwakeMark when it is created, so later changes do not reach existing lines.
		/// </summary>
		public void Add(AccessoryIcon.Data data)
		{
			if (current == null) {
				var line = new LineData();
				line.isEnableAwakeMark = this.isEnableAwakeMark;
				lines.Add(line);
				current = line;
			}
			if (current.Add(data)) {
				current = null;
			}
		}
		
		public LineData Get(int idx)
		{
			// Throws for an index outside the list, with no null fallback as in LineData.Get.
			return lines[idx];
		}
		
		public void Clear()
		{
			foreach (var line in lines) {
				line.Clear();
			}
			lines.Clear();
			current = null;
		}
	}

	#region member variables

	public delegate void OnSelectCallback(AccessoryIcon icon);
	public OnSelectCallback	onSelect = null;
	public OnSelectCallback	onSelectLong = null;
	public List<AccessoryIcon>	icons = new List<AccessoryIcon>();

	#endregion

	#region unity event
	int sortDispParamFontSize = 16;
	#endregion

	#region common methods
	public void SetLineData(LineData lineData, AccessoryIconAsset iconAsset)
	{
		for (int i = 0; i < icons.Count; ++i) {
			var icon = icons [i];
			icon.onClickCallback = OnClickIcon;
			icon.onClickLongCallback = OnLongClickIcon;
			// Icons past the end of the line, or all icons when lineData is null, are deactivated.
			icon.gameObject.SetActive(this.SetIconData(icon, lineData, i, iconAsset));
			// Set after Init, which shows the awake gauge, so the line's setting overrides it.
			icon.enableAwakeMark = lineData.isEnableAwakeMark;
		}
	}

	public void OnClickIcon(AccessoryIcon icon)
	{
		if (onSelect != null) onSelect(icon);
	}

	public void OnLongClickIcon(AccessoryIcon icon)
	{
		if (onSelectLong != null) onSelectLong(icon);
	}

	bool SetIconData(AccessoryIcon icon, LineData lineData, int idx, AccessoryIconAsset iconAsset)
	{
		if (lineData != null) {
			var data = lineData.Get(idx);
            if (data != null) {
                icon.Init(data, iconAsset);
                // Applied after Init so the sort value replaces the master name on the label.
                if (data.sortDispParam != null && data.sortDispParam.Length > 0) icon.SetSecondName(data.sortDispParam);
                return true;
            }
		}
		return false;
	}
	
	public AccessoryIcon GetIcon(int index)
	{
		AccessoryIcon ret = null;
		if (0 <= index && index < icons.Count) {
			ret = icons[index];
		}
		return ret;
	}
	
	public void Redraw()
	{
		foreach (AccessoryIcon icon in icons) {
			icon.Redraw();
		}
	}
	
	public void SetButtonParam(float expireTime = 0.5f, float infoDuration = 0)
	{
		foreach (AccessoryIcon icon in icons) {
			icon.expireTime = expireTime;
			icon.infoDuration = infoDuration;
		}
	}
	#endregion
}
