// Stand-in for JSONObject (outside code: the Socket.IO client's JSON type, also used by DataManager), parsed with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>A JSON value: type, list/keys, str, n/i, b. A string keeps its text as written in JSON (escapes such
/// as \" stay in str) and is written back as is: the game's chat code escapes for that and undoes it.
/// Malformed or empty text gives a NULL object (Count 0).</summary>
public class JSONObject : IEnumerable
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }
	public delegate void FieldNotFound(string name);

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
	public JSONObject(bool b) { type = Type.BOOL; this.b = b; }
	public JSONObject(float f) { type = Type.NUMBER; n = f; i = (long)f; }
	public JSONObject(long l) { type = Type.NUMBER; useInt = true; i = l; n = l; }
	public JSONObject(int l) : this((long)l) { }
	/// <summary>An object of string fields (the values taken as JSON string text).</summary>
	public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
	{
		if (dic != null) foreach (var p in dic) AddField(p.Key, CreateStringObject(p.Value));
	}
	public JSONObject(Dictionary<string, JSONObject> dic) : this(Type.OBJECT)
	{
		if (dic != null) foreach (var p in dic) AddField(p.Key, p.Value);
	}
	public JSONObject(JSONObject[] objs) : this(Type.ARRAY) { if (objs != null) list.AddRange(objs); }
	/// <summary>Parses JSON text.</summary>
	public JSONObject(string str) { Parse(str); }

	public static JSONObject Create() { return new JSONObject(); }
	public static JSONObject Create(Type t) { return new JSONObject(t); }
	public static JSONObject Create(bool val) { return new JSONObject(val); }
	public static JSONObject Create(float val) { return new JSONObject(val); }
	public static JSONObject Create(int val) { return new JSONObject(val); }
	public static JSONObject Create(long val) { return new JSONObject(val); }
	public static JSONObject Create(string val) { return new JSONObject(val); }
	public static JSONObject Create(Dictionary<string, string> dic) { return new JSONObject(dic); }
	public static JSONObject CreateStringObject(string val) { return new JSONObject { type = val == null ? Type.NULL : Type.STRING, str = val }; }
	public static JSONObject CreateBakedObject(string val) { return new JSONObject { type = Type.BAKED, str = val }; }
	public static JSONObject nullJO { get { return new JSONObject(Type.NULL); } }
	public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
	public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }

	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsString { get { return type == Type.STRING; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsBool { get { return type == Type.BOOL; } }
	public bool IsArray { get { return type == Type.ARRAY; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public float f { get { return n; } }
	/// <summary>The number of items (array) or fields (object); 0 for any other value.</summary>
	public int Count { get { return list == null ? 0 : list.Count; } }

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
		set { if (list != null && index >= 0 && index < list.Count) list[index] = value; }
	}
	public JSONObject this[string index] { get { return GetField(index); } set { SetField(index, value); } }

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

	/// <summary>Appends to an array (a NULL object becomes an array).</summary>
	public void Add(JSONObject obj)
	{
		if (obj == null) return;
		if (type != Type.ARRAY) { type = Type.ARRAY; list = list ?? new List<JSONObject>(); }
		list.Add(obj);
	}
	public void Add(bool val) { Add(Create(val)); }
	public void Add(float val) { Add(Create(val)); }
	public void Add(int val) { Add(Create(val)); }
	public void Add(string str) { Add(CreateStringObject(str)); }

	/// <summary>Adds a field to an object (a NULL object becomes an object).</summary>
	public void AddField(string name, JSONObject obj)
	{
		if (obj == null) return;
		if (type != Type.OBJECT)
		{
			keys = keys ?? new List<string>();
			if (type == Type.ARRAY) for (int k = 0; k < list.Count; k++) keys.Add(k.ToString(CultureInfo.InvariantCulture));
			else list = list ?? new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj);
	}
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
	public void AddField(string name, bool val) { AddField(name, Create(val)); }
	public void AddField(string name, float val) { AddField(name, Create(val)); }
	public void AddField(string name, int val) { AddField(name, Create(val)); }
	public void AddField(string name, long val) { AddField(name, Create(val)); }

	public void SetField(string name, JSONObject obj)
	{
		if (HasField(name)) { list[keys.IndexOf(name)] = obj; return; }
		AddField(name, obj);
	}
	public void SetField(string name, string val) { SetField(name, CreateStringObject(val)); }
	public void SetField(string name, bool val) { SetField(name, Create(val)); }
	public void SetField(string name, float val) { SetField(name, Create(val)); }
	public void SetField(string name, int val) { SetField(name, Create(val)); }
	public void RemoveField(string name)
	{
		if (!HasField(name)) return;
		int k = keys.IndexOf(name);
		keys.RemoveAt(k);
		list.RemoveAt(k);
	}

	public bool HasField(string name) { return type == Type.OBJECT && keys != null && keys.Contains(name); }
	public bool HasFields(string[] names) { foreach (var nm in names) if (!HasField(nm)) return false; return true; }
	public JSONObject GetField(string name) { return HasField(name) ? list[keys.IndexOf(name)] : null; }

	/// <summary>Reads a field into <paramref name="field"/>: a string's text, or a number's or bool's JSON
	/// text; false (and <paramref name="fail"/> told) when the field is missing.</summary>
	public bool GetField(ref string field, string name, FieldNotFound fail = null)
	{
		var o = GetField(name);
		if (o != null && o.type != Type.NULL && o.type != Type.OBJECT && o.type != Type.ARRAY)
		{
			field = o.type == Type.STRING || o.type == Type.BAKED ? o.str : o.ToString();
			return true;
		}
		fail?.Invoke(name);
		return false;
	}
	public bool GetField(ref float field, string name, FieldNotFound fail = null)
	{
		var o = GetField(name);
		if (o != null && o.type == Type.NUMBER) { field = o.n; return true; }
		fail?.Invoke(name);
		return false;
	}
	public bool GetField(ref int field, string name, FieldNotFound fail = null)
	{
		var o = GetField(name);
		if (o != null && o.type == Type.NUMBER) { field = o.useInt ? (int)o.i : (int)o.n; return true; }
		fail?.Invoke(name);
		return false;
	}
	public bool GetField(ref long field, string name, FieldNotFound fail = null)
	{
		var o = GetField(name);
		if (o != null && o.type == Type.NUMBER) { field = o.useInt ? o.i : (long)o.n; return true; }
		fail?.Invoke(name);
		return false;
	}
	public bool GetField(ref bool field, string name, FieldNotFound fail = null)
	{
		var o = GetField(name);
		if (o != null && o.type == Type.BOOL) { field = o.b; return true; }
		fail?.Invoke(name);
		return false;
	}

	/// <summary>The fields of an object whose values are strings, numbers or bools, as their text.</summary>
	public Dictionary<string, string> ToDictionary()
	{
		if (type != Type.OBJECT) return null;
		var d = new Dictionary<string, string>();
		for (int k = 0; k < list.Count; k++)
		{
			var v = list[k];
			if (v.type == Type.STRING) d[keys[k]] = v.str;
			else if (v.type == Type.NUMBER || v.type == Type.BOOL) d[keys[k]] = v.ToString();
		}
		return d;
	}
	public void Clear() { type = Type.NULL; list?.Clear(); keys?.Clear(); str = ""; n = 0; i = 0; b = false; }
	public JSONObject Copy() { return Create(ToString()); }

	public IEnumerator GetEnumerator() { return (list ?? new List<JSONObject>()).GetEnumerator(); }

	/// <summary>Compact JSON text.</summary>
	public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
	public string ToString(bool pretty) { return ToString(); }
	public string Print(bool pretty = false) { return ToString(); }

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append('"').Append(str).Append('"'); break;
			case Type.BAKED: sb.Append(str); break;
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
