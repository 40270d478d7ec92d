// One run of the game as the host starts it, shared by the program and the tests: reset the engine,
// point it at the game server and the data folder, register the scenes, load "Start"; then taps and
// waits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Session
{
	public static void Start(string serverOrigin, string dataPath)
	{
		Environment.SetEnvironmentVariable("UNITY_WWW_ORIGIN", serverOrigin);
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		Host.Reset();
		Scenes.Register();
		Host.LoadScene("Start");
	}

	public static void Wait(float seconds)
	{
		Host.Run(seconds);
	}

	/// <summary>
	/// Sends OnClick to the index-th (from 1) active object of that name, in scene order, during the next
	/// frame (as the UI camera would) and runs that frame; false, and a log line, when there is none.
	/// </summary>
	public static bool Tap(string name, int index = 1)
	{
		GameObject target = Active().Where(go => go.name == name).Skip(index - 1).FirstOrDefault();
		if (target == null)
		{
			Debug.Log("tap: no active object named " + name + (index > 1 ? " #" + index : ""));
			return false;
		}
		Host.Post(() => target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver));
		Host.Step();
		return true;
	}

	/// <summary>The active objects that take a tap (a component with OnClick); a repeated name gets its index.</summary>
	public static List<string> Tappable()
	{
		var names = new List<string>();
		var seen = new Dictionary<string, int>();
		foreach (GameObject go in Active().Where(go => go.GetComponents<MonoBehaviour>().Any(TakesTap)))
		{
			int n;
			seen.TryGetValue(go.name, out n);
			seen[go.name] = ++n;
			names.Add(n == 1 ? go.name : go.name + " " + n);
		}
		return names;
	}

	static IEnumerable<GameObject> Active()
	{
		return Host.Objects.Where(go => go.activeInHierarchy);
	}

	static bool TakesTap(MonoBehaviour c)
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
				return true;
		return false;
	}
}
