using UnityEngine;

/// <summary>
/// Base of the popups of the guild entry screen.
/// </summary>
public class GuildPopup : MonoBehaviour
{
}
