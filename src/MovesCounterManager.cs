using UnityEngine;

/// <summary>
/// The level's moves. Shows GameLevelController.movesLeft on its label, counts a move down, shows
/// the buy-moves prompt while only a few moves are left, and once none are left offers extra moves
/// or ends the level as lost.
/// </summary>
public class MovesCounterManager : MonoBehaviour {
	
	public UILabel label;
	public MovesPromptManager movesPrompt;
	
	/// <summary>
	/// At the level's start: the add-moves booster picked before the level adds its moves.
	/// </summary>
	public void Init() {
		if (GameController.Instance.addMovesBoost) {
			GameLevelController.Instance.movesLeft += Config.extra_moves_booster;
		}
		SetCounter(GameLevelController.Instance.movesLeft);
	}
	
	/// <summary>
	/// Shows the count. The prompt is up from Config.prompt_moves_left moves down to 1; at 0 the
	/// buy-moves dialog takes over.
	/// </summary>
	public void SetCounter(int moves) {
		label.text = moves.ToString();
		
		NGUITools.SetActive(movesPrompt.gameObject, moves > 0 && moves <= Config.prompt_moves_left);
	}
	
	/// <summary>
	/// One counted move. Buying moves adds one more than it gives and calls this to show the new
	/// count.
	/// </summary>
	public void MinusMove() {
		if (GameLevelController.Instance.movesLeft > 0) {
			GameLevelController.Instance.movesLeft--;
		}
		SetCounter(GameLevelController.Instance.movesLeft);
	}
	
	/// <summary>
	/// Runs after the board settles and on a touch with no moves left. Out of moves with animals
	/// still on the field, the player is offered Config.extra_moves in BuyMovesDialog, or, when no
	/// extra moves are on sale, the level ends as lost. Nothing happens while a dialog is open or
	/// once the level has a result.
	/// </summary>
	public void CheckMovesLeft() {
		if (GameLevelController.Instance.movesLeft > 0 || CubesController.Instance.animalsOnField == 0) {
			return;
		}
		
		if (DialogsController.Instance.OpenedDialogs > 0 || !string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus)) {
			return;
		}
		
		if (Config.extra_moves > 0 && GameController.Instance.boosters.ContainsKey("extra_moves")) {
			BuyMovesDialog dialog = DialogsController.Instance.GetDialog("BuyMovesDialog") as BuyMovesDialog;
			DialogsController.Instance.Show(dialog.gameObject, false);
		} else {
			GameLevelController.Instance.paused = true;
			GameLevelController.Instance.FinishLevel(true);
		}
	}
}
