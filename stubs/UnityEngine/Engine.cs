// The engine stand-in's own entry (not a Unity API): the frame loop that the Player and the tests
// drive with Step, the life cycle as Unity orders it, coroutines, Invoke, Destroy, Instantiate,
// the scene-builder hook and the filling of serialized fields of objects the stand-in builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static readonly List<(string name, AsyncOperation op)> sceneLoads = new List<(string, AsyncOperation)>();
		internal static readonly List<Task> pendingIO = new List<Task>();

		/// <summary>Builds scene <c>name</c> when the game loads it (set by the start).</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Every line Debug prints, for the start and the tests.</summary>
		public static event Action<LogType, string> Logged;

		internal static void Log(LogType type, string text)
		{
			if (Logged != null) Logged(type, text);
			else Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		}
		internal static bool isLoadingLevel { get { return sceneLoads.Count > 0; } }

		/// <summary>Runs one frame of <paramref name="seconds"/>: time, scene loads, Start, Update,
		/// Invoke, coroutines, LateUpdate, end of frame, then the destroys of the frame.</summary>
		public static void Step(float seconds)
		{
			WaitForIO();
			Time.Advance(seconds);
			foreach (var (name, op) in sceneLoads.ToArray())
			{
				sceneLoads.RemoveAt(0);
				SceneBuilder?.Invoke(name);
				op.isDoneValue = true;
			}
			RunStarts();
			foreach (var b in behaviours.ToArray())
				if (b.started && Runs(b)) Call(b, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (var b in behaviours.ToArray())
				if (b.started && Runs(b)) Call(b, "LateUpdate");
			RunCoroutines(true);
			RunDestroys();
		}

		/// <summary>Destroys every object and clears the loop, so a new game can boot (tests). The roots go
		/// newest first, so that the scenes go before the boot scene's managers their OnDestroy may use.
		/// Objects made while it runs (a singleton an OnDestroy asks for again) go too.</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
				foreach (var g in objects.ToArray().Reverse()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); sceneLoads.Clear();
			Time.Reset();
		}

		static void WaitForIO()
		{
			Task[] io;
			lock (pendingIO) { io = pendingIO.ToArray(); pendingIO.Clear(); }
			if (io.Length > 0) Task.WaitAll(io, TimeSpan.FromSeconds(30));
		}
		internal static void AddIO(Task t) { lock (pendingIO) pendingIO.Add(t); }

		static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static readonly Dictionary<(Type, string), MethodInfo> lifeCache = new Dictionary<(Type, string), MethodInfo>();
		static object Call(Component c, string name)
		{
			var key = (c.GetType(), name);
			if (!lifeCache.TryGetValue(key, out var m))
			{
				m = Messages.Find(c.GetType(), name, false);
				if (m != null && m.GetParameters().Length != 0) m = null;
				lifeCache[key] = m;
			}
			return m == null ? null : Messages.Invoke(c, m, null);
		}

		static void RunStarts()
		{
			for (bool more = true; more;)
			{
				more = false;
				foreach (var b in behaviours.ToArray())
				{
					if (b.started || !b.awoken || !Runs(b)) continue;
					b.started = true;
					more = true;
					if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
				}
			}
		}

		// ---- life cycle ----
		internal static void AwakeAndEnable(Component c)
		{
			if (!(c is Behaviour b) || c.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour) Call(b, "Awake");
			}
			if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy && !b.destroyed) Enable(b);
		}
		internal static void Enable(Behaviour b)
		{
			if (b.enabledCalled) return;
			b.enabledCalled = true;
			if (b is MonoBehaviour) Call(b, "OnEnable");
		}
		internal static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			if (b is MonoBehaviour) Call(b, "OnDisable");
		}
		/// <summary>Wakes and enables the scripts of an object that has become active in the hierarchy.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				AwakeAndEnable(c);
			}
			foreach (var child in go.transform.children.ToArray())
				if (go.activeInHierarchy && child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}
		/// <summary>Disables the scripts of an object that is no longer active, and stops their coroutines.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (var c in go.components.ToArray())
				if (c is Behaviour b && !b.destroyed)
				{
					Disable(b);
					if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
				}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!destroys.Any(d => ReferenceEquals(d.obj, obj))) destroys.Add((obj, Time.time + t));
		}
		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
				if (d.time <= Time.time)
				{
					destroys.Remove(d);
					if (d.obj) DestroyNow(d.obj);
				}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				if (c is Behaviour b && c.gameObject.activeInHierarchy) Disable(b);
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.OnDestroyNative();
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (var c in go.components.ToArray()) DestroyComponent(c);
			go.OnDestroyNative();
			objects.Remove(go);
		}
		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				invokes.RemoveAll(i => i.owner == mb);
				if (mb.awoken) Call(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.OnDestroyNative();
		}

		internal static IEnumerable<Component> AllComponents(bool includeInactive)
		{
			return objects.ToArray().Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).SelectMany(g => g.components.ToArray());
		}

		// ---- scenes ----
		internal static AsyncOperation LoadScene(string name)
		{
			var op = new AsyncOperation();
			sceneLoads.Add((name, op));
			return op;
		}

		// ---- Invoke ----
		internal class InvokeCall { public MonoBehaviour owner; public string method; public float time; public float repeat; }
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.OrderBy(x => x.time).ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				if (!i.owner.destroyed) Messages.Call(i.owner, i.method, null);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray())
				if (c.owner == owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			var w = c.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.waitFrame == Time.frameCount) return false;
			switch (w)
			{
				case null: return true;
				case WaitForSeconds s: return Time.time >= c.waitStart + s.seconds;
				case Coroutine child: return child.done;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && Ready(c, endOfFrame)) Advance(c);
		}
		/// <summary>Runs the routine to its next yield; a nested routine that ends at once lets it go on.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (c.done) return;
				if (!more)
				{
					c.done = true;
					coroutines.Remove(c);
					foreach (var waiter in coroutines.ToArray())
						if (waiter.wait == c && !waiter.done) Advance(waiter);
					return;
				}
				var w = c.routine.Current;
				if (w is IEnumerator nested) w = StartCoroutine(c.owner, nested);
				c.wait = w;
				c.waitStart = Time.time;
				c.waitFrame = Time.frameCount;
				if (w is Coroutine child && child.done) continue;
				return;
			}
		}

		// ---- Instantiate ----
		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			var root = CloneTree(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			foreach (var (from, to) in pairs) Serialization.Copy(from, to, map);
			if (root.activeInHierarchy) Activate(root);
			return root;
		}
		internal static Component CloneComponent(Component original)
		{
			var go = Clone(original.gameObject);
			int index = original.gameObject.components.IndexOf(original);
			return go.components[index];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, isPlaceholder = src.isPlaceholder };
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[src.transform] = go.transform;
			var t = go.transform;
			if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			// Unity calls Awake only once the whole copy is made: keep the copy inactive meanwhile.
			bool active = go.activeSelfValue;
			if (parent == null) go.activeSelfValue = false;
			foreach (var c in src.components.Skip(1))
			{
				if (c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, t, map, pairs);
			if (parent == null) go.activeSelfValue = active;
			return go;
		}

		// ---- placeholders ----
		/// <summary>Makes a placeholder object: one that stands for a scene object or prefab that does not exist here.</summary>
		public static GameObject CreatePlaceholder(string name, bool inScene)
		{
			return new GameObject(name, inScene) { isPlaceholder = true };
		}
		[ThreadStatic] static HashSet<Type> fillPath;
		[ThreadStatic] static List<Component> fillStack;
		/// <summary>Fills each null serialized GameObject or concrete Component field of <paramref name="c"/>
		/// with a new blank child carrying it (recursively; a field of a type already on the path is a
		/// reference back to that ancestor, as a scene file holds it); other null serialized fields get
		/// what Unity's loading gives them (empty strings, lists and arrays).</summary>
		public static void Fill(Component c)
		{
			bool top = fillPath == null;
			if (top) { fillPath = new HashSet<Type>(); fillStack = new List<Component>(); }
			var type = c.GetType();
			if (!fillPath.Add(type) && !top) { return; }
			fillStack.Add(c);
			try
			{
				Serialization.FillDefaults(c);
				foreach (var f in Serialization.Fields(type))
				{
					var ft = f.FieldType;
					if (f.GetValue(c) is Object o && o) continue;
					if (ft == typeof(GameObject))
						f.SetValue(c, NewChild(c, f.Name).gameObject);
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !fillPath.Contains(ft))
					{
						var child = NewChild(c, f.Name);
						f.SetValue(c, ft == typeof(Transform) ? child : child.gameObject.AddComponent(ft));
					}
					else if (BackReference(c, ft) is Component back) f.SetValue(c, back);
				}
				FillNested(c, c, 0);
			}
			finally
			{
				fillPath.Remove(type);
				fillStack.RemoveAt(fillStack.Count - 1);
				if (top) { fillPath = null; fillStack = null; }
			}
		}
		/// <summary>The nearest ancestor on the fill path (not <paramref name="c"/> itself) of exactly that type, or null.</summary>
		static Component BackReference(Component c, Type ft)
		{
			for (int i = fillStack.Count - 1; i >= 0; i--)
				if (fillStack[i] != c && fillStack[i].GetType() == ft) return fillStack[i];
			return null;
		}
		/// <summary>The scene references inside [Serializable] class fields (e.g. a nested group of labels) are filled the same way, as children
		/// of the component; a field of the component's own type is the component (the group's link to its owner).</summary>
		static void FillNested(Component c, object obj, int depth)
		{
			if (depth > 3) return;
			foreach (var f in Serialization.Fields(obj.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(obj);
				if (depth > 0 && v == null)
				{
					if (ft == typeof(GameObject)) f.SetValue(obj, NewChild(c, f.Name).gameObject);
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !fillPath.Contains(ft))
					{
						var child = NewChild(c, f.Name);
						f.SetValue(obj, ft == typeof(Transform) ? child : child.gameObject.AddComponent(ft));
					}
					else if (ft.IsInstanceOfType(c)) f.SetValue(obj, c);
					else if (BackReference(c, ft) is Component back) f.SetValue(obj, back);
				}
				else if (v != null && !(v is Object) && !(v is string) && !(v is IEnumerable) && !ft.IsValueType)
					FillNested(c, v, depth + 1);
			}
		}
		static Transform NewChild(Component c, string name)
		{
			var go = new GameObject(name.TrimStart('_'), c.gameObject.inScene) { isPlaceholder = true };
			go.transform.parentValue = c.transform;
			c.transform.children.Add(go.transform);
			return go.transform;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}
