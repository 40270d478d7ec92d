/// <summary>
/// Booster kinds; none is zero, so a default Boosters value means no booster.
/// </summary>
public enum Boosters {
	none,
    addmoves,
    colorbomb,
    radiusbomb,
    starbomb,
    antiice,
    scissors,
    boomerang,
    parachute,
    extra_moves,
    extra_moves_ingame
}
