using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Moves the focal size of the camera's depth of field effect on its object from from to to.
/// </summary>
[RequireComponent(typeof(DepthOfFieldDeprecated))]
public class TweenCameraFocus : UITweener {

	public float from = 20f;
	public float to = 0f;

	private DepthOfFieldDeprecated mFocus;

	private DepthOfFieldDeprecated cameraFocus {
		get { return mFocus ?? (mFocus = GetComponent<DepthOfFieldDeprecated>()); }
	}

	public float value {
		get { return cameraFocus.focalSize; }
		set { cameraFocus.focalSize = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}
}
