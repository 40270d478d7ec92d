// Stands in for Prime31's Facebook Android plugin (a sign-in service and its graph; not rebuilt).
// Login opens a session for the test identity in a small settings file (Prime31/facebook.json beside
// the program, or the file named by the FACEBOOK_STANDIN_FILE environment variable) and raises
// sessionOpenedEvent, or raises loginFailedEvent when the file has no "id". getMe and graphRequest
// answer from that file's small social graph, read again when the file changes (new app requests come
// in while the game runs); deleted app requests stay gone until the engine resets.
// The game request and share dialogs are recorded in FacebookStandIn, nothing is sent.
// Events and callbacks come at the next frame through Host.Post, as the native plugin answers later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Answers the game's Facebook calls from a local JSON file. FacebookStandIn caches the parsed
	/// file and holds the shared session state, namely sessionOpen, the granted permissions and the
	/// deleted request ids. Login sets sessionOpen only inside the posted callback, so
	/// isSessionValid, getMe and graphRequest report no session until the next frame. Answer strips
	/// any query and version prefix from a graph path. It then serves friends, invitable friends,
	/// app requests, likes and request deletion as dictionaries and lists, and gives an error for
	/// any other path.
	/// </summary>
	public enum HTTPVerb
	{
		GET,
		POST,
	}

	public enum FacebookGameRequestActionType
	{
		Send,
	}

	public class P31Error
	{
		public string message { get; internal set; }
	}

	public class FacebookMeResult
	{
		public string id;
		public string name;
	}

	public class FacebookGameRequestContent
	{
		public FacebookGameRequestActionType requestActionType;
		public List<string> recipients;
		public string title;
		public string message;
		public string data;
		public bool frictionlessRequestsEnabled;
		public string objectId;
	}

	public class FacebookShareContent
	{
		public string contentURL;
		public string quote;
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;

		static FacebookManager()
		{
			// A reset drops every object without callbacks, so their handlers are dropped here too.
			Host.Resetting += () =>
			{
				sessionOpenedEvent = null;
				loginFailedEvent = null;
			};
		}

		internal static void RaiseSessionOpened()
		{
			sessionOpenedEvent?.Invoke();
		}

		internal static void RaiseLoginFailed(P31Error error)
		{
			loginFailedEvent?.Invoke(error);
		}
	}

	public static class FacebookAndroid
	{
		/// <summary>
		/// The body is empty in this stub, so printDebugOutput is ignored and nothing is set up,
		/// unlike Prime31's plugin, whose init starts the Facebook SDK on the device.
		/// </summary>
		public static void init(bool printDebugOutput)
		{
		}

		public static bool isSessionValid()
		{
			return FacebookStandIn.sessionOpen;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			JsonElement graph = FacebookStandIn.Graph();
			if (FacebookStandIn.Text(graph, "id") == null)
			{
				P31Error error = new P31Error { message = "Login failed: no test identity in " + FacebookStandIn.SettingsPath() };
				Host.Post(() => FacebookManager.RaiseLoginFailed(error));
				return;
			}
			// The test user grants what is asked; the session opens (again) at the next frame.
			Host.Post(() =>
			{
				FacebookStandIn.sessionOpen = true;
				foreach (string permission in permissions)
				{
					if (!FacebookStandIn.permissions.Contains(permission))
						FacebookStandIn.permissions.Add(permission);
				}
				FacebookManager.RaiseSessionOpened();
			});
		}

		public static string getAccessToken()
		{
			if (!FacebookStandIn.sessionOpen)
				return string.Empty;
			return FacebookStandIn.Text(FacebookStandIn.Graph(), "accessToken") ?? string.Empty;
		}

		public static List<object> getSessionPermissions()
		{
			List<object> list = new List<object>();
			if (FacebookStandIn.sessionOpen)
				list.AddRange(FacebookStandIn.permissions);
			return list;
		}

		public static void showGameRequestDialog(FacebookGameRequestContent content)
		{
			FacebookStandIn.GameRequests.Add(content);
			Debug.Log("[Facebook stand-in] game request to " + string.Join(",", content.recipients ?? new List<string>()) + ": " + content.title + " data=" + content.data);
		}

		public static void showFacebookShareDialog(FacebookShareContent content)
		{
			FacebookStandIn.Shares.Add(content);
			Debug.Log("[Facebook stand-in] share " + content.contentURL + ": " + content.quote);
		}
	}

	public class Facebook
	{
		static readonly Facebook single = new Facebook();

		public static Facebook instance
		{
			get { return single; }
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			if (!FacebookStandIn.sessionOpen)
			{
				Host.Post(() => completionHandler("no open session", null));
				return;
			}
			JsonElement graph = FacebookStandIn.Graph();
			FacebookMeResult me = new FacebookMeResult { id = FacebookStandIn.Text(graph, "id"), name = FacebookStandIn.Text(graph, "name") };
			Host.Post(() => completionHandler(null, me));
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			string error = null;
			object result = null;
			if (!FacebookStandIn.sessionOpen)
				error = "no open session";
			else
				result = FacebookStandIn.Answer(path, verb, parameters, out error);
			Host.Post(() => completionHandler(error, result));
		}
	}

	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T decodeObject<T>(object jsonObject, string rootElement) where T : new()
		{
			if (jsonObject == null)
				return new T();
			JsonNode node = jsonObject is string text ? JsonNode.Parse(text) : JsonSerializer.SerializeToNode(jsonObject, jsonObject.GetType(), options);
			if (rootElement != null && node != null)
				node = node[rootElement];
			if (node == null)
				return new T();
			return node.Deserialize<T>(options);
		}
	}

	/// <summary>The sign-in stand-in's own API for tests: what the game's dialogs sent.</summary>
	public static class FacebookStandIn
	{
		public static readonly List<FacebookGameRequestContent> GameRequests = new List<FacebookGameRequestContent>();
		public static readonly List<FacebookShareContent> Shares = new List<FacebookShareContent>();

		internal static bool sessionOpen;
		internal static readonly List<string> permissions = new List<string>();
		static readonly HashSet<string> deletedRequests = new HashSet<string>();
		static JsonElement? graph;
		static DateTime graphWritten;

		static FacebookStandIn()
		{
			Host.Resetting += () =>
			{
				GameRequests.Clear();
				Shares.Clear();
				sessionOpen = false;
				permissions.Clear();
				deletedRequests.Clear();
				graph = null;
			};
		}

		internal static string SettingsPath()
		{
			string path = Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_FILE");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(AppContext.BaseDirectory, "Prime31", "facebook.json");
			return path;
		}

		/// <summary>The settings file, read after each engine reset and again whenever it has changed.</summary>
		internal static JsonElement Graph()
		{
			DateTime written = File.GetLastWriteTimeUtc(SettingsPath());
			if (graph == null || written != graphWritten)
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(SettingsPath())))
					graph = doc.RootElement.Clone();
				graphWritten = written;
			}
			return graph.Value;
		}

		internal static string Text(JsonElement obj, string key)
		{
			if (obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.String && value.GetString().Length > 0)
				return value.GetString();
			return null;
		}

		static IEnumerable<JsonElement> Items(JsonElement obj, string key)
		{
			if (obj.TryGetProperty(key, out JsonElement list) && list.ValueKind == JsonValueKind.Array)
				return list.EnumerateArray();
			return new JsonElement[0];
		}

		internal static object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			JsonElement g = Graph();
			string p = path;
			int query = p.IndexOf('?');
			if (query >= 0)
				p = p.Substring(0, query);
			p = p.Trim('/');
			// A version prefix such as "v2.0/" names the API version only.
			if (p.StartsWith("v") && p.IndexOf('/') > 0 && p.Substring(0, p.IndexOf('/')).Contains("."))
				p = p.Substring(p.IndexOf('/') + 1);

			object method = null;
			parameters?.TryGetValue("method", out method);
			bool delete = verb == HTTPVerb.POST && string.Equals(method as string, "delete", StringComparison.OrdinalIgnoreCase);

			if (verb == HTTPVerb.GET && (p == "me/friends" || p == "me/invitable_friends"))
			{
				List<object> data = new List<object>();
				foreach (JsonElement friend in Items(g, p == "me/friends" ? "friends" : "invitableFriends"))
				{
					data.Add(new Dictionary<string, object>
					{
						["id"] = Text(friend, "id"),
						["name"] = Text(friend, "name"),
						["picture"] = new Dictionary<string, object>
						{
							["data"] = new Dictionary<string, object> { ["url"] = Text(friend, "picture") },
						},
					});
				}
				return new Dictionary<string, object> { ["data"] = data };
			}
			if (verb == HTTPVerb.GET && p == "me/apprequests")
			{
				List<object> data = new List<object>();
				foreach (JsonElement request in Items(g, "appRequests"))
				{
					if (deletedRequests.Contains(Text(request, "id")))
						continue;
					Dictionary<string, object> item = (Dictionary<string, object>)ToObject(request);
					if (!item.ContainsKey("to"))
						item["to"] = new Dictionary<string, object> { ["id"] = Text(g, "id"), ["name"] = Text(g, "name") };
					if (!item.ContainsKey("application"))
						item["application"] = new Dictionary<string, object> { ["id"] = Text(g, "appId") };
					data.Add(item);
				}
				return new Dictionary<string, object> { ["data"] = data };
			}
			if (verb == HTTPVerb.GET && p.StartsWith("me/likes/"))
			{
				string page = p.Substring("me/likes/".Length);
				List<object> data = new List<object>();
				foreach (JsonElement liked in Items(g, "likes"))
				{
					if (liked.ValueKind == JsonValueKind.String && liked.GetString() == page)
						data.Add(new Dictionary<string, object> { ["id"] = page });
				}
				return new Dictionary<string, object> { ["data"] = data };
			}
			if (delete && p.IndexOf('/') < 0)
			{
				foreach (JsonElement request in Items(g, "appRequests"))
				{
					if (Text(request, "id") == p && deletedRequests.Add(p))
						return new Dictionary<string, object> { ["success"] = true };
				}
				error = "(#803) Unknown object id: " + p;
				return null;
			}
			error = "Facebook stand-in: unsupported graph request " + verb + " " + path;
			return null;
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in e.EnumerateObject())
						dict[property.Name] = ToObject(property.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
