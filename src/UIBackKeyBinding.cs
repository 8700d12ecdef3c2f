using UnityEngine;

/// <summary>
/// Binds the device's back key to the object it sits on while enabled (the list views turn it on
/// while they are open). The engine stand-in has no back key, so nothing here reads one.
/// </summary>
public class UIBackKeyBinding : MonoBehaviour {
}
