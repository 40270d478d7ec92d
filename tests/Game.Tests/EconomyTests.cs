using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using GameServerStub;
using Prime31;
using UnityEngine;
using Xunit;

// The economy through the program as it runs (the scene tables from start/, the stand-in server
// in-process with a fixed clock, the frame loop), by the taps a player types: lives, the boosters
// before and in a level, extra moves, the store with the billing stand-in, the daily bonus.
public class EconomyTests : ProgramRun
{
	PlayerState Player
	{
		get { return server.FindPlayer(SystemInfo.deviceUniqueIdentifier); }
	}

	static bool OnMap()
	{
		return GameObject.Find("MapScene") != null && GameObject.Find("Loading") == null && GameController.Instance.lives != null;
	}

	// Taps the close button of that dialog once it takes taps, and waits until it has closed.
	static void Close(DialogsParent dialog)
	{
		Assert.True(Host.RunUntil(() => dialog.dialogClickAllowed, 5f));
		int index = Host.Objects.Where(go => go.activeInHierarchy && go.name == "CloseButton").ToList().FindIndex(go => go.transform.parent == dialog.transform);
		Assert.True(Session.Tap("CloseButton", index + 1));
		Assert.True(Host.RunUntil(() => !dialog.gameObject.activeSelf, 2f));
	}

	// Taps the map's icon of that level: its level dialog opens.
	static void TapLevelIcon(int level)
	{
		int index = Host.Objects.Where(go => go.activeInHierarchy && go.name == "Levelicon").ToList().FindIndex(go => go.GetComponent<LevelIconManager>().levelID == level);
		Assert.True(Session.Tap("Levelicon", index + 1));
	}

	static void PlayLevel(int level)
	{
		TapLevelIcon(level);
		TapIn<LevelDialog>("PlayButton");
	}

	static T Dialog<T>() where T : DialogsParent
	{
		return UnityEngine.Object.FindObjectsOfType<T>()[0];
	}

	/// <summary>
	/// A returning guest's new run, to the map: the server's state file holds the guest (a new
	/// player's state past level 1, seen today) as set here.
	/// </summary>
	void ReturningGuest(Action<PlayerState> set)
	{
		string gameData = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "gamedata.json");
		var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
		using (JsonDocument game = JsonDocument.Parse(File.ReadAllText(gameData), options))
		{
			var guest = new PlayerState("1001", game.RootElement.GetProperty("newPlayer"));
			guest.DeviceId = SystemInfo.deviceUniqueIdentifier;
			guest.Username = "Guest";
			guest.MaxLevel = 2;
			guest.LastVisit = now;
			guest.Consecutive = 1;
			set(guest);
			Directory.CreateDirectory(data);
			server.StateFile = Path.Combine(data, "server-state.json");
			File.WriteAllText(server.StateFile, JsonSerializer.Serialize(new[] { guest }, new JsonSerializerOptions { IncludeFields = true }));
		}

