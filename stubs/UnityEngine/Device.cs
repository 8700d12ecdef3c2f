// Stand-in for Unity's device classes (Screen, Input, Touch, SystemInfo; Unity engine):
// a plain landscape phone screen of the game's design size, and no fingers on it.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static float dpi { get { return 326f; } }
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}
}
