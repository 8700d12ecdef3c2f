// Stand-in for NGUI's UICenterOnChild (NGUI, outside code): only the members the game's scripts call.
// Centers the scroll view's panel on a child with a SpringPanel; without a panel it centers at once.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;
	bool mStarted;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { mStarted = true; Recenter(); }
	void OnEnable() { if (mStarted) Recenter(); }

	UIPanel Panel()
	{
		var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		return sv != null ? sv.panel : null;
	}

	/// <summary>The window's center in world space.</summary>
	static Vector3 WindowCenter(UIPanel p)
	{
		var clip = p.baseClipRegion;
		return p.transform.TransformPoint(new Vector3(clip.x + p.clipOffset.x, clip.y + p.clipOffset.y));
	}

	/// <summary>Centers on the active child nearest to the window's center.</summary>
	public void Recenter()
	{
		var p = Panel();
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			var t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			if (p == null) { if (closest == null || t.gameObject == mCenteredObject) closest = t; continue; }
			float d = (t.position - WindowCenter(p)).sqrMagnitude;
			if (d < best) { best = d; closest = t; }
		}
		if (closest != null) CenterOn(closest);
	}

	/// <summary>Springs the panel so that the target sits at its window's center, then tells onCenter.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		mCenteredObject = target.gameObject;
		var p = Panel();
		if (p != null)
		{
			var pt = p.transform;
			var offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(WindowCenter(p));
			var sv = NGUITools.Get<UIScrollView>(p);
			if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			if (sv != null && sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			offset.z = 0f;
			SpringPanel.Begin(p.gameObject, pt.localPosition - Vector3.Scale(offset, pt.localScale), springStrength).onFinished = onFinished;
		}
		if (onCenter != null) onCenter(mCenteredObject);
		if (p == null && onFinished != null) onFinished();
	}
}
