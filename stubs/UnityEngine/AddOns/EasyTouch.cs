// Stand-in for EasyTouch (Hedgehog Team's touch add-on, global namespace): the gesture events the
// scripts subscribe to. There are no fingers here, so none is raised.
using UnityEngine;

public class Gesture
{
	public float deltaPinch;
}

public class EasyTouch : MonoBehaviour
{
	public delegate void PinchHandler(Gesture gesture);
	public delegate void TouchDown2FingersHandler(Gesture gesture);
	public delegate void TouchUp2FingersHandler(Gesture gesture);

#pragma warning disable 67
	public static event PinchHandler On_Pinch;
	public static event TouchDown2FingersHandler On_TouchDown2Fingers;
	public static event TouchUp2FingersHandler On_TouchUp2Fingers;
#pragma warning restore 67
}
