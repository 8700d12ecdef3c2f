/*
 * Holds a GUILD_TYPE sort key on a UI object, set in the inspector.
 */
using UnityEngine;

public class SortMenuGuildButtonType : MonoBehaviour
{
	public SortMenu.GUILD_TYPE type;
}
