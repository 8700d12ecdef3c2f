// Stand-in for UnityEngine.Caching (Unity engine): there is no bundle cache here; cleaning it succeeds.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
