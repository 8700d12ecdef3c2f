using UnityEngine;
using Spine.Unity;

/// <summary>
/// NGUI widget over a Spine skeleton: the skeletons on this object and below are tinted with the
/// widget's color.
/// </summary>
public class SpineWidget : UIWidget
{
	void LateUpdate()
	{
		foreach (SkeletonRenderer skeletonRenderer in GetComponentsInChildren<SkeletonRenderer>(true))
		{
			if (skeletonRenderer.skeleton != null)
			{
				skeletonRenderer.skeleton.SetColor(color);
			}
		}
	}
}
