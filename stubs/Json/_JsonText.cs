// Part of the JSON stand-ins (stubs/Json): reading JSON text with System.Text.Json for MiniJSON and SimpleJSON, and writing it for MiniJSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace JsonStandIn
{
	internal static class JsonText
	{
		internal static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		/// <summary>Parses <paramref name="json"/> into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long (integers
		/// that fit), double, string, bool or null; null for null, empty or malformed text.</summary>
		internal static object Parse(string json)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json, Options)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var m = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) m[p.Name] = Convert(p.Value);
					return m;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var x in e.EnumerateArray()) l.Add(Convert(x));
					return l;
				case JsonValueKind.Number: return e.TryGetInt64(out var n) ? (object)n : e.GetDouble();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Compact JSON of maps, lists, strings, numbers, bools and null (other objects as their text).</summary>
		internal static string Write(object o)
		{
			var sb = new StringBuilder();
			Write(sb, o, 0);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object o, int depth)
		{
			if (depth > 64) throw new InvalidOperationException("JSON: object nested too deep");
			switch (o)
			{
				case null: sb.Append("null"); return;
				case string s: Quote(sb, s); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case char c: Quote(sb, c.ToString()); return;
				// An enum is written as its number here, whereas MiniJSON writes the enum's name
				// as a JSON string.
				case Enum e: sb.Append(System.Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); return;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
				case IConvertible n when n is int || n is long || n is short || n is sbyte || n is uint || n is ulong || n is ushort || n is byte || n is decimal:
					sb.Append(n.ToString(CultureInfo.InvariantCulture)); return;
				case IDictionary map:
					sb.Append('{');
					bool first = true;
					foreach (DictionaryEntry p in map)
					{
						if (!first) sb.Append(',');
						first = false;
						Quote(sb, p.Key.ToString());
						sb.Append(':');
						Write(sb, p.Value, depth + 1);
					}
					sb.Append('}');
					return;
				case IEnumerable list:
					sb.Append('[');
					bool head = true;
					foreach (var x in list)
					{
						if (!head) sb.Append(',');
						head = false;
						Write(sb, x, depth + 1);
					}
					sb.Append(']');
					return;
				default: Quote(sb, o.ToString()); return;
			}
		}

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (var c in s)
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			sb.Append('"');
		}
	}
}
