// Stand-in for SimpleJSON (outside code): JSON.Parse into a JSONNode tree via System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using JsonStandIn;

namespace SimpleJSON
{
	/// <summary>Parses into JSONClass (objects), JSONArray and JSONData (values, whose Value is their text); a missing
	/// key or index gives null; null, empty or malformed text gives null.</summary>
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			try
			{
				using (var doc = JsonDocument.Parse(aJSON, JsonText.Options)) return JSONNode.From(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}
	}

	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return null; } }
		public virtual string Value { get { return ""; } }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add("", aItem); }

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		internal static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var c = new JSONClass();
					foreach (var p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
					return c;
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (var x in e.EnumerateArray()) a.Add(From(x));
					return a;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText()) { quoted = false };
				case JsonValueKind.True: return new JSONData("true") { quoted = false };
				case JsonValueKind.False: return new JSONData("false") { quoted = false };
				default: return new JSONData("null") { quoted = false };
			}
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> list = new List<JSONNode>();
		public override IEnumerable<JSONNode> Children { get { return list.ToArray(); } }
		public override void Add(string aKey, JSONNode aItem) { list.Add(aItem); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); if (list[i] is null) sb.Append("null"); else list[i].Write(sb); }
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
		int IndexOf(string key) { return items.FindIndex(p => p.Key == key); }
		public override JSONNode this[string aKey]
		{
			get { int i = IndexOf(aKey); return i < 0 ? null : items[i].Value; }
		}
		public IEnumerable<string> Keys { get { return items.Select(p => p.Key).ToArray(); } }
		public override IEnumerable<JSONNode> Children { get { return items.Select(p => p.Value).ToArray(); } }
		public override void Add(string aKey, JSONNode aItem)
		{
			int i = aKey == null ? -1 : IndexOf(aKey);
			var pair = new KeyValuePair<string, JSONNode>(aKey ?? System.Guid.NewGuid().ToString(), aItem);
			if (i >= 0) items[i] = pair; else items.Add(pair);
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				JsonText.Quote(sb, items[i].Key);
				sb.Append(':');
				if (items[i].Value is null) sb.Append("null"); else items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	/// <summary>A value: its text (a number's digits, "true"/"false", "null" or the string itself).</summary>
	public class JSONData : JSONNode
	{
		string value;
		internal bool quoted = true;
		public JSONData(string aData) { value = aData; }
		public override string Value { get { return value; } }
		internal override void Write(StringBuilder sb) { if (quoted) JsonText.Quote(sb, value ?? ""); else sb.Append(value); }
	}
}
