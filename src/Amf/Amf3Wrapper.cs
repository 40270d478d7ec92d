namespace Amf
{
	/// <summary>
	/// A value that travels in AMF3 inside an AMF0 stream, after the Amf3Data switch.
	/// </summary>
	public class Amf3Wrapper
	{
		public readonly object Content;

		public Amf3Wrapper(object content)
		{
			Content = content;
		}
	}
}
