/// <summary>
/// One booster kind from the server's list, kept by name in GameController.boosters. userCount is
/// how many the player holds.
/// </summary>
public class Booster
{
	public int id;
	public string name;
	public int coinsPrice;
	public int cashPrice;
	public int level;
	public bool canBeGift;
	public int userCount;
}
