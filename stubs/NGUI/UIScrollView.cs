// Stand-in for NGUI's UIScrollView and UIDragScrollView (NGUI, outside code): only the members the
// game's scripts call. Scrolling moves the view's transform and shifts its panel's clip offset
// back, so the children move under the panel's fixed window, as NGUI does.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public bool disableDragIfFits = false;
	public bool restrictWithinPanel = true;

	public UIPanel panel { get { return NGUITools.Get<UIPanel>(this); } }

	/// <summary>Moves the content by <paramref name="relative"/> under the panel's window.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		var p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>Back to the start: the content's top-left corner at the window's top-left corner.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
	}

	/// <summary>Scrolls to where the (absent) scroll bars say: the start.</summary>
	public void UpdatePosition()
	{
		SetDragAmount(0f, 0f);
	}

	/// <summary>Puts the window at x (0 left .. 1 right) and y (0 top .. 1 bottom) of the room the content leaves.</summary>
	void SetDragAmount(float x, float y)
	{
		var p = panel;
		if (p == null) return;
		var clip = p.baseClipRegion;
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		foreach (var w in GetComponentsInChildren<UIWidget>())
			foreach (var c in w.worldCorners)
			{
				Vector2 q = transform.InverseTransformPoint(c);
				if (!any) { min = max = q; any = true; continue; }
				min = new Vector2(Mathf.Min(min.x, q.x), Mathf.Min(min.y, q.y));
				max = new Vector2(Mathf.Max(max.x, q.x), Mathf.Max(max.y, q.y));
			}
		if (!any) return;
		var center = new Vector2(clip.x, clip.y) + p.clipOffset;
		var rel = Vector3.zero;
		if (clip.z > 0f && movement != Movement.Vertical)
		{
			float room = Mathf.Max(0f, max.x - min.x - clip.z);
			rel.x = center.x - (min.x + x * room + clip.z * 0.5f);
		}
		if (clip.w > 0f && movement != Movement.Horizontal)
		{
			float room = Mathf.Max(0f, max.y - min.y - clip.w);
			rel.y = center.y - (max.y - y * room - clip.w * 0.5f);
		}
		if (rel != Vector3.zero) MoveRelative(rel);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
