// Stands in for the game's server (a game's server is not rebuilt): the game data it serves, read from
// gamedata.json beside the program and turned into the AMF values the client casts to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Amf;

namespace GameServerStub
{
	public class GameData
	{
		public readonly Amf3Array Config = new Amf3Array();
		public readonly List<Amf3Object> Areas = new List<Amf3Object>();
		public readonly List<Amf3Object> Levels = new List<Amf3Object>();
		/// <summary>Level id to its area id.</summary>
		public readonly Dictionary<int, int> LevelAreas = new Dictionary<int, int>();
		public readonly List<JsonElement> Boosters = new List<JsonElement>();
		/// <summary>The packages as in the file (every field a JSON string), for the init replies.</summary>
		public readonly JsonElement PaymentPackages;
		/// <summary>Package id to the amount it grants.</summary>
		public readonly Dictionary<int, int> PackageAmounts = new Dictionary<int, int>();
		public readonly string LivesXpromoUrl;
		public readonly JsonElement NewPlayer;

		public GameData(string path)
		{
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
			JsonElement root = JsonDocument.Parse(File.ReadAllText(path), options).RootElement;

			// config and lives are read through AssociativeArray, so they are arrays, not objects.
			foreach (JsonProperty p in root.GetProperty("config").EnumerateObject())
				Config.Add(p.Name, ToAmf(p.Value));
			foreach (JsonElement area in root.GetProperty("areas").EnumerateArray())
				Areas.Add((Amf3Object)ToAmf(area));
			foreach (JsonElement level in root.GetProperty("levels").EnumerateArray())
			{
				Levels.Add((Amf3Object)ToAmf(level));
				LevelAreas[level.GetProperty("id").GetInt32()] = level.GetProperty("areaId").GetInt32();
			}
			foreach (JsonElement booster in root.GetProperty("boosters").EnumerateArray())
				Boosters.Add(booster);
			PaymentPackages = root.GetProperty("paymentPackages");
			foreach (JsonElement package in PaymentPackages.EnumerateArray())
				PackageAmounts[int.Parse(package.GetProperty("id").GetString())] = int.Parse(package.GetProperty("currency").GetString());
			LivesXpromoUrl = root.GetProperty("livesXpromoUrl").GetString();
			NewPlayer = root.GetProperty("newPlayer");
		}

		public JsonElement Booster(string name)
		{
			foreach (JsonElement booster in Boosters)
				if (booster.GetProperty("name").GetString() == name)
					return booster;
			throw new ArgumentException("No booster named " + name);
		}

		/// <summary>
		/// JSON objects become AMF3 objects and JSON arrays dense AMF3 arrays; whole numbers become
		/// integers (the client unboxes them with (int)), other numbers doubles.
		/// </summary>
		static object ToAmf(JsonElement value)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new Amf3Object();
					foreach (JsonProperty p in value.EnumerateObject())
						obj[p.Name] = ToAmf(p.Value);
					return obj;
				case JsonValueKind.Array:
					var array = new Amf3Array();
					foreach (JsonElement item in value.EnumerateArray())
						array.DenseArray.Add(ToAmf(item));
					return array;
				case JsonValueKind.Number:
					int i;
					if (value.TryGetInt32(out i)) return i;
					return value.GetDouble();
				case JsonValueKind.String: return value.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
