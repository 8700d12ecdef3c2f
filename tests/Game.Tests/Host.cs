using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Boots the game as the Player does, on the server stand-in and a temporary data folder.</summary>
	public sealed class Host : IDisposable
	{
		public readonly GameHost Game = new GameHost();
		public readonly List<string> Errors = new List<string>();

		public Host()
		{
			Engine.Logged += OnLog;
		}

		void OnLog(LogType type, string text)
		{
			if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
		}

		public GameServer.Server Server { get { return Game.Server; } }

		/// <summary>The URLs requested so far, in order.</summary>
		public List<string> Urls { get { lock (Server.Requests) return Server.Requests.Select(r => r.url).ToList(); } }

		public Dictionary<string, object> Request(string url)
		{
			lock (Server.Requests) return Server.Requests.Last(r => r.url == url).param;
		}

		/// <summary>Steps frames until the condition holds, at most the seconds given.</summary>
		public bool WaitFor(Func<bool> condition, float seconds = 10f)
		{
			for (float t = 0; t < seconds; t += GameHost.Frame)
			{
				if (condition()) return true;
				Game.Step();
			}
			return condition();
		}

		/// <summary>Boots, signs in and logs in: the game shows My Page. The first home/ after a login
		/// carries the day's login bonuses; unless asked for (or the test sets home/'s reply), that one
		/// is answered with the plain data file.</summary>
		public void LogIn(bool bonuses = false)
		{
			bool plain = !bonuses && !Server.Replies.ContainsKey("home/");
			if (plain) Server.Replies["home/"] = Util.Data("home/");
			Game.Boot();
			Assert.True(WaitFor(() => Game.CurrentScene == SceneId.Title), "Title");
			Game.Tap("Title");
			Game.Wait(0.5f);
			Game.Tap("Title");
			Assert.True(WaitFor(() => Game.CurrentScene == SceneId.MyPage), "MyPage; errors: " + string.Join("\n", Errors));
			Game.Wait(1f);
			if (plain) Server.Replies.Remove("home/");
		}

		public void Dispose()
		{
			Engine.Logged -= OnLog;
			Game.Dispose();
			try { Directory.Delete(Game.DataPath, true); } catch (IOException) { }
		}
	}
}
