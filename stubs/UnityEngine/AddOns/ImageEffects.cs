// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the
// camera effects keep their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class MotionBlur : MonoBehaviour { }

	public class DepthOfFieldDeprecated : MonoBehaviour
	{
		public float focalSize = 0.0025f;
	}
}
