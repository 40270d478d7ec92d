// Stand-in for the Unity engine (UnityEngine): Application, Time, PlayerPrefs, Screen, SystemInfo, TouchScreenKeyboard, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public enum LogType { Error, Warning, Log, Exception }
	public enum ScreenOrientation { AutoRotation = 5 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static int loadedLevel { get { return Host.loadedLevel; } }
		public static void LoadLevel(string name) { Host.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Host.QueueLoad(name, true); }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		/// <summary>
		/// OpenURL opens nothing in this stub; it only adds the URL to Host.OpenedUrls and logs it,
		/// while Unity hands the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		// Setting UNITY_DATA_PATH, default <temp>/game-data.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	// The simulated clock of Host.Step.
	public static class Time
	{
		public static float time { get { return (float)Host.time; } }
		public static float deltaTime { get { return Host.deltaTime; } }
		/// <summary>
		/// realtimeSinceStartup advances by Host.FrameStep at each Host.Step here, unlike Unity,
		/// where it follows the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)Host.unscaledTime; } }
		public static float timeScale { get { return Host.timeScale; } set { Host.timeScale = Math.Max(0f, value); } }
	}

	// Kept in playerprefs.json under persistentDataPath, loaded when first used.
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};
		static Store store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Store Data
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
				return store;
			}
		}

		internal static void Drop() { store = null; }

		public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
		public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options)); }
	}

	// Size from UNITY_SCREEN_WIDTH/UNITY_SCREEN_HEIGHT (default 1280x800); the rest is stored only.
	public static class Screen
	{
		public static int width { get { return Setting("UNITY_SCREEN_WIDTH", 1280); } }
		public static int height { get { return Setting("UNITY_SCREEN_HEIGHT", 800); } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static ScreenOrientation orientation { get; set; }

		static int Setting(string name, int fallback)
		{
			return int.TryParse(Environment.GetEnvironmentVariable(name), out int v) ? v : fallback;
		}

		internal static void Clear()
		{
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = false;
			orientation = default(ScreenOrientation);
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Setting("UNITY_DEVICE_ID", "standin-device-0001"); } }
		public static string deviceModel { get { return Setting("UNITY_DEVICE_MODEL", "Stand-in Device"); } }
		/// <summary>
		/// This is a fixed text, unlike Unity, where it describes the running system.
		/// </summary>
		public static string operatingSystem { get { return "Stand-in OS"; } }

		static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}
	}

	// There is no one to type: the keyboard is done at once with the text it was opened with.
	public sealed class TouchScreenKeyboard
	{
		TouchScreenKeyboard(string text) { this.text = text; }

		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text); }
		public string text { get; }
		public bool done { get { return true; } }
		public bool wasCanceled { get { return false; } }
	}

	// Prints to stdout as "[Log] ...", "[Warning] ...", "[Error] ...", "[Exception] ..." and calls Application.logCallback.
	public static class Debug
	{
		/// <summary>
		/// The log callback gets an empty stack trace from these three methods, while Unity passes
		/// the caller's trace.
		/// </summary>
		public static void Log(object message) { Host.Log(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Host.Log(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Host.Log(LogType.Error, Text(message), ""); }
		/// <summary>
		/// LogException is internal in this stub, so project code cannot call it, unlike Unity's
		/// public Debug.LogException.
		/// </summary>
		internal static void LogException(Exception exception)
		{
			Host.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, exception.StackTrace ?? "");
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
