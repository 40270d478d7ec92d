// Stand-in for the Unity engine (UnityEngine): assets (textures, audio clips, materials, shaders, text) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Bilinear }
	public enum TextureWrapMode { Clamp }
	public enum TextureFormat { RGB565 = 7, DXT1 = 10 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	// Holds a size, no pixels: encodes as a blank PNG and reads the size of PNG or JPEG data.
	public class Texture2D : Texture
	{
		internal Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>
		/// Apply does nothing here, since the stub keeps no pixels; Unity uploads the pixels to the
		/// GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var header = new byte[13];
			BigEndian(header, 0, width);
			BigEndian(header, 4, height);
			header[8] = 8;   // bit depth
			header[9] = 6;   // RGBA
			Chunk(png, "IHDR", header);
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 4];   // filter byte 0, transparent pixels
				for (int y = 0; y < height; y++) z.Write(row);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(head);
			s.Write(data);
			s.Write(tail);
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return true;
			}
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker == 0x01 || marker >= 0xD0 && marker <= 0xD7) { i += 2; continue; }
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
				i += 2 + (data[i + 2] << 8 | data[i + 3]);
			}
			return false;
		}
	}

	public class AudioClip : Object
	{
		internal AudioClip() { }
		/// <summary>
		/// The length is fixed at one second for every clip, unlike Unity, which gives the clip's
		/// real duration.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader() { }

		/// <summary>
		/// Any name gives a shader here, cached per name, unlike Unity, which returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}

		internal static void Clear() { found.Clear(); }
	}

	public class Material : Object
	{
		/// <summary>
		/// The shader argument is ignored in this stub, while Unity's Material keeps it as its
		/// shader.
		/// </summary>
		public Material(Shader shader) { }
		public Texture mainTexture { get; set; }
	}

	public class TextAsset : Object
	{
		readonly string content;
		internal TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	// Text files under <app>/Resources/ are text assets; missing art comes back as a blank placeholder.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance;
			if (loaded.TryGetValue(key, out Object o)) return o;
			if (systemTypeInstance == null || systemTypeInstance == typeof(TextAsset)) o = LoadText(path);
			if (o == null) o = Placeholder(path, systemTypeInstance);
			if (o != null) o.name = Path.GetFileName(path);
			return loaded[key] = o;
		}

		static TextAsset LoadText(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
			return file == null ? null : new TextAsset(File.ReadAllText(file));
		}

		static Object Placeholder(string path, Type type)
		{
			string[] parts = path.Split('/');
			if (type == null)
				type = parts.Any(p => p.StartsWith("sound")) ? typeof(AudioClip) : parts.Contains("materials") ? typeof(Material) : typeof(Texture2D);
			if (type == typeof(AudioClip)) return new AudioClip();
			if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(256, 256);
			return null;
		}

		/// <summary>
		/// Only objects from Host.objects and their components are searched, so loaded assets such
		/// as textures or clips never appear, unlike Unity, which also returns loaded assets.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.objects)
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			if (!typeof(Object).IsAssignableFrom(type)) return new Object[0];
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		internal static void Clear()
		{
			loaded.Clear();
			Shader.Clear();
		}
	}
}
