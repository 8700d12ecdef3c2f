using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Helpers for the tests of the event scenes (share event, protect event, battleship, link field,
	/// multi battle), which the Player builds with the parts their scene files hold (Player.EventSceneParts).
	/// </summary>
	public static class EventScenes
	{
		/// <summary>Logs in with My Page's reply changed: the keys given are set on a copy of the data file.</summary>
		public static void LogIn(Host host, Dictionary<string, object> home = null)
		{
			if (home != null)
			{
				var reply = Data("home/");
				foreach (var kv in home) reply[kv.Key] = kv.Value;
				host.Server.Replies["home/"] = reply;
			}
			host.LogIn();
		}

		/// <summary>The stand-in's data file for url, as the server reads it (to change a copy for one test).</summary>
		public static Dictionary<string, object> Data(string url)
		{
			var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", url.TrimEnd('/') + ".json"));
			return (Dictionary<string, object>)GameServer.Server.FromJson(JsonDocument.Parse(text).RootElement);
		}

		/// <summary>The first active component of that type whose object has that name (any, if null).</summary>
		public static T Find<T>(string name = null) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => name == null || c.name == name);
		}

		/// <summary>The active components of that type whose object has that name.</summary>
		public static T[] FindAll<T>(string name) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name).ToArray();
		}

		/// <summary>The text of the active label of that name, or null.</summary>
		public static string Label(string name)
		{
			return Find<UILabel>(name)?.text;
		}

		/// <summary>The texts of the active labels of that name, in creation order.</summary>
		public static string[] Labels(string name)
		{
			return FindAll<UILabel>(name).Select(l => l.text).ToArray();
		}

		/// <summary>The text of the first active label whose path ends with that (e.g. "detailPopup/titleLabel"), or null.</summary>
		public static string Text(Host host, string path)
		{
			return Texts(host, path).FirstOrDefault();
		}

		/// <summary>The texts of the active labels whose path ends with that, in creation order.</summary>
		public static string[] Texts(Host host, string path)
		{
			return host.Game.Labels().Select(l => l.Split(": ", 2)).Where(p => p[0].EndsWith("/" + path) || p[0] == path).Select(p => p[1]).ToArray();
		}

		public static object Get(object obj, string member)
		{
			for (var t = obj.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(obj);
				var p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (p != null) return p.GetValue(obj);
			}
			throw new MissingMemberException(obj.GetType().Name, member);
		}

		/// <summary>Calls a method of the game's (any access), as a button or callback wired to it does.</summary>
		public static object Invoke(object obj, string method, params object[] args)
		{
			for (var t = obj.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				if (m != null) return m.Invoke(obj, args);
			}
			throw new MissingMethodException(obj.GetType().Name, method);
		}

		/// <summary>A scene's button as the scene holds it: an object named as the button.</summary>
		public static GameObject Button(string name)
		{
			return new GameObject(name);
		}
	}
}
