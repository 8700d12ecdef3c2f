/*
 * Holds a TYPE sort key on a UI object, set in the inspector.
 */
using UnityEngine;

public class SortMenuButtonType : MonoBehaviour
{
	public SortMenu.TYPE type;
}
