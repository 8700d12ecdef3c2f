// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the
// camera effects keep their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour { }

	public class MotionBlur : PostEffectsBase
	{
		public float blurAmount = 0.8f;
		public bool extraBlur = false;
	}

	public class DepthOfFieldDeprecated : PostEffectsBase
	{
		public float focalZDistance = 0f;
		public float focalSize = 0.0025f;
		public Transform objectFocus = null;
	}
}
