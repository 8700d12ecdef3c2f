using UnityEngine;

/// <summary>
/// Moves the value of the CameraShader on its object (the screen fade) from from to to.
/// </summary>
[RequireComponent(typeof(CameraShader))]
public class TweenCameraShaderValue : UITweener {

	public float from = 0f;
	public float to = 1f;

	private CameraShader mShader;

	private CameraShader cameraShader {
		get { return mShader ?? (mShader = GetComponent<CameraShader>()); }
	}

	public float value {
		get { return cameraShader.value; }
		set { cameraShader.value = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}
}
