/// <summary>
/// Kinds of animal, with none as the final value for no animal.
/// </summary>
public enum AnimalName {
    lion,
    zebra,
    monkey,
    hippo,
    tiger,
    elephant,
    none
}
