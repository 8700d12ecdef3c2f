using UnityEngine;

/// <summary>
/// Base of the popups opened over the colosseum top.
/// </summary>
public class ColosseumPopup : MonoBehaviour
{
}
