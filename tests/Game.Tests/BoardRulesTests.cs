using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The board's rules, the moves counter and a dialog's opening and closing on the level scene from
// start/ without the server: a level's layout and colours are handed to GameController as the server's
// data would be, the scene starts the level, and the cubes are tapped by name as a player would.
public class BoardRulesTests : IDisposable
{
	public void Dispose()
	{
		Host.Reset();
	}

	// Loads the level scene on level id (7 has no tutorial): rows of layout tokens and their colours
	// (one-based, "-" where there is no colour cube). The only bonus boxes are the layout's "$" ones.
	// No extra moves are on sale; the prompt to buy moves shows from 3 moves left.
	static void Load(string[] layout, string[] colours, int maxScore = 1000, string poacher = "", int poacherActivity = 0, Boosters bomb = Boosters.none, int id = 7, int moves = 10)
	{
		Host.Reset();
		Scenes.Register();
		Config.score_perTile = 10;
		Config.score_perBonusGem = 50;
		Config.score_perBombGem = 20;
		Config.score_perAnimal = 1000;
		Config.prompt_moves_left = 3;
		Config.extra_moves = 0;
		Config.bomb_min_rows = 5;
		Config.bomb_max_rows = 10;
		Config.bomb_effect_rows = 2;
		Config.radius_bomb_radius = 2;
		Config.sleep_duration = 3;
		Config.poacher_sleep_duration = 3;
		Config.starCoins = new[] { 10, 20, 30 };
		var level = new Level
		{
			id = id, gemsNo = 3, moves = moves, maxScore = maxScore, stars = new[] { 30, 60, 90 }, poacherActivity = poacherActivity,
			layout = string.Join(",", layout), layoutTutor = string.Join(",", colours),
		};
		level.poacherSettings = level.ParsePoacherSettings(poacher);
		GameController.Instance.levels = new Dictionary<int, Level> { { id, level } };
		GameController.Instance.boosters = new Dictionary<string, Booster>();
		foreach (Boosters b in Enum.GetValues(typeof(Boosters)))
			GameController.Instance.boosters[b.ToString()] = new Booster { name = b.ToString(), level = 1, userCount = 1 };
		GameController.Instance.startLevel = id;
		GameController.Instance.colorBombBoost = bomb == Boosters.colorbomb;
		GameController.Instance.radiusBombBoost = bomb == Boosters.radiusbomb;
		GameController.Instance.starBombBoost = bomb == Boosters.starbomb;
		GameController.Instance.levelFinishedStatus = string.Empty;
		Host.LoadScene("LevelScene");
		GameController.Instance.GetCurrentScreenHeight();
		GameController.Instance.sizesInited = true;   // sized here: the game's own start-up stays out
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.inited, 5f));
		string[] tokens = string.Join(" ", layout).Split(' ');
		for (int i = 0; i < tokens.Length; i++)
			if (tokens[i] != "$") CubesController.Instance.originalCubes[i].isSpecialBox = false;
	}

	static Cube At(int field)
	{
		return CubesController.Instance.GetCubeByField(field);
	}

	// A board row as its colours, "A" for an animal, "-" for no cube.
	static string Row(int row)
	{
		return string.Join(" ", Enumerable.Range(row * 12, 12).Select(i => At(i).type == CubeType.empty ? "-" : At(i).type == CubeType.animal ? "A" : At(i).color.ToString()));
	}

	static int Score { get { return GameLevelController.Instance.capsule.currentScore; } }

	// Taps the cube at that field once the board has settled, and lets the board settle again.
	static void Tap(int field)
	{
		Assert.True(Host.RunUntil(() => GameLevelController.Instance.touchAllowed && CubesController.Instance.inDrop <= 0, 5f));
		Assert.True(Session.Tap(At(field).go.name));
		Host.Run(1.5f);
	}

	static readonly string[] Plain = {
		"o o o o o o o o o o A o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
	};

	// Plain's colours with no group to tap.
	static readonly string[] Checkerboard = {
		"1 2 1 2 1 2 1 2 1 2 - 2",
		"2 1 2 1 2 1 2 1 2 1 2 1",
		"1 2 1 2 1 2 1 2 1 2 1 2",
		"2 1 2 1 2 1 2 1 2 1 2 1",
	};

	static readonly string[] SixRows = {
		"o o o o o o o o o o A o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
		"o o o o o o o o o o o o",
	};

	[Fact]
	public void ThreeOrMoreTouchingCubesOfOneColourGoForAMoveAndWhatIsAboveFalls()
	{
		Load(Plain, new[] {
			"1 2 3 2 1 2 1 2 1 2 - 2",
			"2 1 2 3 2 1 2 1 2 1 2 1",
			"1 2 1 3 3 2 1 2 1 2 1 2",
			"2 1 2 1 3 1 2 1 3 3 2 1",
		});

		Tap(27);

		// The four 3s joined side by side went (the 3 touching them only by a corner stayed); the
		// columns above them fell into the gaps.
		Assert.Equal("1 2 3 - - 2 1 2 1 2 A 2", Row(0));
		Assert.Equal("2 1 2 - - 1 2 1 2 1 2 1", Row(1));
		Assert.Equal("1 2 1 2 1 2 1 2 1 2 1 2", Row(2));
		Assert.Equal("2 1 2 1 2 1 2 1 3 3 2 1", Row(3));
		Assert.Equal(40, Score);
		Assert.Equal(9, GameLevelController.Instance.movesLeft);

		// Two alike are no match: nothing goes, no move is counted.
		Tap(44);
		Assert.Equal("2 1 2 1 2 1 2 1 3 3 2 1", Row(3));
		Assert.Equal(40, Score);
		Assert.Equal(9, GameLevelController.Instance.movesLeft);
	}

	// A cube with no colour cube beside it is no match either, and the tap fails nowhere.
	[Fact]
	public void ACubeWithOnlyAnimalsBesideItIsNoMatch()
	{
		Load(new[] {
			"o A o o o o o o o o o o",
			"A o o o o o o o o o o o",
			"o o o o o o o o o o o o",
			"o o o o o o o o o o o o",
		}, new[] {
			"1 - 2 1 2 1 2 1 2 1 2 1",
			"- 2 1 2 1 2 1 2 1 2 1 2",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
		});
		var exceptions = new List<string>();
		Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); });

		Tap(0);
		Application.RegisterLogCallback(null);

		Assert.Empty(exceptions);
		Assert.Equal("1 A 2 1 2 1 2 1 2 1 2 1", Row(0));
		Assert.Equal(10, GameLevelController.Instance.movesLeft);
	}

	[Fact]
	public void AnIcyBlockHoldsWhatIsAboveAndFallsWholeOnceNothingHoldsIt()
	{
		Load(new[] {
			"o o o o o o o o o o A o",
			"o o o * * o o o o o o o",
			"o o o o o o o o o o o o",
			"o o o o o o o o o o o o",
		}, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 3 1 2 1 2 1 2 1 2",
			"2 1 3 3 1 1 2 1 2 1 2 1",
		});

		// The 3s under one of the two ice cubes go: the block still stands on the other, holding
		// the cube above it over the gap.
		Tap(39);
		Assert.Equal("1 2 - 2 1 2 1 2 1 2 A 2", Row(0));
		Assert.Equal("1 2 2 - 1 2 1 2 1 2 1 2", Row(2));
		Assert.Equal(CubeSpecial.ice, At(15).special);

		// The 1s under the other go too: the block falls whole to the ground, the cubes above after it.
		Tap(40);
		Assert.Equal(new[] { CubeSpecial.ice, CubeSpecial.ice }, new[] { At(39).special, At(40).special });
		Assert.Equal("- - - -", string.Join(" ", Row(0).Split(' ').Skip(2).Take(4)));
		Assert.Equal("1 2 2 2 1 1 1 2 1 2 1 2", Row(2));
	}

	[Fact]
	public void ABonusBoxScoresItsBonusWhileIceAndNetInTheGroupOnlyLoseTheirCover()
	{
		Load(new[] {
			"o o o o o o o o o o A o",
			"o o o o o o o o o o o o",
			"o o o * n $ o o o o o o",
			"o o o o o o o o o o o o",
		}, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 3 3 3 3 1 2 1 2 1 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
		});
		Cube ice = At(27), net = At(28), bonus = At(29);
		Assert.Equal(new[] { CubeSpecial.ice, CubeSpecial.net, CubeSpecial.none }, new[] { ice.special, net.special, bonus.special });
		Assert.True(bonus.isSpecialBox);

		Tap(26);

		Assert.Equal(Config.score_perTile + Config.score_perBonusGem, Score);
		Assert.Equal(CubeType.empty, bonus.type);
		Assert.Equal(new[] { CubeSpecial.none, CubeSpecial.none }, new[] { ice.special, net.special });
		Assert.Equal("1 2 2 3 3 1 1 2 1 2 1 2", Row(2));
	}

	[Fact]
	public void StarsCountAsTheScorePassesTheLevelsShareOfItsMaxScore()
	{
		Load(Plain, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"3 3 3 1 2 1 2 1 2 1 2 1",
		}, maxScore: 50);
		CapsuleManager capsule = GameLevelController.Instance.capsule;
		Assert.Equal(new[] { 15, 30, 45 }, new[] { capsule.star1, capsule.star2, capsule.star3 });

		Tap(36);

		Assert.Equal(30, Score);
		Assert.Equal(2, capsule.currentStars);
	}

	[Fact]
	public void AnAnimalReachingTheGroundIsSavedForItsScore()
	{
		Load(new[] {
			"o o o o A o o o o o o o",
			"o o o o o o o o o o o o",
			"o o o o o o o o o o o o",
			"o o o o o o o o o o o o",
		}, new[] {
			"1 2 1 2 - 2 1 2 1 2 1 2",
			"2 1 2 1 3 1 2 1 2 1 2 1",
			"1 2 1 2 3 2 1 2 1 2 1 2",
			"2 1 2 1 3 1 2 1 2 1 2 1",
		});

		Tap(28);

		Assert.Equal(0, CubesController.Instance.animalsOnField);
		Assert.Equal(30 + Config.score_perAnimal, Score);
	}

	// The label follows each counted move, the prompt shows from prompt_moves_left down to 1, and out
	// of moves with no extra moves on sale the level ends as lost.
	[Fact]
	public void TheMovesCounterFollowsEachMoveAndOutOfMovesWithNoneOnSaleTheLevelIsLost()
	{
		Load(Plain, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"3 1 2 3 2 1 3 1 3 1 2 1",
			"3 2 1 3 1 2 3 2 3 2 1 2",
			"3 1 2 3 2 1 3 1 3 1 2 1",
		}, moves: 4);
		MovesCounterManager counter = GameLevelController.Instance.movesCounter;
		Func<string> shown = () => counter.label.text + (counter.movesPrompt.gameObject.activeSelf ? " prompt" : "");
		var seen = new List<string> { shown() };

		foreach (int field in new[] { 36, 39, 42, 44 })
		{
			Tap(field);
			seen.Add(shown());
		}

		Assert.Equal(new[] { "4", "3 prompt", "2 prompt", "1 prompt", "0" }, seen);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GameOverManager>().Length > 0, 5f));
		Assert.Equal("fail", GameController.Instance.levelFinishedStatus);
		Assert.False(DialogsController.Instance.IsDialogOpened("BuyMovesDialog(Clone)"));
	}

	// A dialog (here the prompt's booster dialog) takes no click until its open tween has ended; its
	// close tween ends with it hidden, back where it opened and reset (the reset lets play go on).
	[Fact]
	public void ADialogTakesClicksOnceOpenedAndClosedGoesBackWhereItOpenedAndIsReset()
	{
		Load(Plain, Checkerboard, moves: 3);
		BuyBoosterDialog dialog = (BuyBoosterDialog)DialogsController.Instance.GetDialog("BuyBoosterDialog");
		Vector3 rest = dialog.transform.localPosition;

		Assert.True(Session.Tap("MovesPrompt"));
		Assert.True(Session.Tap("CancelButton"));
		Assert.True(DialogsController.Instance.IsDialogOpened("BuyBoosterDialog(Clone)"));
		Assert.True(Host.RunUntil(() => dialog.dialogClickAllowed, 1f));

		Assert.True(Session.Tap("CancelButton"));
		Assert.True(dialog.gameObject.activeSelf);
		Assert.True(GameLevelController.Instance.paused);

		Host.Run(0.5f);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(dialog.dialogClickAllowed);
		Assert.Equal(rest, dialog.transform.localPosition);
		Assert.False(GameLevelController.Instance.paused);
	}

	// A bomb from a pre-level booster, tapped: a move, and bomb gems for what it clears. The colour
	// bomb clears its colour in the bottom bomb_effect_rows rows, the radius bomb the square of
	// radius_bomb_radius around it, the star bomb its row and its column's bottom rows.
	[Theory]
	[InlineData(Boosters.colorbomb)]
	[InlineData(Boosters.radiusbomb)]
	[InlineData(Boosters.starbomb)]
	public void ABombClearsItsPatternForBombGems(Boosters kind)
	{
		Load(SixRows, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
		}, bomb: kind);
		int bomb = Enumerable.Range(0, 72).Single(i => At(i).type == CubeType.bomb);
		int row = bomb / 12, column = bomb % 12, colour = At(bomb).color;
		Func<int, bool> hit = i =>
			kind == Boosters.colorbomb ? i >= 48 && At(i).color == colour
			: kind == Boosters.radiusbomb ? Math.Abs(i / 12 - row) <= 2 && Math.Abs(i % 12 - column) <= 2
			: i / 12 == row || i >= 48 && i % 12 == column;
		Cube[] cleared = Enumerable.Range(0, 72).Where(i => At(i).type == CubeType.color && hit(i)).Select(At).ToArray();
		Cube[] kept = Enumerable.Range(0, 72).Where(i => At(i).type == CubeType.color && !hit(i)).Select(At).ToArray();

		Tap(bomb);

		Assert.Equal(9, GameLevelController.Instance.movesLeft);
		Assert.All(cleared, cube => Assert.Equal(CubeType.empty, cube.type));
		Assert.All(kept, cube => Assert.Equal(CubeType.color, cube.type));
		Assert.Equal(cleared.Length * Config.score_perBombGem, Score);
	}

	// A netted cube of the colour bomb's colour only loses its net: it stays, and scores no bomb gem.
	[Fact]
	public void AColourBombOnlyTakesTheNetOffANettedCube()
	{
		string[] oneColour = Enumerable.Repeat("1 1 1 1 1 1 1 1 1 1 1 1", 6).ToArray();
		oneColour[0] = "1 1 1 1 1 1 1 1 1 1 - 1";
		string[] layout = (string[])SixRows.Clone();
		layout[5] = "o o o o o n o o o o o o";
		Load(layout, oneColour, bomb: Boosters.colorbomb);
		Cube net = At(65);
		int gems = Enumerable.Range(48, 24).Count(i => At(i).type == CubeType.color && At(i).special == CubeSpecial.none);

		Tap(Enumerable.Range(0, 72).Single(i => At(i).type == CubeType.bomb));

		Assert.Equal(new object[] { CubeType.color, CubeSpecial.none }, new object[] { net.type, net.special });
		Assert.Equal(gems * Config.score_perBombGem, Score);
	}

	// The hunter acts after the board settles when the level's poacher activity roll passes; each
	// attack is one of its poacher settings.
	[Theory]
	[InlineData("100000000")]   // a dart puts an animal to sleep for sleep_duration
	[InlineData("000100000")]   // a snowball freezes the cube under an animal
	[InlineData("001000000")]   // a net covers a cube
	public void TheHuntersAttacksLandOnTheBoard(string poacher)
	{
		Load(Plain, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"3 3 3 1 2 1 2 1 2 1 2 1",
		}, poacher: poacher, poacherActivity: 100);
		AnimalManager animal = At(10).animalManager;

		Tap(36);

		Func<bool> landed =
			poacher == "100000000" ? () => animal.isStunned
			: poacher == "000100000" ? () => At(22).special == CubeSpecial.ice
			: () => CubesController.Instance.originalCubes.Any(cube => cube.special == CubeSpecial.net);
		Assert.True(Host.RunUntil(landed, 3f));
		if (poacher == "100000000") Assert.True(Host.RunUntil(() => !animal.isStunned, Config.sleep_duration + 0.5f));
	}

	[Fact]
	public void NewCubesArriveOneByOneAndAFullRowScrollsTheField()
	{
		Load(Plain, Checkerboard);
		float rate = GameLevelController.Instance.generationTimeDelta;
		Transform field = CubesController.Instance.ccm.transform;
		float top = field.localPosition.y;

		Host.Run(6 * rate);
		Assert.Equal(54, CubesController.Instance.cubesOnField.Count);
		Assert.False(At(53).active);
		Assert.Equal(top, field.localPosition.y);

		Host.Run(6 * rate + 0.5f);
		Assert.Equal(60, CubesController.Instance.cubesOnField.Count);
		Assert.All(Enumerable.Range(48, 12), i => Assert.True(At(i).active));
		float row = GameController.Instance.cubeSize * (1 + CubesController.Instance.ccm.cubesVSpace / 100f);
		Assert.Equal(top + row, field.localPosition.y, 0.5f);
	}

	[Fact]
	public void LevelElevensTutorialLetsItsMarkedGroupBeTapped()
	{
		Load(SixRows, new[] {
			"1 2 1 2 1 2 1 2 1 2 - 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 1 2 1 2 1 2 1 2",
			"2 1 2 1 2 1 2 1 2 1 2 1",
			"1 2 1 2 3 3 1 2 1 2 1 2",
			"2 1 2 1 3 1 2 1 2 1 2 1",
		}, id: 11);
		Assert.True(GameLevelController.Instance.pausedByTutorial);
		Cube[] marked = { At(52), At(53), At(64) };

		Assert.True(Host.RunUntil(() => Session.Tappable().Contains("TutorialBoxes"), 1f));
		Assert.True(Session.Tap("Tutorial11Field"));
		Host.Run(1.5f);

		Assert.All(marked, cube => Assert.Equal(CubeType.empty, cube.type));
		Assert.Equal(9, GameLevelController.Instance.movesLeft);
		Assert.False(GameLevelController.Instance.pausedByTutorial);
	}
}
