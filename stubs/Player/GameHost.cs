// The start's engine part (not the game): starts the server stand-in, points the game's domain
// setting at it, registers the scene builder, builds the boot scene as Unity would load it and
// steps frames. The Player program and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Player
{
	public class GameHost : IDisposable
	{
		/// <summary>Scenes whose controller class is not named as the scene (full name, or a name in any namespace).</summary>
		public static readonly Dictionary<string, string> Controllers = new Dictionary<string, string>
		{
			{ "RankingCommon", "Ranking.CommonRanking" },
			{ "ShopBasic", "ShopBase" },
			{ "ShopChargePopup", "ShopCharge" },
			{ "EventQuestSelect", "EventQuestArea" },
			{ "EventQuest", "EventQuestArea" },
			{ "QuestPointRecovery", "QuestAreaRecoveryQuestPointPopup" },
			{ "Serial", "SerialSubscribe" },
			{ "GuildLinkField", "LinkField.LinkField" },
			{ "ErrorDialog", "Alert" },
			{ "PartyBnEdit", "PartyBn" },
			{ "PartyPnEdit", "PartyPn" },
		};

		/// <summary>The managers the boot scene holds, each on an object of its own name.</summary>
		static readonly string[] Managers =
		{
			"SystemSetting", "ApplicationManager", "CommonDebugWindow", "AssetBundleManager",
			"DataManager", "SoundManager", "ProtocolManager", "SceneManager",
		};

		public const float Frame = 1f / 30f;
		public GameServer.Server Server { get; }
		public string DataPath { get; }
		SceneId lastScene = SceneId.None;
		/// <summary>Told of each scene change.</summary>
		public event Action<SceneId> SceneChanged;

		public GameHost()
		{
			statics = statics ?? Statics();
			DataPath = Path.Combine(Path.GetTempPath(), "game-player-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = DataPath;
			Server = new GameServer.Server();
			PlayerPrefs.SetString(SystemSetting.DomainKey, Server.Url);
			PlayerPrefs.SetString(SystemSetting.ImgDomainKey, Server.Url + "img/");
			Engine.SceneBuilder = BuildScene;
		}

		/// <summary>Builds the boot scene: the managers, then Boot with its SceneRoot.</summary>
		public void Boot()
		{
			foreach (var name in Managers) Build(name, typeof(SceneRoot).Assembly.GetType(name));
			BuildScene("Boot", SceneId.None, typeof(Boot));
			Step();
		}

		/// <summary>A scene object as its scene file would hold it: inactive while it is put
		/// together, its serialized fields filled with blank children and its parts added, then woken.</summary>
		static void Build(string name, Type component)
		{
			var go = Engine.CreatePlaceholder(name, true);
			go.SetActive(false);
			Engine.Fill(go.AddComponent(component));
			BootSceneParts.Add(name, go);
			go.SetActive(true);
		}

		static void BuildScene(string name, SceneId id, Type controller)
		{
			var go = Engine.CreatePlaceholder(name, true);
			go.SetActive(false);
			// Each scene is an NGUI UI root of the game's design size (960x640, as UIScaler tells).
			var ui = go.AddComponent<UIRoot>();
			ui.manualWidth = 960;
			ui.manualHeight = 640;
			var root = go.AddComponent<SceneRoot>();
			typeof(SceneRoot).GetField("_sceneId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(root, id);
			Engine.Fill(root);
			if (controller != null) Engine.Fill(go.AddComponent(controller));
			SceneParts.Add(name, go);
			go.SetActive(true);
		}

		/// <summary>The scene builder: scene X is a root with SceneRoot for SceneId.X and the scene's controller.</summary>
		public static void BuildScene(string name)
		{
			if (!Enum.TryParse(name, out SceneId id)) { Debug.LogError("no scene " + name); return; }
			string cls = Controllers.TryGetValue(name, out var c) ? c : name;
			var types = typeof(SceneRoot).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
			var type = types.FirstOrDefault(t => t.FullName == cls) ?? types.FirstOrDefault(t => t.Name == cls);
			if (type == null) Debug.LogWarning("scene " + name + " has no controller in the build");
			// A class holding only a BootParam (or names) is no controller: nothing of it starts the scene.
			else if (!Starts(type)) Debug.LogWarning("scene " + name + " has no controller in the build (" + type.Name + " holds nothing that starts it)");
			BuildScene(name, id, type);
		}

		/// <summary>Whether the class has what starts a scene's controller: the OnStartScene that SceneManager
		/// sends, or the Awake/Start/OnEnable that the engine calls.</summary>
		static bool Starts(Type type)
		{
			for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in new[] { "OnStartScene", "Awake", "Start", "OnEnable" })
					if (t.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
			return false;
		}

		/// <summary>Runs one frame and tells of a scene change.</summary>
		public void Step()
		{
			Engine.Step(Frame);
			var sm = SceneManager.instance;
			if (sm && sm.CurrentSceneId != lastScene)
			{
				lastScene = sm.CurrentSceneId;
				foreach (var go in standIns) UnityEngine.Object.Destroy(go);
				standIns.Clear();
				SceneChanged?.Invoke(lastScene);
			}
		}

		public void Wait(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += Frame) Step();
		}

		public SceneId CurrentScene { get { return SceneManager.instance.CurrentSceneId; } }

		/// <summary>What NGUI sends to the object tapped.</summary>
		public void Tap(string name)
		{
			var go = GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
			UICamera.Tap(go);
		}

		/// <summary>Calls a method of the first active component of that class, as a button wired to it in the scene would.</summary>
		/// <summary><paramref name="component"/> may end in [n] for the n-th active one (from 1), as a finger picks a row.</summary>
		public object Call(string component, string method, params string[] args)
		{
			int n = 1, open = component.IndexOf('[');
			if (open > 0) { n = int.Parse(component.Substring(open + 1).TrimEnd(']')); component = component.Substring(0, open); }
			var target = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>()
				.Where(b => b.GetType().Name == component).Skip(n - 1).FirstOrDefault() ?? throw new ArgumentException("no active " + component + " #" + n);
			var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length) ?? throw new ArgumentException("no " + component + "." + method + " with " + args.Length + " arguments");
			var values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
			return m.Invoke(target, values);
		}

		/// <summary>The blank buttons passed by Call: a popup may keep the button pressed until the
		/// server answers, so they stay until the next scene change.</summary>
		static readonly List<GameObject> standIns = new List<GameObject>();
		static GameObject Stand(string name)
		{
			var go = Engine.CreatePlaceholder(name, true);
			standIns.Add(go);
			return go;
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string)) return s;
			// A button passing itself: the object of that name, or a blank one standing for the button.
			if (t == typeof(GameObject)) return GameObject.Find(s) ?? Stand(s);
			if (typeof(Component).IsAssignableFrom(t) || t.IsInterface) return (GameObject.Find(s) ?? Stand(s)).GetComponent(t);
			if (t.IsEnum) return Enum.Parse(t, s);
			return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The text of the active labels, each with its object's path.</summary>
		public IEnumerable<string> Labels()
		{
			foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (!string.IsNullOrEmpty(label.text)) yield return PathOf(label.transform) + ": " + label.text;
		}

		public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		/// <summary>Ends the run as the end of the process would: the objects go, and the game's static
		/// fields are given back the values they had when the first host started, for the next boot.</summary>
		public void Dispose()
		{
			Engine.Reset();
			Engine.SceneBuilder = null;
			standIns.Clear();
			Server.Dispose();
			foreach (var (field, value, items) in statics)
			{
				if (!field.IsInitOnly) field.SetValue(null, value);
				if (value is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in items) d.Add(e.Key, e.Value); }
				else if (items != null) { var l = (IList)value; l.Clear(); foreach (var x in items) l.Add(x); }
			}
		}

		static List<(FieldInfo field, object value, object[] items)> statics;

		static object[] Entries(IDictionary d)
		{
			var list = new List<object>();
			for (var e = d.GetEnumerator(); e.MoveNext();) list.Add(e.Entry);
			return list.ToArray();
		}

		/// <summary>The game's static fields as a fresh process has them (lists and maps kept by content).</summary>
		static List<(FieldInfo, object, object[])> Statics()
		{
			var list = new List<(FieldInfo, object, object[])>();
			foreach (var type in typeof(SceneRoot).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters) continue;
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					var value = f.GetValue(null);
					object[] items = value is IDictionary d ? Entries(d)
						: value is IList l && !(value is Array) ? l.Cast<object>().ToArray() : null;
					if (!f.IsInitOnly || items != null) list.Add((f, value, items));
				}
			}
			return list;
		}
	}
}
