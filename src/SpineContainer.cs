/*
 * Pairs a Spine helper with a sort order value on one object, for other code to read.
 */
using UnityEngine;

public class SpineContainer : MonoBehaviour 
{
	public SpineUtility spine;
	public int order;
}
