/// <summary>
/// Stage of a level play.
/// </summary>
public enum PlayGameType {
	Start, // - when we sent player to play the level
	FinishSuccess, // - when player won the level
	FinishFailure // when player lose the level and can't continue playing
}
