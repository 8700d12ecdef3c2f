// Part of the engine stand-in: the blank placeholder assets that Resources, AssetBundle and WWW
// give (1x1 Texture2D, silent AudioClip, empty TextAsset, blank GameObject...), of the type asked
// for or that the name implies.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class Assets
	{
		/// <summary>The type an asset name implies: by its extension, else (for names without one) by
		/// the folder of the bundle it comes from (se/, voice/, bgm/, sound/ hold clips), else a prefab.</summary>
		public static Type TypeFor(string name, string source)
		{
			switch (Path.GetExtension(name ?? "").ToLowerInvariant())
			{
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".bmp": case ".gif": case ".exr": case ".tif":
					return typeof(Texture2D);
				case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": case ".html": case ".htm": case ".yaml": case ".yml": case ".atlas": case ".skel": case ".fnt":
					return typeof(TextAsset);
				case ".ogg": case ".wav": case ".mp3": case ".aif": case ".aiff": case ".m4a":
					return typeof(AudioClip);
				case ".mat": return typeof(Material);
				case ".shader": return typeof(Shader);
				case ".anim": return typeof(AnimationClip);
				case ".prefab": return typeof(GameObject);
			}
			if (Path.GetExtension(name ?? "") == "" && source != null)
				foreach (var part in source.Replace('\\', '/').Split('/', '?', '&', '='))
					if (part == "se" || part == "voice" || part == "bgm" || part == "sound") return typeof(AudioClip);
			return typeof(GameObject);
		}

		/// <summary>A blank asset of <paramref name="type"/> named <paramref name="name"/> (its file name without extension).</summary>
		public static Object Create(Type type, string name)
		{
			name = Path.GetFileNameWithoutExtension(name ?? "");
			if (type == null || type == typeof(Object)) type = typeof(GameObject);
			if (type == typeof(GameObject)) return Engine.CreatePlaceholder(name, false);
			if (typeof(Component).IsAssignableFrom(type)) return Engine.CreatePlaceholder(name, false).GetComponent(type);
			if (type == typeof(TextAsset)) return new TextAsset("") { name = name };
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip(name);
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			if (type == typeof(Shader)) return Shader.Find(name);
			if (type == typeof(Sprite)) { var s = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
			if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = name;
				return o;
			}
			return null;
		}
	}
}
