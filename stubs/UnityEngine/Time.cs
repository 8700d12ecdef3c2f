// Stand-in for UnityEngine.Time (Unity engine): advanced only by Engine.Step, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			realtimeSinceStartup += seconds;
			// Unlike Unity, deltaTime is not capped by a maximum here.
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
