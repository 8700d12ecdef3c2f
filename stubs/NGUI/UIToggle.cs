// Stand-in for NGUI's UIToggle (NGUI, outside code): only the members the game's scripts call.
// A toggle with a group is a radio button: turning it on turns the others of its group off.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>The enabled toggles.</summary>
	static readonly List<UIToggle> list = new List<UIToggle>();
	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	/// <summary>Kept: there is no check mark here to tween.</summary>
	public bool instantTween = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	/// <summary>The active toggle of the group, or null.</summary>
	public static UIToggle GetActiveToggle(int group)
	{
		foreach (var t in list) if (t != null && t.group == group && t.mIsActive) return t;
		return null;
	}

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value) Set(value);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	/// <summary>Sets the state; the others of the group go off; onChange runs (not inside another toggle's onChange).</summary>
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		if (group != 0 && state)
			foreach (var other in list.ToArray())
				if (other != this && other != null && other.group == group) other.Set(false);
		mIsActive = state;
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}
