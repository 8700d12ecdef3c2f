// Stand-in for NGUI's UIRoot (NGUI, outside code): only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>The roots that are enabled, in the order they were enabled.</summary>
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1280;
	public int manualHeight = 720;

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}