		Session.Start(server.Start(), data);
		Assert.True(Host.RunUntil(() => Opened("GametypeDialog"), 10f));
		TapIn<GametypeDialog>("GuestButton");
		Assert.True(Host.RunUntil(OnMap, 20f));
	}

	[Fact]
	public void LivesCountDownFromTheServerRefreshWhenDueAndAreSpentOnALevel()
	{
		// No lives; the next one is due in 10 s.
		ReturningGuest(guest => { guest.Lives = 0; guest.RegenStart = now.AddSeconds(-1790); });
		LivesManager lives = GameController.Instance.lives;
		Assert.Equal("0/5", lives.counter.text);
		Assert.True(lives.timerCounter.activeSelf);
		Assert.Equal("0:09", lives.timerCounterText.text);

		// With no lives the level dialog offers lives instead of the level.
		PlayLevel(2);
		Assert.True(Host.RunUntil(() => Opened("BuyExtraLivesDialog"), 2f));
		Host.Run(2f);
		Assert.Equal("map", GameController.Instance.sceneName);
		Assert.Null(GameObject.Find("Loading"));
		// The level dialog first: closing the lives dialog over it, unbought, goes to the PromoNoLives scene.
		Close(Dialog<LevelDialog>());
		Close(Dialog<BuyExtraDialog>());

		// The countdown ends: getLives brings the new life and the next countdown.
		now = now.AddSeconds(10);
		Assert.True(Host.RunUntil(() => lives.counter.text == "1/5" && lives.timerCounterText.text == "29:59", 15f));

		// In the background the device is to tell when all five are back: the one due and three more.
		Host.Pause(true);
		Assert.Equal(1800 + 3 * 1800 + 10, EtceteraStandIn.Notifications.Single().SecondsFromNow);
		Host.Pause(false);

		PlayLevel(2);
		Assert.True(Host.RunUntil(() => InLevel(2), 15f));
		Assert.Equal(0, Player.Lives);
		Assert.Equal(0, UserController.Instance.lives);
	}

	[Fact]
	public void UnlimitedLivesShowTheirTimeLeftAndCostNoLifeToPlay()
	{
		ReturningGuest(guest => guest.UnlimitedUntil = now.AddHours(2));
		LivesManager lives = GameController.Instance.lives;
		Assert.True(Host.RunUntil(() => lives.counter.text == "TopPanel.Lives.HoursLeft", 2f));
		Assert.Equal(new[] { "2" }, lives.counterLocalize.values);
		Assert.Equal("icon_heard_unlim_top", lives.heartSprite.spriteName);

		PlayLevel(2);
		Assert.True(Host.RunUntil(() => InLevel(2), 15f));
		Assert.Equal(5, Player.Lives);
	}

	[Fact]
	public void PreLevelBoostersCostTheirCoinsWhenTheLevelStartsAndTakeEffectInIt()
	{
		ReturningGuest(guest => guest.MaxLevel = 9);
		TapLevelIcon(9);
		TapIn<LevelDialog>("AddMovesBooster");
		Assert.True(Session.Tap("ColorBombBooster"));
		Assert.True(Session.Tap("StarBombBooster"));
		Assert.Equal(500 - 300 - 200 - 250, UserController.Instance.Coins);

		// Short of coins: the need-coins dialog instead of the level; closing the level dialog gives the coins back.
		Assert.True(Session.Tap("PlayButton"));
		Assert.True(Host.RunUntil(() => Opened("NeedCoinsDialog"), 2f));
		TapIn<NeedCoinsDialog>("CancelButton");
		Close(Dialog<LevelDialog>());
		Assert.Equal(500, UserController.Instance.Coins);

		// The dialog again selects the boosters picked last time; without the star bomb they are affordable.
		TapLevelIcon(9);
		TapIn<LevelDialog>("StarBombBooster");
		Assert.Equal(0, UserController.Instance.Coins);
		Assert.True(Session.Tap("PlayButton"));
		Assert.True(Host.RunUntil(() => InLevel(9), 15f));
		Assert.Equal(0, Player.Coins);
		Assert.Equal(0, UserController.Instance.Coins);
		Assert.Equal(26 + Config.extra_moves_booster, GameLevelController.Instance.movesLeft);
		Assert.Contains(CubesController.Instance.originalCubes, cube => cube.special == CubeSpecial.colorbomb);
		Assert.DoesNotContain(CubesController.Instance.originalCubes, cube => cube.special == CubeSpecial.starbomb);
	}

	[Fact]
	public void ATutorialLevelsFreeBoosterCostsNoCoinsAndTheNextLevelsBoostersAreRefunded()
	{
		// No lives: level 5's tutorial picks its free colour bomb and presses play, which opens the lives store.
		ReturningGuest(guest => { guest.MaxLevel = 9; guest.Lives = 0; guest.RegenStart = now; });
		TapLevelIcon(5);
		for (int step = 1; step <= 2; step++)
		{
			Host.Run(1.5f);
			Assert.True(Session.Tap("PrelevelTutorialBoxes"));
		}
		Assert.True(Host.RunUntil(() => Opened("BuyExtraLivesDialog"), 2f));

		// Lives bought: the coins the server then reports are not charged for the free booster.
		GoogleIABStandIn.PayNextPurchase();
		TapIn<BuyExtraDialog>("ExtraBox1");
		Assert.True(Session.Tap("BuyButton"));
		Assert.True(Host.RunUntil(() => UserController.Instance.unlimTimeLeft > 0, 5f));
		Assert.Equal(500, UserController.Instance.Coins);

		// The reused dialog on level 9: a booster picked and left is refunded.
		Close(Dialog<LevelDialog>());
		TapLevelIcon(9);
		TapIn<LevelDialog>("ColorBombBooster");
		Assert.Equal(500 - 200, UserController.Instance.Coins);
		Close(Dialog<LevelDialog>());
		Assert.Equal(500, UserController.Instance.Coins);
	}

	[Fact]
	public void InLevelBoostersAreUsedFromStockAndBoughtWithCashWhenOut()
	{
		ReturningGuest(guest => { guest.MaxLevel = 9; guest.Boosters["scissors"] = 0; guest.Boosters["boomerang"] = 2; });
		PlayLevel(9);
		Assert.True(Host.RunUntil(() => InLevel(9) && !GameLevelController.Instance.paused && GameLevelController.Instance.touchAllowed, 15f));
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BoosterIngameIconManager>().Single(booster => booster.boosterName == Boosters.antiice).avaiable, 2f));
		Assert.True(CubesController.Instance.iceOnScreen && CubesController.Instance.netsOnScreen);

		Assert.True(Session.Tap("AntiIceBooster"));
		Assert.True(Host.RunUntil(() => Player.Boosters["antiice"] == 0, 2f));
		Assert.Equal(0, GameController.Instance.boosters["antiice"].userCount);
		Assert.False(CubesController.Instance.iceOnScreen);

		Assert.True(Session.Tap("ScissorsBooster"));
		Assert.True(Host.RunUntil(() => Opened("BuyBoosterDialog"), 2f));
		TapIn<BuyBoosterDialog>("BuyButton");
		Assert.True(Host.RunUntil(() => !CubesController.Instance.netsOnScreen, 3f));
		Assert.Equal(5 - 3, Player.Cash);
		Assert.Equal(5 - 3, UserController.Instance.Cash);
		Assert.Equal("2", GameController.Instance.cashButton.label.text);
		Assert.Equal(0, Player.Boosters["scissors"]);
		Assert.False(Opened("BuyBoosterDialog"));

		// A second booster from stock is used as the first was, once the first one's effect is over.
		Assert.True(Session.Tap("BoomerangBooster"));
		Assert.True(Host.RunUntil(() => Player.Boosters["boomerang"] == 1, 2f));
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.boomerangAllowed && !GameLevelController.Instance.paused, 10f));
		Assert.True(Session.Tap("BoomerangBooster"));
		Assert.True(Host.RunUntil(() => Player.Boosters["boomerang"] == 0, 2f));
		Assert.False(Opened("BuyBoosterDialog"));
	}

	[Fact]
	public void OutOfMovesExtraMovesAreBoughtWithCashAndPlayGoesOn()
	{
		ReturningGuest(guest => guest.Boosters["addmoves"] = 0);
		PlayLevel(2);
		Assert.True(Host.RunUntil(() => InLevel(2), 15f));
		// Level 2's 3 moves: its tutorial's group, then two groups of its tutorial colours.
		Assert.True(Session.Tap("TutorialBoxes"));
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.movesLeft == 2, 2f));
		Assert.True(Session.Tap("TutorialCircle"));
		TapCube("Cube_85");
		TapCube("Cube_94");
		Assert.True(Host.RunUntil(() => Opened("BuyMovesDialog"), 5f));

		TapIn<BuyMovesDialog>("BuyButton");
		Assert.True(Host.RunUntil(() => !Opened("BuyMovesDialog"), 2f));
		Assert.Equal(Config.extra_moves, GameLevelController.Instance.movesLeft);
		Assert.Equal(0, Player.Cash);
		Assert.Equal(0, UserController.Instance.Cash);
		Assert.False(GameLevelController.Instance.paused || GameLevelController.Instance.pausedByDialog);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(string.Empty, GameController.Instance.levelFinishedStatus);
	}

	[Fact]
	public void TheMovesPromptBuysExtraMovesWithCash()
	{
		ReturningGuest(guest => { });
		PlayLevel(2);
		Assert.True(Host.RunUntil(() => InLevel(2), 15f));
		Assert.True(Session.Tap("MovesPrompt"));
		TapIn<BuyBoosterDialog>("BuyButton");
		Assert.True(Host.RunUntil(() => !Opened("BuyBoosterDialog"), 2f));
		Assert.Equal(3 + Config.extra_moves, GameLevelController.Instance.movesLeft);
		Assert.Equal(0, Player.Cash);
	}

	// Opens the store dialog of a top panel button, notes the packages its boxes offer and closes it.
	static int[] StorePackages(string button, string dialog)
	{
		Assert.True(Session.Tap(button));
		Assert.True(Host.RunUntil(() => Opened(dialog), 2f));
		BuyExtraDialog store = UnityEngine.Object.FindObjectsOfType<BuyExtraDialog>().Single(d => d.name == dialog + "(Clone)");
		int[] packages = store.extraBoxes.Where(box => box.Extra != null).Select(box => box.Extra.id).ToArray();
		Close(store);
		return packages;
	}

	[Fact]
	public void StoreDialogsListThePackagesAndUnpaidBillingShowsThePaymentError()
	{
		ReturningGuest(guest => { });
		Assert.Equal(new[] { 7, 8, 9, 10, 16 }, StorePackages("CashButton", "BuyExtraDialog"));
		Assert.Equal(new[] { 11, 12, 13, 14 }, StorePackages("LivesButton", "BuyExtraLivesDialog"));

		Assert.True(Session.Tap("CoinsButton"));
		TapIn<BuyExtraDialog>("ExtraBox1");
		Assert.Equal(new[] { 2, 3, 4, 5, 15 }, Dialog<BuyExtraDialog>().extraBoxes.Select(box => box.Extra.id));
		Assert.Equal("$1.99", Dialog<BuyExtraDialog>().extraBoxes[0].price.text);
		Assert.True(Session.Tap("BuyButton"));
		Assert.True(Host.RunUntil(() => Opened("SimpleMessageDialog"), 2f));
		Assert.Equal("Dialogs.Payment.ErrorTitle", Dialog<SimpleMessageDialog>().title);
		Assert.Contains("not paid", Dialog<SimpleMessageDialog>().messageDetails);
		TapIn<SimpleMessageDialog>("OkButton");
		Host.Run(1f);
		Assert.Equal(500, Player.Coins);
		Assert.Equal(500, UserController.Instance.Coins);
	}

	[Fact]
	public void PaidPurchaseIsVerifiedCreditedOnTheServerAndShownOnTheCounter()
	{
		ReturningGuest(guest => { });
		GoogleIABStandIn.PayNextPurchase();
		Assert.True(Session.Tap("CoinsButton"));
		TapIn<BuyExtraDialog>("ExtraBox1");
		Assert.True(Session.Tap("BuyButton"));

		Assert.True(Host.RunUntil(() => GameController.Instance.coinsButton.label.text == "2700", 5f));
		Assert.Equal(500 + 2200, Player.Coins);
		Assert.Equal(500 + 2200, UserController.Instance.Coins);
		Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
	}

	[Fact]
	public void DailyBonusOnTheFifthDayInARowAddsItsCoinsAndCash()
	{
		ReturningGuest(guest => { guest.LastVisit = now.AddDays(-1); guest.Consecutive = 4; });
		Assert.True(Host.RunUntil(() => Opened("DailyBonusDialog"), 5f));

		Assert.True(Host.RunUntil(() => Dialog<DailyBonusDialog>().okButtonCollider.enabled, 10f));
		Assert.Equal(500 + 300, Player.Coins);
		Assert.Equal(5 + 1, Player.Cash);
		Assert.True(Host.RunUntil(() => GameController.Instance.coinsButton.label.text == "800" && GameController.Instance.cashButton.label.text == "6", 2f));
		TapIn<DailyBonusDialog>("OkButton");
		Assert.True(Host.RunUntil(() => !Opened("DailyBonusDialog"), 2f));
	}
}
