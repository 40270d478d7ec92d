/// <summary>
/// Four picture size options, with Square as the default zero value.
/// </summary>
public enum PicSize {
	Square,
	Small,
	Normal,
	Large
}
