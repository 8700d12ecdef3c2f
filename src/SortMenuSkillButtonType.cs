/*
 * Holds a SKILL_TYPE value on a UI object, set in the inspector.
 */
using UnityEngine;

public class SortMenuSkillButtonType : MonoBehaviour
{
	public SortMenu.SKILL_TYPE type;
}
