using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

// The start-up jobs through the program as it runs: the scene tables from start/, the stand-in
// server in-process and the frame loop.
public class StartJobsTests : ProgramRun
{
	static bool LevelStarted()
	{
		return GameObject.Find("GameLevelController") != null && GameLevelController.Instance.inited;
	}

	// Starts a run and waits for the sign-in choice, noting the first loader's progress on the way.
	List<int> StartToSignInChoice()
	{
		Session.Start(server.Origin ?? server.Start(), data);
		var progress = new List<int>();
		Assert.True(Host.RunUntil(() =>
		{
			LoaderCapsuleManager capsule = GameController.Instance.firstLoader == null ? null : GameController.Instance.firstLoader.loadingCapsule;
			if (capsule != null && (progress.Count == 0 || progress.Last() != capsule.currentScore)) progress.Add(capsule.currentScore);
			return Opened("GametypeDialog");
		}, 10f));
		return progress;
	}

	// Taps the guest button once the sign-in choice takes taps.
	static void PlayAsGuest()
	{
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GametypeDialog>()[0].dialogClickAllowed, 2f));
		Assert.True(Session.Tap("GuestButton"));
	}

	[Fact]
	public void FirstStartChecksTheConnectionAndOffersTheSignInChoice()
	{
		List<int> progress = StartToSignInChoice();

		Assert.True(GameController.Instance.internetConnected);
		Assert.Equal(new[] { 0, 20 }, progress);
		Assert.Contains("GuestButton", Session.Tappable());
		Assert.Contains("FacebookButton", Session.Tappable());
	}

	[Fact]
	public void NewGuestLoadsTheGameAndStartsLevelOneWithItsTutorialForALife()
	{
		StartToSignInChoice();
		PlayAsGuest();

		Assert.True(Host.RunUntil(LevelStarted, 15f));
		Assert.Equal(1, GameLevelController.Instance.levelId);
		Assert.Equal(101, GameController.Instance.levels.Count);
		Assert.Equal(11, GameController.Instance.locations.Count);
		Assert.True(GameController.Instance.boosters.ContainsKey("colorbomb"));
		Assert.Equal(100, Config.score_perMove);
		Assert.Equal(500, UserController.Instance.Coins);
		Assert.Equal(20, GameLevelController.Instance.movesLeft);
		Assert.True(GameLevelController.Instance.pausedByTutorial);
		Assert.Contains("TutorialCircle", Session.Tappable());
		Assert.Equal(4, UserController.Instance.lives);
		Assert.Equal(4, server.FindPlayer(SystemInfo.deviceUniqueIdentifier).Lives);
	}

	[Fact]
	public void ReturningGuestPastLevelOneReachesTheMapWithIconsCountersAndTheDailyBonus()
	{
		// First run: a new guest reaches level 1, cleared through the game's own save call (as FinishLevel makes it).
		StartToSignInChoice();
		PlayAsGuest();
		Assert.True(Host.RunUntil(LevelStarted, 15f));
		ServerController.Instance.SaveLevelResults(1, 1500, 3, true, 30, 0);
		Host.Run(1f);
		Host.Quit();
		Assert.Equal(2, server.FindPlayer(SystemInfo.deviceUniqueIdentifier).MaxLevel);

		// Next day, second run with the same data folder.
		now = now.AddDays(1);
		StartToSignInChoice();
		PlayAsGuest();
		Assert.True(Host.RunUntil(() => Opened("DailyBonusDialog"), 20f));

		Assert.Equal("map", GameController.Instance.sceneName);
		LevelIconManager[] icons = UnityEngine.Object.FindObjectsOfType<LevelIconManager>();
		Assert.Equal(new[] { 1, 2 }, icons.Select(icon => icon.levelID).OrderBy(id => id));
		Assert.Equal("530", GameController.Instance.coinsButton.label.text);
		Assert.Equal("5/5", GameController.Instance.lives.counter.text);   // refilled over the day
	}

	[Fact]
	public void ConnectionProblemOffersARestartFromStart()
	{
		server.Start();
		server.Stop();
		Session.Start(server.Origin, data);
		Assert.True(Host.RunUntil(() => Opened("ConnectionProblemDialog"), 15f));
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ConnectionProblemDialog>()[0].dialogClickAllowed, 2f));

		// The server is back (on a new port); the dialog's button starts the game again.
		var loaded = new List<string>();
		Action<string> onLoad = loaded.Add;
		Host.SceneLoaded += onLoad;
		var back = new GameServer();
		try
		{
			Environment.SetEnvironmentVariable("UNITY_WWW_ORIGIN", back.Start());
			Assert.True(Session.Tap("RetryButton"));
			Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 15f));
		}
		finally
		{
			Host.SceneLoaded -= onLoad;
			back.Stop();
		}
		Assert.Equal(new[] { "Start" }, loaded);
	}

	[Fact]
	public void MapAndLevelBackgroundsDownloadingTogetherAreSavedEachUnderItsOwnName()
	{
		StartToSignInChoice();
		PlayAsGuest();
		Assert.True(Host.RunUntil(LevelStarted, 15f));

		GameController.Instance.GetBackgroundIfNeeded();
		GameController.Instance.GetLevelBackgroundIfNeeded(0, 3);
		Host.Run(1f);

		string size = retinaProAtlasController.realDeviceName;
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(data, "map_09_2014", size, "map04.jpg")));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(data, "levels", size, "zone-3.jpg")));
	}

	[Fact]
	public void AMapBackgroundThatFailsToDownloadShowsTheConnectionProblem()
	{
		StartToSignInChoice();
		PlayAsGuest();
		Assert.True(Host.RunUntil(LevelStarted, 15f));

		server.Stop();
		GameController.Instance.GetBackgroundIfNeeded();   // as after each level
		Assert.True(Host.RunUntil(() => Opened("ConnectionProblemDialog"), 5f));
	}
}
