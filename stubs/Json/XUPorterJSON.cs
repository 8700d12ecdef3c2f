// Stand-in for XUPorter's MiniJSON (outside code): jsonDecode/jsonEncode via System.Text.Json.
using System.Collections;
using JsonStandIn;

namespace XUPorterJSON
{
	public class MiniJSON
	{
		/// <summary>Hashtable, ArrayList, double, string, bool or null; null for malformed text.</summary>
		public static object jsonDecode(string json)
		{
			return JsonText.Parse(json, () => new Hashtable(), () => new ArrayList(), e => e.GetDouble());
		}
		public static string jsonEncode(object json) { return JsonText.Write(json); }
	}

	public static class MiniJsonExtensions
	{
		public static string toJson(this Hashtable obj) { return MiniJSON.jsonEncode(obj); }
		public static string toJson(this ArrayList obj) { return MiniJSON.jsonEncode(obj); }
		public static Hashtable hashtableFromJson(this string json) { return MiniJSON.jsonDecode(json) as Hashtable; }
		public static ArrayList arrayListFromJson(this string json) { return MiniJSON.jsonDecode(json) as ArrayList; }
	}
}
