// Stand-in for UnityEngine.Resources (Unity engine): there are no built-in assets, so Load gives a
// blank placeholder of the type asked for or that the path implies (one object per path and type).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance == null || systemTypeInstance == typeof(Object) ? Assets.TypeFor(path, null) : systemTypeInstance;
			Object o;
			if (!loaded.TryGetValue((path, type), out o) || o == null) loaded[(path, type)] = o = Assets.Create(type, path);
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
	}
}
