/*
 * Resolves values out of nested AMF data by a sequence of path segments, and supplies an equality
 * comparer based on object identity plus stream helpers for exact-length reads and whole-array
 * writes. The resolver unwraps Amf3Wrapper layers at each step and then dispatches on the
 * container type; any failure along the path surfaces as an exception, which TryResolve turns into
 * a false result.
 */
using System;
using System.Collections.Generic;

using Amf;

namespace Amf
{
	/// <summary>
	/// Equals matches only the very same instance, so two distinct objects with equal contents
	/// count as different keys.
	/// </summary>
	class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
	{
		public bool Equals(T a, T b)
		{
			return ReferenceEquals(a, b);
		}

		public int GetHashCode(T obj)
		{
			return obj.GetHashCode();
		}
	}
}
namespace Amf
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public static class Resolver
	{
		public static bool TryResolve(object root, out object result, params string[] path)
		{
			try
			{
				// Any exception from the walk is caught, including a missing path, an index out of
				// range or an unsupported type, so callers get false instead.
				result = Resolve(root, path);
				return true;
			}
			catch
			{
				result = null;
				return false;
			}
		}

		public static object Resolve(object root, params string[] path)
		{
			// Each segment descends one level from the previous result; for example Resolve(root,
			// "items", "0") looks up "items" and then takes element 0 of that value.
			foreach (string s in path)
				root = Resolve(root, s);
			return root;
		}

		static object Resolve(object root, string path)
		{
			while (root is Amf3Wrapper) root = ((Amf3Wrapper)root).Content;
			if (root == null) throw new ArgumentException("path: Path does not exist.");
			else if (root is Amf3Array) return Resolve((Amf3Array)root, path);
			else if (root is Amf3Object) return Resolve((Amf3Object)root, path);
			else if (root is AmfObject) return Resolve((AmfObject)root, path);
			else if (root is IList) return Resolve((IList)root, path);
			else if (root is IDictionary) return Resolve((IDictionary)root, path);
			else throw new ArgumentException("root: Cannot resolve from type " + root.GetType().FullName);
		}

		static object Resolve(Amf3Array root, string path)
		{
			int index;
			// A numeric segment indexes the dense part and an out-of-range index throws; any other
			// segment is looked up in the associative part, and a missing key yields null.
			if (int.TryParse(path, out index)) return root.DenseArray[index];
			else
			{
				object output;
				return root.AssociativeArray.TryGetValue(path, out output) ? output : null;
			}
		}

		static object Resolve(Amf3Object root, string path) { return root[path]; }
		static object Resolve(AmfObject root, string path) { return root[path]; }

		static object Resolve(IList root, string path)
		{
			int index;
			// A non-numeric segment gives null here rather than throwing.
			if (int.TryParse(path, out index)) return root[index];
			else return null;
		}

		static object Resolve(IDictionary root, string path) { return root[path]; }
	}
}
namespace Amf
{
	using System;
	using System.IO;

	static class StreamExtensions
	{
		internal static byte[] Read(this Stream stream, int len)
		{
			var output = new byte[len];
			stream.ReadFully(output, 0, len);
			return output;
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than asked for, so the loop repeats until length
		/// bytes have arrived; a read of zero means the stream ended early and throws
		/// EndOfStreamException.
		/// </summary>
		internal static void ReadFully(this Stream stream, byte[] buf, int offset, int length)
		{
			if (length == 0) return;
			int count = 0;
			do
			{
				int lastcount = stream.Read(buf, offset + count, length - count);
				if (lastcount <= 0) throw new EndOfStreamException();
				count += lastcount;
			} while (count < length);
		}

		internal static byte ReadByteOrThrow(this Stream stream)
		{
			int i = stream.ReadByte();
			if (i < 0) throw new EndOfStreamException();
			return (byte)i;
		}

		internal static void Write(this Stream stream, byte[] buf)
		{
			stream.Write(buf, 0, buf.Length);
		}
	}
}
