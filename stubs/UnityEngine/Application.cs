// Stand-in for UnityEngine.Application (Unity engine). Scenes come from the scene builder that the
// start registers (Engine.SceneBuilder); persistentDataPath is set by the start and the tests.
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "game-data");

		public static string persistentDataPath { get { return dataPath; } set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); } }
		public static string temporaryCachePath { get { var p = Path.Combine(dataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying { get { return true; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static bool isLoadingLevel { get { return Engine.isLoadingLevel; } }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.LoadScene(levelName); }
		/// <summary>
		/// Here OpenURL and Quit only log a line, unlike Unity, where OpenURL opens the URL and
		/// Quit closes the running player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}
}
