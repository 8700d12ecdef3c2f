// Stand-in for MiniJSON (outside code): Json.Deserialize/Serialize via System.Text.Json.
using JsonStandIn;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, long (integers), double, string, bool or null;
		/// null for malformed text.</summary>
		public static object Deserialize(string json)
		{
			return JsonText.Parse(json);
		}
		public static string Serialize(object obj) { return JsonText.Write(obj); }
	}
}
