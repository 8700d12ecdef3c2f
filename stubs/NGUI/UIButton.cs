// Stand-in for NGUI's UIButton and UIButtonScale (NGUI, outside code): only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	/// <summary>Stands for the collider's state when the button has no collider.</summary>
	[SerializeField] bool mColliderEnabled = true;

	/// <summary>The button reacts to clicks: enabled and its collider on.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			var c = NGUITools.Get<Collider>(this);
			return c != null ? c.enabled : mColliderEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			var c = NGUITools.Get<Collider>(this);
			if (c != null) c.enabled = value; else mColliderEnabled = value;
			if (value) enabled = true;
		}
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIButtonScale : MonoBehaviour
{
}
