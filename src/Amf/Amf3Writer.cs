namespace Amf
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Writes AMF3 values, referring back to strings, complex values and the anonymous object
	/// trait already written, as Amf3Reader numbers them.
	/// </summary>
	public class Amf3Writer
	{
		readonly Stream stream;
		readonly Dictionary<string, int> strings = new Dictionary<string, int>();
		readonly Dictionary<object, int> objects = new Dictionary<object, int>(new ReferenceEqualityComparer<object>());
		bool anonymousTraitWritten;

		public Amf3Writer(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// An IList other than an Amf3Array goes out as an array with only a dense part; a wrapper
		/// writes its content.
		/// </summary>
		public void WriteValue(object value)
		{
			if (value is Amf3Wrapper) WriteValue(((Amf3Wrapper)value).Content);
			else if (value == null) WriteCode(Amf3TypeCode.Null);
			else if (value is bool) WriteCode((bool)value ? Amf3TypeCode.True : Amf3TypeCode.False);
			else if (value is int) WriteInt((int)value);
			else if (value is double) WriteDouble((double)value);
			else if (value is string)
			{
				WriteCode(Amf3TypeCode.String);
				WriteString((string)value);
			}
			else if (value is IAmf3Serializable) ((IAmf3Serializable)value).Serialize(this);
			else if (value is Amf3Object) WriteObject((Amf3Object)value);
			else if (value is Amf3Array) WriteArray(value, ((Amf3Array)value).DenseArray, ((Amf3Array)value).AssociativeArray);
			else if (value is IList) WriteArray(value, (IList)value, null);
			else throw new NotSupportedException("Cannot write " + value.GetType().FullName + " as AMF3.");
		}

		void WriteCode(Amf3TypeCode code)
		{
			stream.WriteByte((byte)code);
		}

		/// <summary>
		/// Integers outside the signed 29-bit range go out as numbers.
		/// </summary>
		void WriteInt(int value)
		{
			if (value < -0x10000000 || value > 0x0FFFFFFF)
			{
				WriteDouble(value);
				return;
			}
			WriteCode(Amf3TypeCode.Integer);
			WriteU29(value & 0x1FFFFFFF);
		}

		void WriteU29(int value)
		{
			if (value < 0x80) stream.WriteByte((byte)value);
			else if (value < 0x4000)
				stream.Write(new byte[] { (byte)(value >> 7 | 0x80), (byte)(value & 0x7F) });
			else if (value < 0x200000)
				stream.Write(new byte[] { (byte)(value >> 14 | 0x80), (byte)(value >> 7 | 0x80), (byte)(value & 0x7F) });
			else
				stream.Write(new byte[] { (byte)(value >> 22 | 0x80), (byte)(value >> 15 | 0x80), (byte)(value >> 8 | 0x80), (byte)value });
		}

		void WriteDouble(double value)
		{
			WriteCode(Amf3TypeCode.Number);
			byte[] bytes = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
			stream.Write(bytes);
		}

		/// <summary>
		/// Without a type marker, as for keys. The empty string is never referenced.
		/// </summary>
		void WriteString(string value)
		{
			int index;
			if (strings.TryGetValue(value, out index))
			{
				WriteU29(index << 1);
				return;
			}
			if (value != "") strings.Add(value, strings.Count);
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			WriteU29(bytes.Length << 1 | 1);
			stream.Write(bytes);
		}

		/// <summary>
		/// Writes the reference and returns true when the value was written before; otherwise
		/// numbers it.
		/// </summary>
		bool WriteReference(object value)
		{
			int index;
			if (objects.TryGetValue(value, out index))
			{
				WriteU29(index << 1);
				return true;
			}
			objects.Add(value, objects.Count);
			return false;
		}

		void WriteArray(object array, IList dense, Dictionary<string, object> associative)
		{
			WriteCode(Amf3TypeCode.Array);
			if (WriteReference(array)) return;
			WriteU29(dense.Count << 1 | 1);
			if (associative != null)
				foreach (var pair in associative)
				{
					WriteString(pair.Key);
					WriteValue(pair.Value);
				}
			WriteString("");
			foreach (object item in dense)
				WriteValue(item);
		}

		/// <summary>
		/// Always anonymous and dynamic: the first object carries the trait (no class name, no
		/// sealed members), later ones refer to it.
		/// </summary>
		void WriteObject(Amf3Object obj)
		{
			WriteCode(Amf3TypeCode.Object);
			if (WriteReference(obj)) return;
			// 0x01: inline object, trait reference 0. 0x0B: inline object, inline dynamic trait
			// with no sealed members.
			if (anonymousTraitWritten) WriteU29(0x01);
			else
			{
				WriteU29(0x0B);
				WriteString("");
				anonymousTraitWritten = true;
			}
			foreach (var pair in obj.Properties)
			{
				WriteString(pair.Key);
				WriteValue(pair.Value);
			}
			WriteString("");
		}
	}
}
