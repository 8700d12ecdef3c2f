// Stand-in for UnityEngine.Random (Unity engine): only the members the game's scripts call; a fixed seed so runs repeat exactly.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random(0);

		// a <= x < b; a when b <= a.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		// min <= x <= max (both ends can come out, as in Unity).
		public static float Range(float min, float max)
		{
			float t = rng.Next(0, 0x1000001) / (float)0x1000000;
			return min + (max - min) * t;
		}

		public static int RandomRange(int min, int max) { return Range(min, max); }
		public static float RandomRange(float min, float max) { return Range(min, max); }
	}
}
