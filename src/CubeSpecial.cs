/// <summary>
/// Special cube kinds; the values skip 3, so colorbomb is 4 and the members after it are 5, 6 and
/// 7.
/// </summary>
public enum CubeSpecial {
    none,
    ice,
    net,
    colorbomb = 4,
    radiusbomb,
    starbomb,
    definitelybonus
}
