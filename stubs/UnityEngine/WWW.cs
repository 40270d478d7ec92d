// Stand-in for the Unity engine (UnityEngine): WWW (real HTTP, optionally sent to the UNITY_WWW_ORIGIN origin) and WWWForm.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		static readonly List<Task> inFlight = new List<Task>();
		static CancellationTokenSource cancel = new CancellationTokenSource();

		volatile bool done;
		string failure;
		byte[] data;

		public WWW(string url) { Start(HttpMethod.Get, url, null, null); }
		public WWW(string url, WWWForm form) { Start(HttpMethod.Post, url, form.Encode(), null); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Start(HttpMethod.Post, url, postData, headers); }

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

		void Start(HttpMethod method, string url, byte[] body, Dictionary<string, string> headers)
		{
			CancellationToken token;
			lock (inFlight) token = cancel.Token;
			Task task = Task.Run(async () =>
			{
				try
				{
					var request = new HttpRequestMessage(method, Rewrite(url));
					if (body != null)
					{
						request.Content = new ByteArrayContent(body);
						request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					}
					foreach (var h in headers ?? new Dictionary<string, string>())
					{
						if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
						else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
							request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (HttpResponseMessage response = await client.SendAsync(request, token))
					{
						data = await response.Content.ReadAsByteArrayAsync(token);
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					data = new byte[0];
					failure = e.Message;
				}
				done = true;
			});
			lock (inFlight) inFlight.Add(task);
		}

		// UNITY_WWW_ORIGIN (e.g. http://127.0.0.1:5000) replaces scheme, host and port; path and query stay.
		static string Rewrite(string url)
		{
			string origin = Environment.GetEnvironmentVariable("UNITY_WWW_ORIGIN");
			int start = url.IndexOf("://", StringComparison.Ordinal);
			if (string.IsNullOrEmpty(origin) || start < 0) return url;
			int rest = url.IndexOfAny(new[] { '/', '?', '#' }, start + 3);
			// Unity requests the URL as given; here, with UNITY_WWW_ORIGIN set, a URL with nothing
			// after the host gets the tail "/" and so goes to the origin's root, and a tail
			// starting with '?' or '#' gets a '/' put in front.
			string tail = rest < 0 ? "/" : url.Substring(rest);
			return origin.TrimEnd('/') + (tail[0] == '/' ? tail : "/" + tail);
		}

		// The frame loop waits here (real time, up to 60 s) for every request in flight.
		internal static void WaitAll()
		{
			Task[] tasks;
			lock (inFlight)
			{
				tasks = inFlight.ToArray();
				inFlight.Clear();
			}
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(60));
		}

		internal static void Abandon()
		{
			lock (inFlight)
			{
				cancel.Cancel();
				cancel = new CancellationTokenSource();
				inFlight.Clear();
			}
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

		internal byte[] Encode()
		{
			return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
		}
	}
}
