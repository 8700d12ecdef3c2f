/*
 * Tags an ability toggle with the ability type it selects.
 */
using UnityEngine;
using Master;

public class SortMenuAbilityButtonType : MonoBehaviour
{
	public SortMenu.ABILITY_TYPE type;
}
