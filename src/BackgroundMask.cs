/*
 * Runs every registered onClick delegate when the object receives a click.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundMask : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		EventDelegate.Execute(onClick);
	}
}
