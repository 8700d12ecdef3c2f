// Stand-in for UnityEngine.WWW (Unity engine): real HTTP with HttpClient. The request starts in the
// constructor and the frame loop waits for it (Engine.AddIO), so it is done from the next frame on,
// and runs repeat exactly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		// Redirects are not followed: the game reads a 302 in responseHeaders["STATUS"] as an expired session.
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(25) };

		readonly Task task;
		byte[] result = new byte[0];
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var sent = headers == null ? null : new Dictionary<string, string>(headers);
			task = Task.Run(() => Send(postData, sent));
			Engine.AddIO(task);
		}

		async Task Send(byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (requestHeaders != null)
						foreach (var h in requestHeaders)
						{
							if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (var response = await client.SendAsync(request).ConfigureAwait(false))
					{
						var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (var p in response.Headers.Concat(response.Content.Headers)) h[p.Key] = string.Join(", ", p.Value);
						var status = (int)response.StatusCode + " " + response.ReasonPhrase;
						h["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + status;
						headers = h;
						result = body;
						AssetBundle.origins.AddOrUpdate(body, url);
						if ((int)response.StatusCode < 200 || (int)response.StatusCode > 299) failure = status;
					}
				}
			}
			catch (Exception e)
			{
				var inner = e is TaskCanceledException ? new TimeoutException("Request timed out: " + url) : e;
				failure = string.IsNullOrEmpty(inner.Message) ? inner.GetType().Name : inner.Message;
			}
		}

		/// <summary>Done once the frame loop has waited for the request (from the frame after it started).</summary>
		public bool isDone
		{
			get
			{
				if (!task.IsCompleted) return false;
				lock (Engine.pendingIO) return !Engine.pendingIO.Contains(task);
			}
		}
		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>Null on success; the status line (e.g. "404 Not Found") or the transport failure's message otherwise.</summary>
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? result : new byte[0]; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return isDone ? headers : new Dictionary<string, string>(); } }

		/// <summary>A new texture each time: the image's size from its header, or 1x1.</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(1, 1) { name = FileName() };
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>A silent clip named after the file.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return new AudioClip(FileName()); }

		string FileName()
		{
			var path = url.Split('?')[0];
			return Path.GetFileNameWithoutExtension(path.TrimEnd('/'));
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return s == null ? null : HttpUtility.UrlEncode(s, Encoding.UTF8); }
	}
}
