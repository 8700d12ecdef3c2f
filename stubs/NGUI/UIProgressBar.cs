// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar (NGUI, outside code): only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	[SerializeField] protected float mValue = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>The bar's collider is on (true without a collider).</summary>
	public bool isColliderEnabled { get { var c = NGUITools.Get<Collider>(this); return c == null || c.enabled; } }

	/// <summary>0..1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float before = mValue;
			mValue = Mathf.Clamp01(value);
			if (before != mValue) Notify();
		}
	}

	protected void Start() { Notify(); }

	void Notify()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}
