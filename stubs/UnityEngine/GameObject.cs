// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, messages.
// A "placeholder" is an object the stand-in made in place of a scene object or prefab that
// does not exist here (and its clones): asked for a component it lacks, it grows one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		/// <summary>Part of the running scene; false for assets (prefabs) that never run.</summary>
		internal bool inScene;
		internal bool isPlaceholder;

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			Attach(new Transform());
			if (inScene) Engine.objects.Add(this);
		}

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour mb) Engine.behaviours.Add(mb);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		internal bool activeChain { get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeChain); } }
		public bool activeInHierarchy { get { return inScene && !destroyed && activeChain; } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && FindComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (isPlaceholder) Engine.Fill(c);
			if (activeInHierarchy) Engine.AwakeAndEnable(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component FindComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		/// <summary>A placeholder grows a concrete component type it lacks, but not a second script of a
		/// kind it holds one of (types sharing an interface of the game, e.g. the icon kinds): code that
		/// asks an icon which kind it is gets null for the kinds it is not.</summary>
		internal Component Grow(Type type)
		{
			if (!isPlaceholder || destroyed || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform)) return null;
			if (components.Any(c => !c.destroyed && SameKind(c.GetType(), type))) return null;
			return AddComponent(type);
		}
		static bool SameKind(Type a, Type b)
		{
			return a.GetInterfaces().Intersect(b.GetInterfaces()).Any(i => i.Namespace == null || !(i.Namespace.StartsWith("System") || i.Namespace.StartsWith("UnityEngine")));
		}

		/// <summary>
		/// Unity gives null when no component of the type is found; here a placeholder may grow one
		/// instead, unless Grow declines.
		/// </summary>
		public Component GetComponent(Type type) { return FindComponent(type) ?? Grow(type); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !activeChain) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
				foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			foreach (var g in Subtree(includeInactive))
			{
				var c = g.FindComponent(type);
				if (c != null) return c;
			}
			// When no object in the subtree holds the type, a placeholder grows the component on
			// itself rather than on a child, where Unity would give null.
			return Grow(type);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Subtree(includeInactive).SelectMany(g => g.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}
		public Component GetComponentInParent(Type type)
		{
			// Inactive objects on the way up are searched too, whereas Unity's
			// GetComponentInParent skips inactive objects unless asked to include them.
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.FindComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool any = false;
			foreach (var g in Subtree(false).ToList())
				if (g.activeInHierarchy) any |= Messages.Send(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) any |= Messages.Send(t.gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		/// <summary>Finds an active object in the scene by name, or by a path such as "A/B".</summary>
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				var t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!name.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}
	}
}
