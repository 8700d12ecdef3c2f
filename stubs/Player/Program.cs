// The start (not the game): boots the game on the server stand-in and reads commands standing in
// for the player's finger: tap <object>, call <Component> <Method> [args], wait <seconds>, show, quit.
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Engine.Logged += (type, text) => Console.WriteLine(type == LogType.Log ? "log: " + text : type.ToString().ToLowerInvariant() + ": " + text);
			using var host = new GameHost();
			host.Server.Answered += (url, param, status) => Console.WriteLine("request " + url + " -> status " + status + " " + Params(param));
			host.SceneChanged += id => Console.WriteLine("scene: " + id);
			host.Boot();
			host.Wait(1f);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				try
				{
					switch (words[0])
					{
						case "quit": return 0;
						case "tap": host.Tap(string.Join(" ", words.Skip(1))); host.Wait(1f); break;
						case "call": host.Call(words[1], words[2], words.Skip(3).ToArray()); host.Wait(1f); break;
						case "wait": host.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
						case "show":
							Console.WriteLine("scenes: " + string.Join(", ", SceneManager.instance.sceneIds) + " (current " + host.CurrentScene + ")");
							foreach (var l in host.Labels()) Console.WriteLine("  " + l);
							break;
						default: Console.WriteLine("commands: tap <object>, call <Component> <Method> [args], wait <seconds>, show, quit"); break;
					}
				}
				catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
			}
			return 0;
		}

		/// <summary>The params the game sent, as JSON (without the protocol's own _header_).</summary>
		static string Params(System.Collections.Generic.Dictionary<string, object> param)
		{
			return System.Text.Json.JsonSerializer.Serialize(param.Where(p => p.Key != "_header_").ToDictionary(p => p.Key, p => p.Value));
		}
	}
}
