// Stand-in for UnityEngine.AssetBundle (Unity engine). The asset host stand-in serves a bundle as a
// JSON object mapping asset name -> text (e.g. {"data.json": "{...}"}); other bytes make an empty
// bundle. A TextAsset asked for a name the bundle holds gets that text; anything else asked for is a
// blank placeholder of the type asked for or that the name implies (see Assets.TypeFor).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> texts = new Dictionary<string, byte[]>();
		readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		readonly string source;
		/// <summary>The URL each downloaded byte array came from (WWW.bytes), so that a bundle made from
		/// them with LoadFromMemory knows its name, which may imply its assets' type (se/, voice/...).</summary>
		internal static readonly ConditionalWeakTable<byte[], string> origins = new ConditionalWeakTable<byte[], string>();

		AssetBundle(string source) { this.source = source; name = source == null ? "" : Path.GetFileName(source.Split('?')[0]); }

		internal static AssetBundle FromBytes(byte[] data, string source)
		{
			var b = new AssetBundle(source);
			try
			{
				using (var doc = JsonDocument.Parse(data))
					if (doc.RootElement.ValueKind == JsonValueKind.Object)
						foreach (var p in doc.RootElement.EnumerateObject())
							b.texts[p.Name] = Encoding.UTF8.GetBytes(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
			}
			catch (Exception) { }
			return b;
		}

		public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary, Origin(binary)); }
		static string Origin(byte[] binary) { string url; return binary != null && origins.TryGetValue(binary, out url) ? url : null; }

		/// <summary>The held name that <paramref name="n"/> means: as Unity, case-insensitive and with or without extension.</summary>
		string Held(string n)
		{
			if (n == null) return null;
			if (texts.ContainsKey(n)) return n;
			var bare = Path.GetFileNameWithoutExtension(n);
			return texts.Keys.FirstOrDefault(k => string.Equals(k, n, StringComparison.OrdinalIgnoreCase))
				?? texts.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), bare, StringComparison.OrdinalIgnoreCase) && (Path.GetExtension(n) == "" || Path.GetExtension(k) == ""));
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type)
		{
			if (destroyed || name == null) return null;
			var held = Held(name);
			if (type == null || type == typeof(Object))
			{
				var implied = Assets.TypeFor(held ?? name, source ?? this.name);
				type = held != null && implied == typeof(GameObject) && Path.GetExtension(held) != ".prefab" ? typeof(TextAsset) : implied;
			}
			var key = (held ?? name, type);
			Object o;
			if (loaded.TryGetValue(key, out o) && o != null) return o;
			if (held != null && type == typeof(TextAsset)) o = new TextAsset(Path.GetFileNameWithoutExtension(held), texts[held]);
			else o = Assets.Create(type, name);
			if (o != null) loaded[key] = o;
			return o;
		}

		/// <summary>Unload(true) also destroys the assets loaded from the bundle.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (var o in loaded.Values) if (o != null) DestroyImmediate(o);
			loaded.Clear();
			destroyed = true;
		}
	}
}
