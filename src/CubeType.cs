/// <summary>
/// Cube kinds; empty is zero, so an unset CubeType reads as empty.
/// </summary>
public enum CubeType {
	empty,
    color,
    animal,
    bomb
}
