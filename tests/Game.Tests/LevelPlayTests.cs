using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

// A level played to its end through the program as it runs (the scene tables from start/, the
// stand-in server in-process, the frame loop), by the taps a player types: level 1 won through its
// tutorial, level 2 lost out of moves, a level left from the pause menu or half-played, the girl's
// boomerang. The boards come from the levels' tutorial colours in stubs/GameServer/gamedata.json.
public class LevelPlayTests : ProgramRun
{
	// Waits until the named object takes taps, then taps it.
	static void Tap(string name, float maxSeconds = 5f)
	{
		Assert.True(Host.RunUntil(() => Shown(name), maxSeconds), name + " not shown");
		Assert.True(Session.Tap(name));
	}

	// A new guest's first run, up to level 1's board under its tutorial.
	void StartLevelOne()
	{
		Session.Start(server.Start(), data);
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
		TapIn<GametypeDialog>("GuestButton");
		Assert.True(Host.RunUntil(() => InLevel(1), 15f));
	}

	// Level 1 from the start through its tutorial's steps (one move on the group it marks).
	void PlayLevelOneTutorial()
	{
		StartLevelOne();
		Tap("TutorialCircle");
		Tap("TutorialBoxes");
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.movesLeft == 19, 2f));
		Tap("TutorialCircle");
		Assert.True(Host.RunUntil(() => !GameLevelController.Instance.pausedByTutorial && GameLevelController.Instance.touchAllowed, 2f));
	}

	// Level 1 won: after the tutorial, the column of 2s under the animal.
	void WinLevelOne()
	{
		PlayLevelOneTutorial();
		TapCube("Cube_29");
	}

	[Fact]
	public void NewGuestWinsLevelOneAndTheMapShowsTheResultTheServerSaved()
	{
		WinLevelOne();

		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FinishSuccessManager>().Length > 0, 10f));
		int score = GameLevelController.Instance.capsule.currentScore;
		int stars = GameLevelController.Instance.capsule.currentStars;
		Assert.Equal(18, GameLevelController.Instance.movesLeft);   // the tutorial's group and the column
		Assert.Equal(0, CubesController.Instance.animalsOnField);

		Assert.True(Host.RunUntil(() => Opened("LevelDialog"), 20f));
		Assert.Equal("map", GameController.Instance.sceneName);
		LevelDialog result = UnityEngine.Object.FindObjectsOfType<LevelDialog>()[0];
		Assert.Equal("success", result.status);
		Assert.Equal(score.ToString(), result.resultsPanel.pointsResult.text);
		int coins = Config.starCoins[stars - 1];
		Assert.Equal(coins.ToString(), result.resultsPanel.coinsResult.text);

		PlayerState player = server.FindPlayer(SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(new[] { score, stars }, player.Best[1]);
		Assert.Equal(2, player.MaxLevel);
		Assert.Equal(500 + coins, player.Coins);
		Assert.Equal((500 + coins).ToString(), GameController.Instance.coinsButton.label.text);

		LevelIconManager[] icons = UnityEngine.Object.FindObjectsOfType<LevelIconManager>();
		LevelIconManager one = icons.Single(icon => icon.levelID == 1);
		Assert.Equal(stars == 1 ? "level_1_star" : "level_" + stars + "_stars", one.starSprite.spriteName);
		Assert.True(icons.Single(icon => icon.levelID == 2).gameObject.activeInHierarchy);
		Assert.Equal(score, GameController.Instance.levels[1].userTopScore);
	}

	[Fact]
	public void LevelTwoLostOutOfMovesEndsOnTheGameOverScreenWithNothingGained()
	{
		WinLevelOne();
		Assert.True(Host.RunUntil(() => Opened("LevelDialog"), 30f));
		int coins = server.FindPlayer(SystemInfo.deviceUniqueIdentifier).Coins;

		// The map's tutorial leads from the result to level 2.
		TapIn<LevelDialog>("CloseButton");
		Assert.True(Host.RunUntil(() => DialogsController.Instance.dialogs.prelevelTutorialMap.tutorial1Boxes.actionStep == "Tutorial2mapStep1Action", 2f));
		Tap("MapTutorialBoxes");
		TapIn<LevelDialog>("PlayButton");
		Assert.True(Host.RunUntil(() => InLevel(2), 15f));
		Assert.Equal(3, GameLevelController.Instance.movesLeft);

		Tap("TutorialBoxes");
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.movesLeft == 2, 2f));
		Tap("TutorialCircle");
		TapCube("Cube_85");
		TapCube("Cube_94");
		Assert.True(Host.RunUntil(() => Opened("BuyMovesDialog"), 5f));
		Assert.Equal(0, GameLevelController.Instance.movesLeft);
		Assert.Equal(2, CubesController.Instance.animalsOnField);

		TapIn<BuyMovesDialog>("FinishButton");
		Assert.True(UnityEngine.Object.FindObjectsOfType<GameOverManager>().Length > 0);
		Assert.True(Host.RunUntil(() => Opened("LevelDialog"), 20f));
		LevelDialog result = UnityEngine.Object.FindObjectsOfType<LevelDialog>()[0];
		Assert.Equal("fail", result.status);
		Assert.Equal("0", result.resultsPanel.coinsResult.text);

		PlayerState player = server.FindPlayer(SystemInfo.deviceUniqueIdentifier);
		Assert.False(player.Best.ContainsKey(2));
		Assert.Equal(2, player.MaxLevel);
		Assert.Equal(coins, player.Coins);
		Assert.Equal(3, player.Lives);   // one life for each level started
	}

	[Fact]
	public void ThePauseMenuStopsPlayAndItsExitLeavesForTheMapWithNothingGained()
	{
		PlayLevelOneTutorial();

		Tap("PauseButton");
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.paused && Time.timeScale == 0f, 2f));   // play stops under the dialog
		TapIn<PauseDialog>("ResumeButton");
		Assert.True(Host.RunUntil(() => !Opened("PauseDialog"), 2f));
		Assert.False(GameLevelController.Instance.paused);
		Assert.Equal(1f, Time.timeScale);

		Tap("EndLevelButton");
		Assert.True(Host.RunUntil(() => Time.timeScale == 0f, 2f));   // play stops under the dialog
		TapIn<ExitDialog>("ExitButton");
		Assert.True(Host.RunUntil(() => Opened("LevelDialog"), 10f));
		Assert.Equal("fail", UnityEngine.Object.FindObjectsOfType<LevelDialog>()[0].status);
		PlayerState player = server.FindPlayer(SystemInfo.deviceUniqueIdentifier);
		Assert.Empty(player.Best);
		Assert.Equal(1, player.MaxLevel);
		Assert.Equal(500, player.Coins);
		Assert.DoesNotContain("Levelicon 2", Session.Tappable());
	}

	[Fact]
	public void ALevelLeftHalfPlayedComesBackOnTheNextStartUnderThePauseDialog()
	{
		PlayLevelOneTutorial();
		int score = GameLevelController.Instance.capsule.currentScore;
		string bottom = string.Join(",", Enumerable.Range(84, 12).Select(i => CubesController.Instance.GetCubeByField(i).color));

		// The app goes to the background and is closed; the next start restores the level.
		Host.Pause(true);
		Host.Quit();
		server.Stop();
		Session.Start(server.Start(), data);
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
		TapIn<GametypeDialog>("GuestButton");
		Assert.True(Host.RunUntil(() => Opened("PauseDialog") && UnityEngine.Object.FindObjectsOfType<PauseDialog>()[0].dialogClickAllowed, 20f));

		Assert.Equal(1, GameLevelController.Instance.levelId);
		Assert.False(GameLevelController.Instance.pausedByTutorial);
		Assert.Equal(bottom, string.Join(",", Enumerable.Range(84, 12).Select(i => CubesController.Instance.GetCubeByField(i).color)));
		Assert.Equal(score, GameLevelController.Instance.capsule.currentScore);
		Assert.Equal(19, GameLevelController.Instance.movesLeft);

		TapIn<PauseDialog>("ResumeButton");
		TapCube("Cube_29");
		Assert.True(Host.RunUntil(() => CubesController.Instance.animalsOnField == 0, 5f));
	}

	[Fact]
	public void TheGirlsBoomerangPutsTheHunterToSleep()
	{
		PlayLevelOneTutorial();
		HunterManager hunter = GameLevelController.Instance.hunter;

		Tap("BoomerangBooster");

		Assert.False(GameLevelController.Instance.boomerangAllowed);
		Assert.True(Host.RunUntil(() => hunter.sAnimation.namePrefix == "hunter_hit_by_boomerang", 5f));
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.boomerangAllowed, Config.poacher_sleep_duration + 0.5f));
		Assert.Equal("hunter_idle", hunter.sAnimation.namePrefix);
		Assert.Equal(0, server.FindPlayer(SystemInfo.deviceUniqueIdentifier).Boosters["boomerang"]);
	}
}
