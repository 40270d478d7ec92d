namespace Amf
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// One remoting call "service.method" in an AMF0 packet (version 3) with the global headers
	/// and a single body. The reply body's target ends in "/onResult" on success.
	/// </summary>
	public class AMFRequest : IRequest
	{
		class Header
		{
			public string Name;
			public bool MustUnderstand;
			public object Value;
		}

		static readonly List<Header> globalHeaders = new List<Header>();
		static int lastResponseId;

		readonly string target;
		readonly Amf3Array args;

		public event OnResponseDelegate successHandler;
		public event OnResponseDelegate failHandler;

		public AMFRequest(string service, string method, Amf3Array args)
		{
			target = service + "." + method;
			this.args = args;
		}

		/// <summary>
		/// Sent with every request built from now on; a header of the same name is replaced.
		/// </summary>
		public static void addGlobalHeader(string name, bool mustUnderstand, object value)
		{
			globalHeaders.RemoveAll(h => h.Name == name);
			globalHeaders.Add(new Header { Name = name, MustUnderstand = mustUnderstand, Value = value });
		}

		public string prepareURL()
		{
			return "";
		}

		/// <summary>
		/// Built when sent, so arguments added after construction go out. The body value is the
		/// switch to AMF3 and one AMF3 array whose dense part is the argument list.
		/// </summary>
		public byte[] parsePostData()
		{
			var stream = new MemoryStream();
			var writer = new AmfWriter(stream);
			writer.WriteUInt16(3);
			writer.WriteUInt16((ushort)globalHeaders.Count);
			foreach (Header header in globalHeaders)
			{
				writer.WriteUtf(header.Name);
				writer.WriteBoolean(header.MustUnderstand);
				WriteMessageValue(stream, header.Value);
			}
			writer.WriteUInt16(1);
			writer.WriteUtf(target);
			writer.WriteUtf("/" + ++lastResponseId);
			WriteMessageValue(stream, args.DenseArray);
			return stream.ToArray();
		}

		/// <summary>
		/// The value preceded by its exact length.
		/// </summary>
		static void WriteMessageValue(Stream stream, object value)
		{
			var buffer = new MemoryStream();
			new AmfWriter(buffer).WriteValue(value);
			new AmfWriter(stream).WriteUInt32((uint)buffer.Length);
			buffer.WriteTo(stream);
		}

		/// <summary>
		/// Headers in the reply are skipped. A reply that cannot be decoded fails like an error.
		/// </summary>
		public void parseResponse(byte[] data, string error)
		{
			if (error != null)
			{
				if (failHandler != null) failHandler(error);
				return;
			}
			string replyTarget;
			AMFResponse response;
			try
			{
				var reader = new AmfReader(new MemoryStream(data));
				reader.ReadUInt16();
				for (int n = reader.ReadUInt16(); n > 0; n--)
				{
					reader.ReadUtf();
					reader.ReadBoolean();
					reader.ReadUInt32();
					reader.ReadValue();
				}
				if (reader.ReadUInt16() == 0) throw new InvalidDataException("The reply has no body.");
				replyTarget = reader.ReadUtf();
				reader.ReadUtf();
				reader.ReadUInt32();
				object value = reader.ReadValue();
				response = new AMFResponse(value as Amf3Wrapper ?? new Amf3Wrapper(value));
			}
			catch (Exception e)
			{
				if (failHandler != null) failHandler(e.Message);
				return;
			}
			if (replyTarget.EndsWith("/onResult"))
			{
				if (successHandler != null) successHandler(response);
			}
			else if (failHandler != null) failHandler(response);
		}
	}
}
