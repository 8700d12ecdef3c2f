// Stand-in for NGUI's UICamera (NGUI, outside code): only the members the game's scripts call,
// plus Tap, the stand-in's entry for a finger tapping an object (see there).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	static readonly List<UICamera> list = new List<UICamera>();

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastEventPosition;
	public static Vector2 lastTouchPosition;
	/// <summary>Gets the events that hit no object.</summary>
	public static GameObject fallThrough;
	public static GameObject hoveredObject;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>Sends the message to an active object, if it has a receiver.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Stand-in entry, not an NGUI API: what NGUI does when a finger taps <paramref name="go"/>
	/// (the start's <c>tap</c> command calls it). Sets the current camera and touch, sends
	/// OnPress(true), OnPress(false) and OnClick to the object (to fallThrough when null), then clears them.</summary>
	public static void Tap(GameObject go)
	{
		if (go == null) go = fallThrough;
		if (go == null) return;
		var cam = list.Count > 0 ? list[0].GetComponents<Camera>() : null;
		currentCamera = cam != null && cam.Length > 0 ? cam[0] : Object.FindObjectOfType<Camera>();
		currentTouch = new MouseOrTouch { pos = lastTouchPosition, current = go, pressed = go };
		lastEventPosition = lastTouchPosition;
		hoveredObject = go;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		hoveredObject = null;
		currentTouch = null;
	}
}
