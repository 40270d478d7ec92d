// Replacement for the outside JSONObject script (global namespace): a JSON tree that parses and prints
// JSON, with the members src calls (type, str, n, b, list, keys, indexers, HasField, GetField, Add, AddField, print).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public string str;
	public float n;
	public bool b;
	// Array items, or object values (parallel to keys).
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();

	public JSONObject(Type t)
	{
		type = t;
	}

	// Parses JSON text; empty or malformed text gives a NULL node.
	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				Fill(doc.RootElement);
		}
		catch (JsonException)
		{
			type = Type.NULL;
			list.Clear();
			keys.Clear();
		}
	}

	private JSONObject()
	{
	}

	private void Fill(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(FromElement(p.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(FromElement(item));
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = (float)e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.ValueKind == JsonValueKind.True;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	private static JSONObject FromElement(JsonElement e)
	{
		JSONObject o = new JSONObject();
		o.Fill(e);
		return o;
	}

	public JSONObject this[int index]
	{
		get { return index >= 0 && index < list.Count ? list[index] : null; }
	}

	// The value of a field of an OBJECT, null when missing.
	public JSONObject this[string index]
	{
		get { return GetField(index); }
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT)
			return null;
		int i = keys.IndexOf(name);
		return i >= 0 ? list[i] : null;
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.Contains(name);
	}

	// Appends an item to an ARRAY.
	public void Add(JSONObject obj)
	{
		// Unlike the public JSONObject, which makes a non-ARRAY node an ARRAY before appending,
		// this stub keeps the node's type.
		list.Add(obj);
	}

	// Appends a number to an ARRAY.
	public void AddField(int val)
	{
		JSONObject o = new JSONObject(Type.NUMBER);
		o.n = val;
		list.Add(o);
	}

	public void AddField(string name, string val)
	{
		JSONObject o = new JSONObject(Type.STRING);
		o.str = val;
		AddField(name, o);
	}

	public void AddField(string name, int val)
	{
		JSONObject o = new JSONObject(Type.NUMBER);
		o.n = val;
		AddField(name, o);
	}

	public void AddField(string name, bool val)
	{
		JSONObject o = new JSONObject(Type.BOOL);
		o.b = val;
		AddField(name, o);
	}

	/// <summary>
	/// This stub only appends the name and value: unlike the public JSONObject, it does not turn a
	/// node of another type into an OBJECT and it also adds a null value, so a field added to a
	/// NULL node is left out when printed.
	/// </summary>
	public void AddField(string name, JSONObject obj)
	{
		keys.Add(name);
		list.Add(obj);
	}

	// Compact JSON text of this node.
	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	private void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING:
				PrintString(sb, str);
				break;
			case Type.NUMBER:
				if (n == (float)System.Math.Round(n) && System.Math.Abs(n) < 1e15f)
					sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
				else
					sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					PrintString(sb, keys[i]);
					sb.Append(':');
					PrintItem(sb, list[i]);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					PrintItem(sb, list[i]);
				}
				sb.Append(']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	private static void PrintItem(StringBuilder sb, JSONObject item)
	{
		if (item == null)
			sb.Append("null");
		else
			item.Print(sb);
	}

	private static void PrintString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? "")
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
