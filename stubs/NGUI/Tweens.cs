// Stand-in for NGUI's TweenPosition, TweenAlpha, TweenScale, TweenRotation and TweenColor (NGUI, outside code):
// only the members the game's scripts call. Each moves its value from `from` to `to` as UITweener says.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	float mAlpha = 1f;

	/// <summary>The widget's or panel's (here or below) alpha; kept here when there is none.</summary>
	UIRect Rect()
	{
		var r = NGUITools.Get<UIRect>(this);
		if (r == null) { var all = GetComponentsInChildren<UIRect>(true); if (all.Length > 0) r = all[0]; }
		return r;
	}

	public float value
	{
		get { var r = Rect(); return r != null ? r.alpha : mAlpha; }
		set { var r = Rect(); if (r != null) r.alpha = value; else mAlpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles in degrees.</summary>
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mColor = Color.white;

	public Color value
	{
		get { var w = NGUITools.Get<UIWidget>(this); return w != null ? w.color : mColor; }
		set { var w = NGUITools.Get<UIWidget>(this); if (w != null) w.color = value; else mColor = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}
