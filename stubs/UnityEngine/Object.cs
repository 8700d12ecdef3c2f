// Stand-in for UnityEngine.Object (Unity engine): identity, names, the "destroyed equals null"
// comparison, Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return this == (other as Object); }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (IsNull(a) && IsNull(b)) return true;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Engine.Clone(go);
			if (original is Component c) return Engine.CloneComponent(c);
			if (original is ICloneableAsset a) return (Object)a.CloneAsset();
			// Objects of any other kind, such as a TextAsset or a Sprite, throw here with the
			// "null" message; Unity would copy them.
			throw new ArgumentException("The Object you want to instantiate is null.");
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		/// <summary>
		/// The flag is ignored here. In Unity, an asset is destroyed only when this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static Object FindObjectOfType(Type type)
		{
			return Engine.AllComponents(false).FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.AllComponents(false).Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray<Object>();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		internal virtual void OnDestroyNative() { destroyed = true; }
	}

	/// <summary>An asset (texture, clip, material...) that Instantiate copies.</summary>
	internal interface ICloneableAsset { object CloneAsset(); }
}
