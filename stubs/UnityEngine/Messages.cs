// Part of the engine stand-in: calls a script's method by name, as Unity's messages
// (SendMessage, the life cycle, Invoke, StartCoroutine by name) do, at any access level.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The nearest method of that name taking no or one argument; of two overloads, the
		/// one that takes an argument when <paramref name="withValue"/>, else the one that takes none.</summary>
		public static MethodInfo Find(Type type, string name, bool withValue = true)
		{
			if (cache.TryGetValue((type, name, withValue), out var found)) return found;
			MethodInfo best = null;
			for (var t = type; t != null && best == null; t = t.BaseType)
				foreach (var m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						if (best == null || (m.GetParameters().Length == 1) == withValue) best = m;
					}
			return cache[(type, name, withValue)] = best;
		}

		/// <summary>Calls the method (a missing one is logged); exceptions are logged, as Unity does. Returns its result.</summary>
		public static object Call(Component target, string name, object value)
		{
			var m = Find(target.GetType(), name, value != null);
			if (m == null)
			{
				Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
				return null;
			}
			return Invoke(target, m, value);
		}

		public static object Invoke(object target, MethodInfo m, object value)
		{
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		static object Convert(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return value;
		}

		/// <summary>Sends to every script on the object. True when one had the method.</summary>
		public static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				var m = Find(c.GetType(), name, value != null);
				if (m == null) continue;
				any = true;
				Invoke(c, m, value);
			}
			return any;
		}
	}
}
