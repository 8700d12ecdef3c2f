// Stand-in for SimpleJSON (outside code): JSON.Parse into a JSONNode tree via System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using JsonStandIn;

namespace SimpleJSON
{
	/// <summary>Parses into JSONClass (objects), JSONArray and JSONData (values, whose Value is their text); a missing
	/// key gives null; null, empty or malformed text gives null.</summary>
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
				case JsonValueKind.Number: return new JSONData(e.GetRawText());
				case JsonValueKind.True: return new JSONData("true");
				case JsonValueKind.False: return new JSONData("false");
				default: return new JSONData("null");
			}
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> list = new List<JSONNode>();
		public override IEnumerable<JSONNode> Children { get { return list.ToArray(); } }
		public override void Add(string aKey, JSONNode aItem) { list.Add(aItem); }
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
		/// <summary>A key given again replaces its value, as JSON's last duplicate wins.</summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			int i = IndexOf(aKey);
			var pair = new KeyValuePair<string, JSONNode>(aKey, aItem);
			if (i >= 0) items[i] = pair; else items.Add(pair);
		}
	}

	/// <summary>A value: its text (a number's digits, "true"/"false", "null" or the string itself).</summary>
	public class JSONData : JSONNode
	{
		readonly string value;
		public JSONData(string aData) { value = aData; }
		public override string Value { get { return value; } }
	}
}
