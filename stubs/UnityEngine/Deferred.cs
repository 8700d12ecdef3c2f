// Part of the engine stand-in: runs the answers of platform services (billing, the Android
// bridge's messages) and UniRx's NextFrame on a later frame, as they arrive in Unity, from a
// hidden runner object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Deferred
	{
		static Runner runner;
		static readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

		/// <summary>Runs <paramref name="action"/> in the Update of the next frame.</summary>
		public static void Post(Action action)
		{
			if (runner == null)
			{
				queue.Clear();
				var go = new GameObject("[stand-in services]") { hideFlags = HideFlags.HideAndDontSave };
				runner = go.AddComponent<Runner>();
			}
			queue.Add((Time.frameCount, action));
		}

		internal sealed class Runner : MonoBehaviour
		{
			void Update()
			{
				var due = queue.FindAll(q => q.frame < Time.frameCount);
				queue.RemoveAll(q => q.frame < Time.frameCount);
				foreach (var q in due)
				{
					try { q.action(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
	}
}
