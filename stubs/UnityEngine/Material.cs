// Stand-in for Unity's Material, Shader and Graphics (Unity engine): a material keeps the
// properties set on it; Shader.Find gives a shader by name; Graphics.Blit draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		Shader(string name) { this.name = name; }
		/// <summary>A shader with that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object, ICloneableAsset
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		T Get<T>(string n) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		/// <summary>True for the properties set on this material.</summary>
		public bool HasProperty(string n) { return props.ContainsKey(n); }
		public void SetColor(string n, Color value) { props[n] = value; }
		public Color GetColor(string n) { return Get<Color>(n); }
		public void SetFloat(string n, float value) { props[n] = value; }
		public void SetInt(string n, int value) { props[n] = value; }
		public int GetInt(string n) { object v; return props.TryGetValue(n, out v) ? (v is float f ? (int)f : v is int i ? i : 0) : 0; }
		public void SetTexture(string n, Texture value) { props[n] = value; }

		object ICloneableAsset.CloneAsset() { return new Material(this); }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}
}
