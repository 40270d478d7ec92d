// The program's start: the stand-in game server in-process (its players kept in <data>/server-state.json),
// the "Start" scene, then frames while typed commands come in: tap NAME [N], wait SECONDS, list,
// background and foreground (the app leaves and comes back to the screen), quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using GameServerStub;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		string data = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		if (string.IsNullOrEmpty(data)) data = Path.GetFullPath(".data");
		Directory.CreateDirectory(data);
		var server = new GameServer { StateFile = Path.Combine(data, "server-state.json") };
		Session.Start(server.Start(), data);

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string typed;
			while ((typed = System.Console.ReadLine()) != null) lines.Add(typed);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!lines.IsCompleted)
		{
			string line;
			if (!lines.TryTake(out line, (int)(Host.FrameStep * 1000))) Host.Step();
			else if (!Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))) break;
		}
		Session.Wait(3f);
		Host.Quit();
		server.Stop();
	}

	static bool Command(string[] words)
	{
		int index = 1;
		float seconds;
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "tap" when words.Length == 2 || words.Length == 3 && int.TryParse(words[2], out index):
				Session.Tap(words[1], index);
				return true;
			case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
				Session.Wait(seconds);
				return true;
			case "background":
				Host.Pause(true);
				return true;
			case "foreground":
				Host.Pause(false);
				return true;
			case "list":
				foreach (string name in Session.Tappable()) System.Console.WriteLine(name);
				return true;
			case "quit":
				return false;
			default:
				Debug.Log("commands: tap NAME [N], wait SECONDS, list, background, foreground, quit");
				return true;
		}
	}
}
