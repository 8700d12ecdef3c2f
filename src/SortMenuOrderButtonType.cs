/*
 * Tags an order toggle; the views read type to match and set orderType.
 */
using UnityEngine;

public class SortMenuOrderButtonType : MonoBehaviour
{
	public SortMenu.ORDER_TYPE type;
}
