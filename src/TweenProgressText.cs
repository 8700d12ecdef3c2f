using UnityEngine;

/// <summary>
/// Counts the number on the UILabel of its object from from to to over duration, shown with
/// thousands separators (e.g. 1,234).
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TweenProgressText : UITweener {

	public float from = 0f;
	public float to = 0f;

	private UILabel mLabel;
	private float mValue = 0f;

	private UILabel label {
		get { return mLabel ?? (mLabel = GetComponent<UILabel>()); }
	}

	/// <summary>The number shown now.</summary>
	public float value {
		get { return mValue; }
		set {
			mValue = value;
			label.text = ((long)Mathf.Round(value)).ToString("#,0");
		}
	}

	/// <summary>The number the counter ends at; setting it shows it at once.</summary>
	public float setValue {
		get { return to; }
		set {
			from = to = value;
			this.value = value;
		}
	}

	/// <summary>Counts from the number shown now to value over duration seconds.</summary>
	public void SetValue(float value, float duration) {
		from = mValue;
		to = value;
		this.duration = duration;
		ResetToBeginning();
		PlayForward();
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from + (to - from) * factor;
	}
}
