// Stand-in for the game's server and its asset host: not the real server. An HttpListener on
// 127.0.0.1 (a free port), msgpack in and out. A request to <domain><url> is answered with the
// params in data/<url>.json plus header {status: "0"}, or an empty param map where no file
// exists. "{server}" in a data file stands for this listener's address, "{param.<name>}" for the
// request's param of that name (a reply that echoes it, e.g. a mode); data/<url>@<name>=<value>.json,
// where it exists, answers a request whose param <name> is <value> (or, for an array param, holds
// <value>). data/<url>@after=<other>.json (<other> a URL with '.' for '/') holds fields added to the
// reply to the first request to <url> after each request to <other>, a map's fields to the reply's
// map (e.g. the first home/ after a login). In a reply, an array ["{each.<name>}", {<item>: <entry>,
// ...}] stands for the map's entries for the items of the request's array param <name>, in its
// order (a reply that lists what was sent), and ["{one.<name>}", {<value>: <entry>, ...}] for the
// entry of the value of the request's param <name> (e.g. the support user picked). The asset host
// serves assets/<bundle> as a JSON map of the files in data/assets/<bundle>/ (asset name -> text),
// an empty map for a bundle it lacks, and assets/filelist.json listing the bundles it has.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
		readonly Thread thread;
		/// <summary>The data/&lt;url&gt;@after=&lt;other&gt;.json files, by &lt;other&gt;.</summary>
		readonly ILookup<string, string> after;
		/// <summary>The @after files armed for the next request to a URL (without its trailing slash).</summary>
		readonly Dictionary<string, string> armed = new Dictionary<string, string>();

		/// <summary>This listener's address, with a trailing slash: the game's domain.</summary>
		public string Url { get; }
		/// <summary>Replies set by a test, by URL, used in place of the data file.</summary>
		public readonly Dictionary<string, Dictionary<string, object>> Replies = new Dictionary<string, Dictionary<string, object>>();
		/// <summary>Each protocol request: URL (without the session) and its params.</summary>
		public readonly List<(string url, Dictionary<string, object> param)> Requests = new List<(string, Dictionary<string, object>)>();
		/// <summary>Told of each protocol request: URL, its params and the status answered.</summary>
		public event Action<string, Dictionary<string, object>, string> Answered;

		public Server()
		{
			int port = FreePort();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			after = (Directory.Exists(dataDir) ? Directory.GetFiles(dataDir, "*@after=*.json", SearchOption.AllDirectories) : new string[0])
				.ToLookup(f => Path.GetFileNameWithoutExtension(f).Split("@after=")[1].Replace('.', '/'));
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				try
				{
					try { Handle(ctx); }
					catch (Exception e) when (listener.IsListening)
					{
						Console.Error.WriteLine("GameServer: " + e);
						ctx.Response.StatusCode = 500;
					}
					ctx.Response.Close();
				}
				// The listener was stopped (the run ended), or the client went, while it answered.
				catch (Exception) { if (!listener.IsListening) return; }
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			byte[] body = path.StartsWith("assets/") ? Asset(path.Substring("assets/".Length))
				: path.StartsWith("img/") ? BlankPng
				: Protocol(path, ctx.Request);
			ctx.Response.OutputStream.Write(body, 0, body.Length);
		}

		byte[] Protocol(string url, HttpListenerRequest request)
		{
			var input = new MemoryStream();
			request.InputStream.CopyTo(input);
			var param = input.Length == 0 ? new Dictionary<string, object>()
				: (Dictionary<string, object>)new MsgPack.ObjectPacker().Unpack(typeof(Dictionary<string, object>), input.ToArray());
			Dictionary<string, object> reply;
			string once;
			lock (Requests)
			{
				Requests.Add((url, param));
				reply = Replies.TryGetValue(url, out var set) ? set : null;
				string key = url.TrimEnd('/');
				armed.Remove(key, out once);
				foreach (var file in after[key])
					armed[Path.GetRelativePath(dataDir, file).Replace('\\', '/').Split("@after=")[0]] = file;
			}
			if (reply == null)
			{
				reply = ReadData(DataFile(url, param), param, Url) ?? new Dictionary<string, object>();
				if (once != null) Add(reply, ReadData(once, param, Url));
			}
			if (!(reply.TryGetValue("header", out var h) && h is Dictionary<string, object> header))
				reply["header"] = header = new Dictionary<string, object>();
			if (!header.ContainsKey("status")) header["status"] = "0";
			Answered?.Invoke(url, param, header["status"].ToString());
			return new MsgPack.ObjectPacker().Pack(reply);
		}

		/// <summary>Adds the fields to the reply; a map adds its fields to the reply's map of that name.</summary>
		static void Add(Dictionary<string, object> reply, Dictionary<string, object> fields)
		{
			foreach (var field in fields)
				if (field.Value is Dictionary<string, object> map && reply.TryGetValue(field.Key, out var had) && had is Dictionary<string, object> into) Add(into, map);
				else reply[field.Key] = field.Value;
		}

		/// <summary>data/&lt;url&gt;@&lt;name&gt;=&lt;value&gt;.json where a param of the request (or an item of an
		/// array param) picks such a variant (a reply that differs by mode, e.g. cid "0" for an
		/// equipment), else data/&lt;url&gt;.json. The params are tried from the last sent, so a flag the
		/// game adds to a second try (e.g. a tournament entry's partysetup) picks before the first's.</summary>
		string DataFile(string url, Dictionary<string, object> param)
		{
			string file = Path.Combine(dataDir, url.TrimEnd('/'));
			foreach (var p in param.Reverse())
				foreach (var value in p.Value is object[] items ? items : new[] { p.Value })
				{
					string variant = file + "@" + p.Key + "=" + Text(value) + ".json";
					if (File.Exists(variant)) return variant;
				}
			return file + ".json";
		}

		static string Text(object value) { return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }

		/// <summary>A data file's reply to the params sent: "{server}" reads as the server's address (when
		/// one is given), "{param.&lt;name&gt;}" as the param's value, and the {each}/{one} lists are filled.</summary>
		public static Dictionary<string, object> ReadData(string file, Dictionary<string, object> param, string serverUrl)
		{
			if (!File.Exists(file)) return null;
			var text = File.ReadAllText(file);
			if (serverUrl != null) text = text.Replace("{server}", serverUrl);
			foreach (var p in param) text = text.Replace("{param." + p.Key + "}", Text(p.Value));
			return (Dictionary<string, object>)Each(FromJson(JsonDocument.Parse(text).RootElement), param);
		}

		/// <summary>The value with each ["{each.&lt;name&gt;}", map] in it replaced by the map's entries for
		/// the items of the request's array param &lt;name&gt; (items the map lacks are left out), and each
		/// ["{one.&lt;name&gt;}", map] by the map's entry for the value of param &lt;name&gt; (null if none).</summary>
		static object Each(object value, Dictionary<string, object> param)
		{
			if (value is Dictionary<string, object> map)
			{
				foreach (var key in map.Keys.ToList()) map[key] = Each(map[key], param);
				return map;
			}
			if (!(value is object[] array)) return value;
			if (array.Length == 2 && array[0] is string each && each.StartsWith("{each.") && array[1] is Dictionary<string, object> entries)
			{
				var items = param.TryGetValue(each.Substring(6).TrimEnd('}'), out var sent) && sent is object[] list ? list : new object[0];
				return items.Select(Text).Where(entries.ContainsKey).Select(i => entries[i]).ToArray();
			}
			if (array.Length == 2 && array[0] is string one && one.StartsWith("{one.") && array[1] is Dictionary<string, object> choices)
				return param.TryGetValue(one.Substring(5).TrimEnd('}'), out var picked) && choices.TryGetValue(Text(picked), out var entry) ? entry : null;
			return array.Select(v => Each(v, param)).ToArray();
		}

		/// <summary>A JSON value as the game reads replies: maps, object[] arrays, int/long/double, string, bool.</summary>
		public static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToArray();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					if (e.TryGetInt32(out int i)) return i;
					if (e.TryGetInt64(out long l)) return l;
					return e.GetDouble();
				default: return null;
			}
		}

		byte[] Asset(string name)
		{
			string root = Path.Combine(dataDir, "assets");
			if (name == "filelist.json") return Encoding.UTF8.GetBytes(FileList(root));
			string dir = Path.Combine(root, name);
			var files = new Dictionary<string, string>();
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir)) files[Path.GetFileName(f)] = File.ReadAllText(f);
			return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(files));
		}

		/// <summary>The bundles of data/assets (folders holding files), each at version "1".</summary>
		static string FileList(string root)
		{
			var files = new Dictionary<string, object>();
			if (Directory.Exists(root))
				foreach (var dir in Directory.GetDirectories(root, "*", SearchOption.AllDirectories))
				{
					var own = Directory.GetFiles(dir);
					if (own.Length == 0) continue;
					string name = Path.GetRelativePath(root, dir).Replace('\\', '/');
					files[name] = new Dictionary<string, object> { { "version", "1" }, { "size", own.Sum(f => new FileInfo(f).Length) } };
				}
			return JsonSerializer.Serialize(new Dictionary<string, object> { { "version", "1" }, { "files", files }, { "atlas", new string[0] }, { "preload", new string[0] } });
		}

		/// <summary>A 1x1 transparent PNG: the image host's answer to any image.</summary>
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		public void Dispose()
		{
			listener.Stop();
			listener.Close();
		}
	}
}
