// Stand-in for the Spine runtime's Json reader (outside code): JSON text to Dictionary/List/double/string/bool/null via System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Spine
{
	public static class Json
	{
		/// <summary>Parses the reader's text; malformed or empty text gives null. Every number comes back
		/// as double (integers up to 2^53 stay exact and print without a decimal point).</summary>
		public static object Deserialize(TextReader text)
		{
			if (text == null) return null;
			var s = text.ReadToEnd();
			if (string.IsNullOrWhiteSpace(s)) return null;
			try
			{
				using (var doc = JsonDocument.Parse(s, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
					return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		internal static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var x in e.EnumerateArray()) l.Add(Convert(x));
					return l;
				case JsonValueKind.Number: return e.GetDouble();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
