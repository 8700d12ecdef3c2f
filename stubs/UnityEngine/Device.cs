// Stand-in for Unity's device classes (Screen, Input, Touch, TouchPhase, SystemInfo; Unity engine):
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

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}
}
