namespace Amf
{
	/// <summary>
	/// The decoded value of a reply body, always inside a wrapper.
	/// </summary>
	public class AMFResponse
	{
		public Amf3Wrapper body;

		public AMFResponse(Amf3Wrapper body)
		{
			this.body = body;
		}
	}
}
