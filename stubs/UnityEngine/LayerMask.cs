// Stand-in for UnityEngine.LayerMask (Unity engine): Unity's built-in layers; a layer name the game's
// project would define gets the next free number from 8, in the order first asked.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] ?? "" : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}
}
