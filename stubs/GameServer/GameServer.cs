// Stands in for the game's server (a game's server is not rebuilt): a plain HTTP server on 127.0.0.1
// that answers the REST calls under /api/game/, the AMF gateway (AmfGateway.cs) and resources (blank
// images), with players kept in memory (and, when StateFile is set, in that file between runs) and game
// data from gamedata.json. Payment verification credits the reported package without checking the
// store's signature (the store's key can't be had): the purchase check is held by billing, whose stand-in
// answers paid only on a test's own call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServerStub
{
	public partial class GameServer
	{
		/// <summary>A 4x4 white PNG, answered for every missing image.</summary>
		static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAD0lEQVR4nGP4jwQYiOMAANuQL9FuRbCyAAAAAElFTkSuQmCC");

		readonly GameData data;
		readonly object sync = new object();
		readonly Dictionary<string, PlayerState> byUserId = new Dictionary<string, PlayerState>();
		readonly Dictionary<string, PlayerState> byDevice = new Dictionary<string, PlayerState>();
		readonly Dictionary<string, PlayerState> byFbId = new Dictionary<string, PlayerState>();
		int lastUserId = 1000;
		HttpListener listener;

		/// <summary>"http://127.0.0.1:port" once started.</summary>
		public string Origin { get; private set; }

		/// <summary>A JSON file of the players: loaded at Start, written after each request; null keeps them in memory only.</summary>
		public string StateFile { get; set; }

		static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
		};

		/// <summary>The server's time (UTC) for the lives clock and daily visits; tests may replace it.</summary>
		public Func<DateTime> Clock = () => DateTime.UtcNow;

		public GameServer()
			: this(Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "gamedata.json"))
		{
		}

		public GameServer(string dataPath)
		{
			data = new GameData(dataPath);
		}

		public static void Main(string[] args)
		{
			var server = new GameServer();
			System.Console.WriteLine(server.Start());
			var stop = new ManualResetEvent(false);
			System.Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
		}

		/// <summary>Listens on a free loopback port and returns the origin.</summary>
		public string Start()
		{
			if (StateFile != null && File.Exists(StateFile))
				foreach (PlayerState player in JsonSerializer.Deserialize<List<PlayerState>>(File.ReadAllText(StateFile), StateOptions))
				{
					byUserId[player.UserId] = player;
					if (player.DeviceId != null) byDevice[player.DeviceId] = player;
					if (player.FbId != null) byFbId[player.FbId] = player;
					lastUserId = Math.Max(lastUserId, int.Parse(player.UserId));
				}
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Origin = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Origin + "/");
			listener.Start();
			Task.Run(Serve);
			return Origin;
		}

		public void Stop()
		{
			listener.Close();
		}

		/// <summary>Called under sync after each request.</summary>
		void SaveState()
		{
			if (StateFile != null)
				File.WriteAllText(StateFile, JsonSerializer.Serialize(new List<PlayerState>(byUserId.Values), StateOptions));
		}

		/// <summary>A player by server id, device id or Facebook id, or null.</summary>
		public PlayerState FindPlayer(string id)
		{
			lock (sync)
			{
				PlayerState player;
				if (byUserId.TryGetValue(id, out player) || byDevice.TryGetValue(id, out player) || byFbId.TryGetValue(id, out player))
					return player;
				return null;
			}
		}

		async Task Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return; // stopped
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			try
			{
				if (path == "/api/game" || path.StartsWith("/api/game/"))
					Rest(context, path.Substring("/api/game".Length).Trim('/'));
				else if (path == "/amf/gateway.php" && context.Request.HttpMethod == "POST")
					Reply(context, 200, "application/x-amf", Gateway(ReadBody(context)));
				else if (path.StartsWith("/amf/resources/") || path.EndsWith("/picture"))   // also Facebook avatars
					Reply(context, 200, "image/png", BlankPng);
				else
					Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
			}
			catch (Exception e)
			{
				Reply(context, 400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
			}
		}

		static byte[] ReadBody(HttpListenerContext context)
		{
			var body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			return body.ToArray();
		}

		static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		#region REST
		/// <summary>
		/// call is "method/key/value/key/value..." (GET), or "method" with an urlencoded form (POST).
		/// </summary>
		void Rest(HttpListenerContext context, string call)
		{
			if (call == "")
			{
				Reply(context, 200, "text/plain", Encoding.UTF8.GetBytes("OK")); // the connection check
				return;
			}
			string[] parts = call.Split('/');
			var fields = new Dictionary<string, string>();
			for (int i = 1; i + 1 < parts.Length; i += 2)
				fields[Uri.UnescapeDataString(parts[i])] = Uri.UnescapeDataString(parts[i + 1]);
			if (context.Request.HttpMethod == "POST")
			{
				var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadBody(context)));
				foreach (string key in form.AllKeys)
					if (key != null) fields[key] = form[key];
			}

			string json;
			lock (sync)
			{
				DateTime now = Clock();
				switch (parts[0])
				{
					case "initMobi":
						json = InitReply(Guest(fields["device_id"]), now);
						break;
					case "init":
						json = InitReply(Facebook(fields["uid"]), now);
						break;
					case "mobileFbMerge":
						Merge(fields["uid"], fields["device_id"]);
						json = "{\"userData\":true}";
						break;
					case "verifyAndroidPayments":
						Credit(byFbId[fields["uid"]], int.Parse(fields["package_id"]), now);
						json = "{\"result\":[]}";
						break;
					case "verifyAndroidMobilePayments":
						Credit(byDevice[fields["device_id"]], int.Parse(fields["package_id"]), now);
						json = "{\"result\":[]}";
						break;
					default:
						Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
						return;
				}
				SaveState();
			}
			Reply(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
		}

		PlayerState NewPlayer()
		{
			var player = new PlayerState((++lastUserId).ToString(), data.NewPlayer);
			byUserId[player.UserId] = player;
			return player;
		}

		/// <summary>The guest playing on this device, created on its first call.</summary>
		PlayerState Guest(string deviceId)
		{
			PlayerState player;
			if (!byDevice.TryGetValue(deviceId, out player))
			{
				player = NewPlayer();
				player.DeviceId = deviceId;
				player.Username = "Guest";
				byDevice[deviceId] = player;
			}
			return player;
		}

		/// <summary>The Facebook player, created on its first call.</summary>
		PlayerState Facebook(string fbId)
		{
			PlayerState player;
			if (!byFbId.TryGetValue(fbId, out player))
			{
				player = NewPlayer();
				player.FbId = fbId;
				player.Username = fbId;
				byFbId[fbId] = player;
			}
			return player;
		}

		/// <summary>
		/// The device's guest joins the Facebook player: a Facebook id new to the server takes the
		/// guest over as it is; a known one takes in the guest's progress and the guest ends. Either
		/// way the device has no guest afterwards.
		/// </summary>
		void Merge(string fbId, string deviceId)
		{
			PlayerState guest;
			if (!byDevice.TryGetValue(deviceId, out guest)) return;
			byDevice.Remove(deviceId);
			PlayerState player;
			if (byFbId.TryGetValue(fbId, out player))
			{
				player.MergeFrom(guest);
				byUserId.Remove(guest.UserId);
				return;
			}
			guest.DeviceId = null;
			guest.FbId = fbId;
			guest.Username = fbId;
			byFbId[fbId] = guest;
		}

		/// <summary>
		/// Credits the verified package: coins (1-5, 15) and cash (6-10, 16) by its amount; lives14
		/// refills, lives13 adds a slot and refills, lives12 and lives11 give a day and a week of
		/// unlimited lives.
		/// </summary>
		void Credit(PlayerState player, int packageId, DateTime now)
		{
			int amount = data.PackageAmounts[packageId];
			if (packageId < 6 || packageId == 15) player.Coins += amount;
			else if (packageId <= 10 || packageId == 16) player.Cash += amount;
			else if (packageId == 14) player.Refill();
			else if (packageId == 13) player.AddSlotAndRefill();
			else if (packageId == 12) player.AddUnlimited(86400, now);
			else if (packageId == 11) player.AddUnlimited(604800, now);
		}

		/// <summary>The reply of initMobi and init; each is a visit for the daily bonus.</summary>
		string InitReply(PlayerState player, DateTime now)
		{
			bool bonus = player.Visit(now);
			var output = new MemoryStream();
			using (var json = new Utf8JsonWriter(output, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				json.WriteStartObject();
				json.WriteStartObject("userData");
				json.WriteString("userId", player.UserId);
				json.WriteEndObject();
				json.WriteStartObject("dailyBonus");
				json.WriteNumber("isBonus", bonus ? 1 : 0);
				json.WriteNumber("consecutive", player.Consecutive);
				json.WriteEndObject();
				json.WritePropertyName("paymentPackages");
				data.PaymentPackages.WriteTo(json);
				json.WriteString("gameServer", Origin + "/amf/gateway.php");
				json.WriteString("livesXpromoUrl", data.LivesXpromoUrl);
				json.WriteEndObject();
			}
			return Encoding.UTF8.GetString(output.ToArray());
		}
		#endregion
	}
}
