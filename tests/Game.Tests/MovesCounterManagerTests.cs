using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Engine state is static: these run one at a time with the other engine tests.
public class MovesCounterManagerTests
{
	// A level scene with what the moves rule touches: the level and cubes controllers, the counter
	// with its prompt, and the dialogs panel holding BuyMovesDialog and the game-over screen.
	static MovesCounterManager LoadLevel(int movesLeft, int extraMoves)
	{
		Host.Reset();
		Host.RegisterScene("MovesTest", () =>
		{
			Host.Create("UI Root", null, typeof(UIRoot));
			Host.Create("DialogsController", null, typeof(DialogsController));
			Dialogs dialogs = Host.Create("DialogsPanel", null, typeof(Dialogs)).GetComponent<Dialogs>();
			dialogs.dialogsBackground = Host.Create("DialogsBackground", dialogs.gameObject, typeof(UISprite));
			dialogs.dialogsWindows = new[] { Host.Prefab("BuyMovesDialog", typeof(BuyMovesDialog)) };
			dialogs.finishLose = Host.Prefab("FinishLose", typeof(GameOverManager)).GetComponent<GameOverManager>();
			Host.Create("CubesController", null, typeof(CubesController));
			GameObject level = Host.Create("GameLevelController", null, typeof(GameLevelController));
			Host.Create("MovesCounter", level, typeof(MovesCounterManager));
			Host.Create("MovesPrompt", level, typeof(MovesPromptManager), typeof(BoxCollider));
		});
		Host.LoadScene("MovesTest");

		GameController.Instance.GetCurrentScreenHeight();
		GameController.Instance.boosters = new Dictionary<string, Booster>();
		foreach (string name in new[] { "extra_moves", "extra_moves_ingame", "addmoves" })
			GameController.Instance.boosters.Add(name, new Booster { name = name, cashPrice = 10 });
		GameController.Instance.levelFinishedStatus = string.Empty;
		Config.prompt_moves_left = 3;
		Config.extra_moves = extraMoves;
		CubesController.Instance.animalsOnField = 2;
		GameLevelController.Instance.movesLeft = movesLeft;
		GameLevelController.Instance.movesCounter.Init();
		return GameLevelController.Instance.movesCounter;
	}

	[Fact]
	public void CountedMoveLowersMovesAndLabelAndPromptsWhenFewAreLeft()
	{
		MovesCounterManager counter = LoadLevel(4, 5);
		Assert.Equal("4", counter.label.text);
		Assert.False(counter.movesPrompt.gameObject.activeSelf);

		counter.MinusMove();

		Assert.Equal(3, GameLevelController.Instance.movesLeft);
		Assert.Equal("3", counter.label.text);
		Assert.True(counter.movesPrompt.gameObject.activeSelf);
	}

	[Fact]
	public void OutOfMovesOffersExtraMoves()
	{
		MovesCounterManager counter = LoadLevel(1, 5);

		counter.MinusMove();
		counter.CheckMovesLeft();

		Assert.Equal(0, GameLevelController.Instance.movesLeft);
		Assert.False(counter.movesPrompt.gameObject.activeSelf);
		Assert.True(DialogsController.Instance.IsDialogOpened("BuyMovesDialog(Clone)"));
		Assert.Equal(string.Empty, GameController.Instance.levelFinishedStatus);
	}

	[Fact]
	public void OutOfMovesWithNoExtraMovesOnSaleEndsTheLevelAsLost()
	{
		MovesCounterManager counter = LoadLevel(0, 0);

		counter.CheckMovesLeft();

		// No stars earned: FinishLevel records a failed level.
		Assert.Equal("fail", GameController.Instance.levelFinishedStatus);
		Assert.Equal(0, DialogsController.Instance.OpenedDialogs);
	}
}
