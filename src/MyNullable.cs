/// <summary>
/// Common base of the game's data objects (Friend, FriendScore, Gift, Level, Location).
/// </summary>
public class MyNullable
{
}
