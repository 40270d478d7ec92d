namespace Amf
{
	using System.Collections.Generic;

	/// <summary>
	/// An AMF0 anonymous object. A missing member reads as null.
	/// </summary>
	public class AmfObject
	{
		internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				object value;
				return Properties.TryGetValue(key, out value) ? value : null;
			}
		}
	}
}
