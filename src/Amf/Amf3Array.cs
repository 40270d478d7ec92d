namespace Amf
{
	using System.Collections.Generic;

	/// <summary>
	/// An AMF3 array: the dense part is indexed from 0, the associative part by string key.
	/// </summary>
	public class Amf3Array
	{
		public readonly List<object> DenseArray = new List<object>();
		public readonly Dictionary<string, object> AssociativeArray = new Dictionary<string, object>();

		public void Add(string key, object value)
		{
			AssociativeArray.Add(key, value);
		}
	}
}
