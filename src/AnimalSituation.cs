/// <summary>
/// Five animal situation values; idle is zero and so is the default.
/// </summary>
public enum AnimalSituation {
    idle,
    zzz,
    run,
    rush,
    parachute
}
