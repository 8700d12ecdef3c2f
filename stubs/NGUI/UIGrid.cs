// Stand-in for NGUI's UIGrid (NGUI, outside code): only the members the game's scripts call.
// Reposition lays the children out in cells of cellWidth x cellHeight, line by line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Cells per line; 0 = one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Leave inactive children out of the layout.</summary>
	public bool hideInactive = false;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;

	/// <summary>Set to lay the children out in the next Update.</summary>
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>The children to lay out, in the configured order.</summary>
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			var t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		switch (sorting)
		{
			case Sorting.Alphabetic: return list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
			case Sorting.Horizontal: return list.OrderBy(t => t.localPosition.x).ToList();
			case Sorting.Vertical: return list.OrderByDescending(t => t.localPosition.y).ToList();
			case Sorting.Custom: return onCustomSort == null ? list : list.OrderBy(t => t, Comparer<Transform>.Create(onCustomSort)).ToList();
		}
		return list;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		var cells = new List<(Transform t, int x, int y)>();
		foreach (var t in list)
		{
			cells.Add((t, x, y));
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (arrangement == Arrangement.Vertical)
			{
				if (++y >= maxPerLine && maxPerLine > 0) { y = 0; ++x; }
			}
			else if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		// The pivot says which point of the whole block sits at the grid's origin.
		var po = UIWidget.PivotOffset(pivot);
		float fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
		float fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
		foreach (var (t, cx, cy) in cells)
			t.localPosition = new Vector3(cellWidth * cx - fx, -cellHeight * cy - fy, t.localPosition.z);
		if (onReposition != null) onReposition();
	}
}
