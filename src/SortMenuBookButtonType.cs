/*
 * Tags a sort toggle with its BOO_KTYPE key for the book and alchemy views.
 */
using UnityEngine;

public class SortMenuBookButtonType : MonoBehaviour
{
	public SortMenu.BOO_KTYPE type;
}
