namespace Amf
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Reads AMF0 values and the big-endian fields of the packet envelope.
	/// </summary>
	public class AmfReader
	{
		readonly Stream stream;

		public AmfReader(Stream stream)
		{
			this.stream = stream;
		}

		public ushort ReadUInt16()
		{
			byte[] b = stream.Read(2);
			return (ushort)(b[0] << 8 | b[1]);
		}

		public uint ReadUInt32()
		{
			byte[] b = stream.Read(4);
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		public bool ReadBoolean()
		{
			return stream.ReadByteOrThrow() != 0;
		}

		/// <summary>
		/// A string with a 16-bit length and no type marker, as in envelope names and object keys.
		/// </summary>
		public string ReadUtf()
		{
			return Encoding.UTF8.GetString(stream.Read(ReadUInt16()));
		}

		/// <summary>
		/// Numbers give a Double, objects an AmfObject, ECMA arrays a Dictionary and strict arrays
		/// a List. After the Amf3Data switch the AMF3 value comes back in an Amf3Wrapper; each
		/// switch starts with empty AMF3 reference tables.
		/// </summary>
		public object ReadValue()
		{
			var code = (AmfTypeCode)stream.ReadByteOrThrow();
			switch (code)
			{
				case AmfTypeCode.Number:
					byte[] bytes = stream.Read(8);
					if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
					return BitConverter.ToDouble(bytes, 0);
				case AmfTypeCode.Boolean: return ReadBoolean();
				case AmfTypeCode.String: return ReadUtf();
				case AmfTypeCode.Null:
				case AmfTypeCode.Undefined: return null;
				case AmfTypeCode.Object:
					var obj = new AmfObject();
					ReadProperties(obj.Properties);
					return obj;
				case AmfTypeCode.MixedArray:
					ReadUInt32(); // The count is only a hint; the end marker closes the array.
					var map = new Dictionary<string, object>();
					ReadProperties(map);
					return map;
				case AmfTypeCode.Array:
					var list = new List<object>();
					for (uint n = ReadUInt32(); n > 0; n--)
						list.Add(ReadValue());
					return list;
				case AmfTypeCode.Amf3Data: return new Amf3Wrapper(new Amf3Reader(stream).ReadValue());
				default: throw new NotSupportedException("AMF0 type " + code + " is not supported.");
			}
		}

		/// <summary>
		/// Key/value pairs up to an empty key followed by the EndOfObject marker.
		/// </summary>
		void ReadProperties(Dictionary<string, object> properties)
		{
			for (string key = ReadUtf(); key != ""; key = ReadUtf())
				properties[key] = ReadValue();
			if ((AmfTypeCode)stream.ReadByteOrThrow() != AmfTypeCode.EndOfObject)
				throw new InvalidDataException("AMF0 object end marker missing.");
		}
	}
}
