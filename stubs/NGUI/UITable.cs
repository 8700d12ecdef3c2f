// Stand-in for NGUI's UITable (NGUI, outside code): only the members the game's scripts call.
// Reposition lays the children out in columns, each cell as big as the widgets of its child.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	/// <summary>Cells per row; 0 = all in one row.</summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	/// <summary>The size given to a child without widgets.</summary>
	const float DefaultSize = 100f;

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		enabled = false;
	}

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

	/// <summary>The rectangle (min, max) of the widgets under the child, in the child's space.</summary>
	static (Vector2 min, Vector2 max) Bounds(Transform child)
	{
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		foreach (var w in child.GetComponentsInChildren<UIWidget>())
			foreach (var c in w.worldCorners)
			{
				Vector2 p = child.InverseTransformPoint(c);
				if (!any) { min = max = p; any = true; continue; }
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
		if (!any) return (new Vector2(-DefaultSize / 2, -DefaultSize / 2), new Vector2(DefaultSize / 2, DefaultSize / 2));
		return (min, max);
	}

	public virtual void Reposition()
	{
		var list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		int rows = (list.Count + cols - 1) / cols;
		var bounds = list.Select(Bounds).ToList();
		var colWidth = new float[cols];
		var rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < list.Count; i++)
		{
			var size = bounds[i].max - bounds[i].min;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; c++)
			{
				int i = r * cols + c;
				var t = list[i];
				var b = bounds[i];
				float px = x + padding.x - b.min.x;
				float py = direction == Direction.Down ? -y - padding.y - b.max.y : y + padding.y - b.min.y;
				t.localPosition = new Vector3(px, py, t.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
		if (onReposition != null) onReposition();
	}
}
