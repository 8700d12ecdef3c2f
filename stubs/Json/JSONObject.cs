// Stand-in for JSONObject (outside code: the Socket.IO client's JSON type, also used by DataManager), parsed with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>A JSON value: type, list/keys, str, n/i, b. A string keeps its text as written in JSON (escapes such
/// as \" stay in str) and is written back as is: the game's chat code escapes for that and undoes it.
/// Malformed or empty text gives a NULL object (Count 0).</summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public bool useInt;
	public long i;
	public bool b;

	public JSONObject() { }
	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) { list = new List<JSONObject>(); if (t == Type.OBJECT) keys = new List<string>(); }
	}
	/// <summary>An object of string fields (the values taken as JSON string text).</summary>
	public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
	{
		if (dic != null) foreach (var p in dic) AddField(p.Key, CreateStringObject(p.Value));
	}
	/// <summary>Parses JSON text.</summary>
	public JSONObject(string str) { Parse(str); }

	public static JSONObject Create(string val) { return new JSONObject(val); }
	public static JSONObject CreateStringObject(string val) { return new JSONObject { type = val == null ? Type.NULL : Type.STRING, str = val }; }

	/// <summary>The number of items (array) or fields (object); 0 for any other value.</summary>
	public int Count { get { return list == null ? 0 : list.Count; } }

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	void Parse(string text)
	{
		type = Type.NULL;
		if (string.IsNullOrWhiteSpace(text)) return;
		try
		{
			using (var doc = JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Read(doc.RootElement, this);
		}
		catch (JsonException) { type = Type.NULL; list = null; keys = null; }
	}

	static void Read(JsonElement e, JSONObject o)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				o.type = Type.OBJECT; o.list = new List<JSONObject>(); o.keys = new List<string>();
				foreach (var p in e.EnumerateObject()) { var c = new JSONObject(); Read(p.Value, c); o.keys.Add(p.Name); o.list.Add(c); }
				break;
			case JsonValueKind.Array:
				o.type = Type.ARRAY; o.list = new List<JSONObject>();
				foreach (var x in e.EnumerateArray()) { var c = new JSONObject(); Read(x, c); o.list.Add(c); }
				break;
			case JsonValueKind.String:
				var raw = e.GetRawText();
				o.type = Type.STRING; o.str = raw.Substring(1, raw.Length - 2);
				break;
			case JsonValueKind.Number:
				o.type = Type.NUMBER;
				o.n = (float)e.GetDouble();
				if (e.TryGetInt64(out var l)) { o.useInt = true; o.i = l; } else o.i = (long)o.n;
				break;
			case JsonValueKind.True: case JsonValueKind.False:
				o.type = Type.BOOL; o.b = e.ValueKind == JsonValueKind.True;
				break;
			default: o.type = Type.NULL; break;
		}
	}

	/// <summary>Adds a field to an object.</summary>
	public void AddField(string name, JSONObject obj)
	{
		if (obj == null) return;
		keys.Add(name);
		list.Add(obj);
	}
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }

	public bool HasField(string name) { return type == Type.OBJECT && keys != null && keys.Contains(name); }
	public JSONObject GetField(string name) { return HasField(name) ? list[keys.IndexOf(name)] : null; }

	/// <summary>Reads a field into <paramref name="field"/>: a string's text, or a number's or bool's JSON
	/// text; false when the field is missing.</summary>
	public bool GetField(ref string field, string name)
	{
		var o = GetField(name);
		if (o == null || o.type == Type.NULL || o.type == Type.OBJECT || o.type == Type.ARRAY) return false;
		field = o.type == Type.STRING ? o.str : o.ToString();
		return true;
	}

	/// <summary>Compact JSON text.</summary>
	public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append('"').Append(str).Append('"'); break;
			case Type.NUMBER:
				if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (float.IsNaN(n) || float.IsInfinity(n)) sb.Append("null");
				else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					sb.Append('"').Append(keys[k]).Append("\":");
					if (list[k] == null) sb.Append("null"); else list[k].Write(sb);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					if (list[k] == null) sb.Append("null"); else list[k].Write(sb);
				}
				sb.Append(']');
				break;
			default: sb.Append("null"); break;
		}
	}
}
