namespace Amf
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Reads AMF3 values. Strings, complex values (objects, arrays, dates, byte arrays) and object
	/// traits each have their own reference table, numbered in the order they are first read.
	/// </summary>
	public class Amf3Reader
	{
		readonly Stream stream;
		readonly List<string> strings = new List<string>();
		readonly List<object> objects = new List<object>();
		readonly List<Trait> traits = new List<Trait>();

		class Trait
		{
			public bool Dynamic;
			public string[] Members;
		}

		public Amf3Reader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Undefined and null give null, integers an Int32, numbers a Double, dates a UTC DateTime
		/// and byte arrays a byte[].
		/// </summary>
		public object ReadValue()
		{
			var code = (Amf3TypeCode)stream.ReadByteOrThrow();
			switch (code)
			{
				case Amf3TypeCode.Undefined:
				case Amf3TypeCode.Null: return null;
				case Amf3TypeCode.False: return false;
				case Amf3TypeCode.True: return true;
				case Amf3TypeCode.Integer:
					// The 29 bits are signed: bit 28 is the sign.
					int i = ReadU29();
					return (i & 0x10000000) != 0 ? i - 0x20000000 : i;
				case Amf3TypeCode.Number: return ReadDouble();
				case Amf3TypeCode.String: return ReadString();
				case Amf3TypeCode.Date: return ReadDate();
				case Amf3TypeCode.Array: return ReadArray();
				case Amf3TypeCode.Object: return ReadObject();
				case Amf3TypeCode.ByteArray: return ReadByteArray();
				default: throw new NotSupportedException("AMF3 type " + code + " is not supported.");
			}
		}

		int ReadU29()
		{
			int value = 0;
			for (int n = 0; n < 3; n++)
			{
				byte b = stream.ReadByteOrThrow();
				value = (value << 7) | (b & 0x7F);
				if ((b & 0x80) == 0) return value;
			}
			// The fourth byte carries a full 8 bits.
			return (value << 8) | stream.ReadByteOrThrow();
		}

		double ReadDouble()
		{
			byte[] bytes = stream.Read(8);
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
			return BitConverter.ToDouble(bytes, 0);
		}

		/// <summary>
		/// Also reads member names and class names, which have no type marker. The empty string
		/// is never put in the table.
		/// </summary>
		string ReadString()
		{
			int header = ReadU29();
			if ((header & 1) == 0) return strings[header >> 1];
			int length = header >> 1;
			if (length == 0) return "";
			string s = Encoding.UTF8.GetString(stream.Read(length));
			strings.Add(s);
			return s;
		}

		object ReadDate()
		{
			int header = ReadU29();
			if ((header & 1) == 0) return objects[header >> 1];
			object date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ReadDouble());
			objects.Add(date);
			return date;
		}

		object ReadByteArray()
		{
			int header = ReadU29();
			if ((header & 1) == 0) return objects[header >> 1];
			byte[] bytes = stream.Read(header >> 1);
			objects.Add(bytes);
			return bytes;
		}

		/// <summary>
		/// The array enters the table before its elements are read, so elements can refer to it.
		/// </summary>
		object ReadArray()
		{
			int header = ReadU29();
			if ((header & 1) == 0) return objects[header >> 1];
			var array = new Amf3Array();
			objects.Add(array);
			for (string key = ReadString(); key != ""; key = ReadString())
				array.AssociativeArray[key] = ReadValue();
			for (int n = header >> 1; n > 0; n--)
				array.DenseArray.Add(ReadValue());
			return array;
		}

		/// <summary>
		/// Header bits, lowest first: inline object (else a reference), inline traits (else a
		/// trait reference), externalizable, dynamic; the rest is the sealed member count.
		/// </summary>
		object ReadObject()
		{
			int header = ReadU29();
			if ((header & 1) == 0) return objects[header >> 1];
			Trait trait;
			if ((header & 2) == 0) trait = traits[header >> 2];
			else
			{
				if ((header & 4) != 0) throw new NotSupportedException("Externalizable AMF3 objects are not supported.");
				trait = new Trait { Dynamic = (header & 8) != 0, Members = new string[header >> 4] };
				ReadString(); // The class name; the object is read as anonymous.
				for (int n = 0; n < trait.Members.Length; n++)
					trait.Members[n] = ReadString();
				traits.Add(trait);
			}
			var obj = new Amf3Object();
			objects.Add(obj);
			foreach (string member in trait.Members)
				obj[member] = ReadValue();
			if (trait.Dynamic)
				for (string key = ReadString(); key != ""; key = ReadString())
					obj[key] = ReadValue();
			return obj;
		}
	}
}
