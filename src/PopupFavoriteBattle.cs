using UnityEngine;

/// <summary>
/// Popup of a player's favourite battle, opened from the profile with the player's id.
/// </summary>
public class PopupFavoriteBattle : MonoBehaviour
{
	public class BootParam
	{
		public string userID;
	}
}
