/*
 * Holds an ATTR value on a UI object, set in the inspector.
 */
using UnityEngine;

public class SortMenuAttrButtonType : MonoBehaviour
{
	public SortMenu.ATTR attr;
}
