// Stand-in for NGUI's UIInput (NGUI, outside code): the text field's value with its onChange and
// onSubmit lists, for the game's UIInputEx.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange or onSubmit is running.</summary>
	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] protected string mValue = "";

	/// <summary>The text (cut to characterLimit); a change shows it on the label and runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			Run(onChange);
		}
	}

	/// <summary>Runs onSubmit, as the return key does.</summary>
	public void Submit() { Run(onSubmit); }

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}
