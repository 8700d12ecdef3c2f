// Stand-in for NGUI's UITable (NGUI, outside code): only the members the game's scripts call.
// Reposition lays the active children out in one row (NGUI's default of no column limit, no
// sorting, no padding), each cell as big as the widgets of its child, top edges at the table's origin.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public OnReposition onReposition;

	/// <summary>The size given to a child without widgets.</summary>
	const float DefaultSize = 100f;

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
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
		float x = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			var t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			var b = Bounds(t);
			t.localPosition = new Vector3(x - b.min.x, -b.max.y, t.localPosition.z);
			x += b.max.x - b.min.x;
		}
		if (onReposition != null) onReposition();
	}
}
