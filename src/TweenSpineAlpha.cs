using UnityEngine;
using Spine.Unity;

/// <summary>
/// Tweens the alpha of the Spine skeletons on this object and below, from `from` to `to`.
/// </summary>
public class TweenSpineAlpha : UITweener
{
	// Fade in to 1 (PlayForward), out to 0 (PlayReverse).
	[Range(0f, 1f)] public float from = 0f;
	[Range(0f, 1f)] public float to = 1f;

	float mAlpha = 1f;

	/// <summary>The first skeleton's alpha; kept here while there is none.</summary>
	public float value
	{
		get
		{
			foreach (SkeletonRenderer skeletonRenderer in GetComponentsInChildren<SkeletonRenderer>(true))
			{
				if (skeletonRenderer.skeleton != null)
				{
					return skeletonRenderer.skeleton.a;
				}
			}
			return mAlpha;
		}
		set
		{
			mAlpha = value;
			foreach (SkeletonRenderer skeletonRenderer in GetComponentsInChildren<SkeletonRenderer>(true))
			{
				if (skeletonRenderer.skeleton != null)
				{
					skeletonRenderer.skeleton.a = value;
				}
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}
