namespace Amf
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Writes the big-endian fields of the packet envelope and its values. Every value goes out in
	/// AMF3 after the Amf3Data switch, with fresh AMF3 reference tables, unless it writes itself.
	/// </summary>
	public class AmfWriter
	{
		readonly Stream stream;

		public AmfWriter(Stream stream)
		{
			this.stream = stream;
		}

		public void WriteUInt16(ushort value)
		{
			stream.Write(new byte[] { (byte)(value >> 8), (byte)value });
		}

		public void WriteUInt32(uint value)
		{
			stream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		public void WriteBoolean(bool value)
		{
			stream.WriteByte((byte)(value ? 1 : 0));
		}

		/// <summary>
		/// A string with a 16-bit length and no type marker, as in envelope names.
		/// </summary>
		public void WriteUtf(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			WriteUInt16((ushort)bytes.Length);
			stream.Write(bytes);
		}

		public void WriteValue(object value)
		{
			if (value is IAmfSerializable) ((IAmfSerializable)value).Serialize(this);
			else
			{
				stream.WriteByte((byte)AmfTypeCode.Amf3Data);
				new Amf3Writer(stream).WriteValue(value);
			}
		}
	}
}
