/*
 * Animates a fill bar to a value clamped to -1..1 after an optional delay, then flashes when the
 * fill finishes: values within 0.3 of zero pulse only the bar, larger ones also show and flash a
 * mask sprite.
 */
using UnityEngine;

public class AbilityProgressBar : MonoBehaviour
{
	[SerializeField] UISprite maskSprite;
	[SerializeField] TweenAlpha maskAlpha;
	[SerializeField] UISprite barSprite;
	[SerializeField] TweenAlpha barAlpha;
	[SerializeField] TweenProgressFillEx barFill;

	//Visual Parameter
	float mValue;
	float mDuration = 0.6f;

	void Awake()
	{
		maskSprite.gameObject.SetActive(false);
		barFill.value = 0;
	}

	public void SetValue(float value, float duration, float delay)
	{
		mValue = Mathf.Clamp(value, -1, 1);
		mDuration = duration;
		// Cancelling first means a repeated call replaces any pending delayed start instead of
		// running it twice.
		CancelInvoke("StartAnimation");
		if (delay > 0)
			Invoke("StartAnimation", delay);
		else
			StartAnimation();
	}

	void StartAnimation()
	{
		//Reset Alpha
		maskAlpha.enabled = false;
		barAlpha.enabled = false;

		//Update Value
		barFill.SetValue(mValue, mDuration, 0);
	}

	public void OnFillFinished()
	{
		// Zero only hides the mask; e.g. 0.2 flashes the bar over 0.33 seconds, while 0.5 or -0.5
		// flashes both mask and bar in 0.07 seconds.
		if (mValue == 0)
		{
			maskSprite.gameObject.SetActive(false);
		}
		else if (mValue >= -0.3f && mValue <= 0.3f)
		{
			maskSprite.gameObject.SetActive(false);

			//Flash Effect
			barAlpha.from = 0.3f; barAlpha.to = 0.8f; barAlpha.duration = 0.33f; barAlpha.delay = 0f;
			barAlpha.ResetToBeginning();
			barAlpha.PlayForward();
		}
		else
		{
			maskSprite.gameObject.SetActive(true);

			//Flash Effect
			maskAlpha.from = 0.3f; maskAlpha.to = 0.8f; maskAlpha.duration = 0.07f; maskAlpha.delay = 0f;
			maskAlpha.ResetToBeginning();
			maskAlpha.PlayForward();

			barAlpha.from = 0.7f; barAlpha.to = 1; barAlpha.duration = 0.07f; barAlpha.delay = 0f;
			barAlpha.ResetToBeginning();
			barAlpha.PlayForward();
		}
	}
}
