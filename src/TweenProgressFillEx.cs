using UnityEngine;

/// <summary>
/// Moves the fill amount of the sprite on its object to a value over a duration (SetValue).
/// </summary>
public class TweenProgressFillEx : UITweener {

	private UIBasicSprite mSprite;
	private float mValue = 0f;
	private float mFrom = 0f;
	private float mTo = 0f;

	/// <summary>The fill shown now; the sprite shows it within 0..1.</summary>
	public float value {
		get { return mValue; }
		set {
			mValue = value;
			if (mSprite == null) {
				mSprite = GetComponent<UIBasicSprite>();
			}
			if (mSprite != null) {
				mSprite.fillAmount = value;
			}
		}
	}

	/// <summary>Fills from the value shown now to value over duration, after delay seconds.</summary>
	public void SetValue(float value, float duration, float delay) {
		mFrom = mValue;
		mTo = value;
		this.duration = duration;
		this.delay = delay;
		ResetToBeginning();
		PlayForward();
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(mFrom, mTo, factor);
	}
}
