/*
 * Slide toggle that flips its state and plays its tween on press, then calls onChange once the
 * tween has finished.
 */
using UnityEngine;

public class PartyEditSwitch : MonoBehaviour
{
	public EventDelegate onChange;

	public TweenPosition tween;

	private bool toggle;

	public bool value
	{
		get
		{
			return this.toggle;
		}
		set
		{
			// Setting the value it already has does nothing, while a different value acts like a
			// press.
			if (this.toggle != value)
			{
				this.OnPress(true);
			}
		}
	}

	public void OnPress(bool isDown)
	{
		if (isDown)
		{
			this.toggle = !this.toggle;
			this.tween.Toggle();
		}
	}

	public void OnFinished()
	{
		if (this.onChange != null)
		{
			this.onChange.Execute();
		}
	}
}
