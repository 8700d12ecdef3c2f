// Stand-in for NGUI's UIGrid (NGUI, outside code): only the members the game's scripts call.
// Reposition lays the children out in cells of cellWidth x cellHeight, line by line, the first at
// the grid's origin (NGUI's defaults: horizontal lines, no sorting, inactive children included).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	/// <summary>Cells per line; 0 = one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public OnReposition onReposition;

	/// <summary>Set to lay the children out in the next Update.</summary>
	public bool repositionNow { set { if (value) enabled = true; } }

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

	/// <summary>The children to lay out, in their order.</summary>
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}

	public virtual void Reposition()
	{
		var list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			var t = list[i];
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
		}
		if (onReposition != null) onReposition();
	}
}
