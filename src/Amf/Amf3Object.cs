namespace Amf
{
	using System.Collections.Generic;

	/// <summary>
	/// An AMF3 object, anonymous or typed; only its members are kept. A missing member reads as
	/// null, as an absent key does in Amf3Array.
	/// </summary>
	public class Amf3Object
	{
		internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				object value;
				return Properties.TryGetValue(key, out value) ? value : null;
			}
			set { Properties[key] = value; }
		}
	}
}
