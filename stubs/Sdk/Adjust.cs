// Stand-in for the parts of the Adjust SDK (outside code, analytics) that src/com/adjust/sdk lacks: calls are logged.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		/// <summary>
		/// This stub only logs the event token and partner parameters to the Unity console, whereas
		/// the real Adjust SDK sends the event to Adjust's servers.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent == null) { Debug.Log("Adjust trackEvent: missing event"); return; }
			var sb = new StringBuilder("Adjust trackEvent ").Append(adjustEvent.eventToken);
			foreach (var p in adjustEvent.partnerList) sb.Append(' ').Append(p.Key).Append('=').Append(p.Value);
			Debug.Log(sb.ToString());
		}
	}

	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal readonly List<KeyValuePair<string, string>> partnerList = new List<KeyValuePair<string, string>>();
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
		public void addPartnerParameter(string key, string value) { partnerList.Add(new KeyValuePair<string, string>(key, value)); }
	}

	public static class AdjustUtils
	{
		public const string KeyAdid = "adid";
		public const string KeyMessage = "message";
		public const string KeyTimestamp = "timestamp";
		public const string KeyEventToken = "eventToken";
		public const string KeyWillRetry = "willRetry";
		public const string KeyJsonResponse = "jsonResponse";

		/// <summary>The value of <paramref name="key"/>, or null.</summary>
		public static string TryGetValue(Dictionary<string, string> dictionary, string key)
		{
			return dictionary != null && key != null && dictionary.TryGetValue(key, out var v) ? v : null;
		}
		/// <summary>The text of node[key], or null when the key is missing.</summary>
		public static string GetJsonString(JSONNode node, string key)
		{
			var v = node == null ? null : node[key];
			return v == null ? null : v.Value;
		}
		/// <summary>Copies an object's fields: objects as nested dictionaries, arrays as List&lt;object&gt;, values as their text.</summary>
		public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
		{
			if (jsonObject == null || output == null) return;
			foreach (var key in jsonObject.Keys) output[key] = Plain(jsonObject.node[key]);
		}
		static object Plain(SimpleJSON.JSONNode n)
		{
			if (n is null) return null;
			if (n is SimpleJSON.JSONClass c)
			{
				var d = new Dictionary<string, object>();
				foreach (var key in c.Keys) d[key] = Plain(c[key]);
				return d;
			}
			if (n is SimpleJSON.JSONArray a)
			{
				var l = new List<object>();
				foreach (var x in a.Children) l.Add(Plain(x));
				return l;
			}
			return n.Value;
		}
		/// <summary>Compact JSON of the response dictionary (null gives null).</summary>
		public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
		{
			return dictionary == null ? null : MiniJSON.Json.Serialize(dictionary);
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Wrap(SimpleJSON.JSON.Parse(aJSON)); }
	}

	public class JSONNode
	{
		internal readonly SimpleJSON.JSONNode node;
		internal JSONNode(SimpleJSON.JSONNode node) { this.node = node; }
		internal static JSONNode Wrap(SimpleJSON.JSONNode n)
		{
			if (n is null) return null;
			if (n is SimpleJSON.JSONClass c) return new JSONClass(c);
			return new JSONNode(n);
		}
		public JSONNode this[string aKey] { get { return Wrap(node[aKey]); } }
		public string Value { get { return node.Value; } }
		public JSONClass AsObject { get { return this as JSONClass; } }
	}

	public class JSONClass : JSONNode
	{
		internal JSONClass(SimpleJSON.JSONClass c) : base(c) { }
		public IEnumerable<string> Keys { get { return ((SimpleJSON.JSONClass)node).Keys; } }
	}
}
