using UnityEngine;

/// <summary>
/// Moves the value (0..1) of the progress bar or slider on its object from from to to over
/// duration.
/// </summary>
[RequireComponent(typeof(UIProgressBar))]
public class TweenProgressValue : UITweener {

	public float from = 0f;
	public float to = 1f;

	private UIProgressBar mBar;

	private UIProgressBar bar {
		get { return mBar ?? (mBar = GetComponent<UIProgressBar>()); }
	}

	public float value {
		get { return bar.value; }
		set { bar.value = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}
}
