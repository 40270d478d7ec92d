using System;
using System.IO;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

// What the tests through the program share: the stand-in server in-process on a fixed clock, a fresh
// data folder, the engine reset afterwards, and waits on what a player sees.
public abstract class ProgramRun : IDisposable
{
	protected readonly GameServer server = new GameServer();
	protected readonly string data;
	protected DateTime now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);

	protected ProgramRun()
	{
		data = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
		server.Clock = () => now;
	}

	public void Dispose()
	{
		server.Stop();
		Host.Reset();
		Environment.SetEnvironmentVariable("UNITY_WWW_ORIGIN", null);
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", null);
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	protected static bool Opened(string dialog)
	{
		return GameObject.Find("DialogsController") != null && DialogsController.Instance.IsDialogOpened(dialog + "(Clone)");
	}

	protected static bool InLevel(int level)
	{
		return GameObject.Find("GameLevelController") != null && GameLevelController.Instance.inited && GameLevelController.Instance.levelId == level;
	}

	protected static bool Shown(string name)
	{
		return Host.Objects.Any(go => go.name == name && go.activeInHierarchy);
	}

	// Taps a button of the open dialog of that kind once the dialog takes taps.
	protected static void TapIn<T>(string button) where T : DialogsParent
	{
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<T>().Any(d => d.dialogClickAllowed), 5f), typeof(T).Name + " takes no taps");
		Assert.True(Host.RunUntil(() => Shown(button), 5f), button + " not shown");
		Assert.True(Session.Tap(button));
	}

	// Taps a cube once the board has settled from the last tap.
	protected static void TapCube(string name)
	{
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.touchAllowed && CubesController.Instance.inDrop <= 0 && Shown(name), 5f), name + " not shown");
		Assert.True(Session.Tap(name));
	}
}
