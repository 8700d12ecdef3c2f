// Part of the engine stand-in: which fields Unity serializes, and the copy Instantiate makes of
// them (references into the copied tree point at the copies; other objects stay shared).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Instance fields that are public or [SerializeField], not [NonSerialized], readonly or of a type Unity skips.</summary>
		public static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out var found)) return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Auto-property backing fields are skipped even when marked [field:
					// SerializeField], which Unity does serialize.
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.Name.Contains("k__BackingField")) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					list.Add(f);
				}
			return cache[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Only the element type is checked, so a nested array such as int[][] (or a
			// List<int[]>) passes here; Unity serializes no nested arrays or lists.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t == typeof(object) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>As Unity loads a scene object: no serialized string, list, array or serializable
		/// class is left null.</summary>
		public static void FillDefaults(object obj, int depth = 0)
		{
			if (depth > 7) return;
			foreach (var f in Fields(obj.GetType()))
			{
				var t = f.FieldType;
				if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
				object value;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType) value = Activator.CreateInstance(t);
				else
				{
					value = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
						? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
					FillDefaults(value, depth + 1);
				}
				f.SetValue(obj, value);
			}
		}

		public static void Copy(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
		}

		static object CloneValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (var item in list) copy.Add(CloneValue(item, map, depth + 1));
				return copy;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return v;
			object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			// A plain object met twice maps to one copy, so shared references stay shared; Unity
			// serializes such a class (without [SerializeReference]) inline and gives each field
			// its own copy.
			if (!t.IsValueType) map[v] = obj;
			foreach (var f in Fields(t)) f.SetValue(obj, CloneValue(f.GetValue(v), map, depth + 1));
			return obj;
		}
	}
}
