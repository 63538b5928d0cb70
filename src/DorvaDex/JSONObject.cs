/*
 * A mutable JSON tree built on System.Text.Json. Parsing copies a JsonDocument into nested nodes,
 * and ToString writes compact JSON back out. Objects and arrays both keep their children in list,
 * with object members tagged by Key, so member order and duplicate keys survive and lookups take
 * the first match.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace DorvaDex.Data
{
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		public Type type;
		public List<JSONObject> list = new List<JSONObject>();
		public string Key;
		public string str;
		public double n;
		public bool b;

		public JSONObject(Type t = Type.OBJECT) { type = t; }

		public JSONObject(string text)
		{
			// Null or empty text, like any JsonException, leaves a NULL node with no children
			// instead of throwing.
			try { using (var d = JsonDocument.Parse(text ?? "")) Load(d.RootElement); }
			catch (JsonException) { type = Type.NULL; list.Clear(); }
		}

		JSONObject(JsonElement e) { Load(e); }

		/// <summary>
		/// Every number is stored as a double. Repeated object keys are all appended.
		/// </summary>
		void Load(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: type = Type.OBJECT; foreach (var p in e.EnumerateObject()) AddField(p.Name, new JSONObject(p.Value)); break;
				case JsonValueKind.Array: type = Type.ARRAY; foreach (var v in e.EnumerateArray()) list.Add(new JSONObject(v)); break;
				case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
				case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
				case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
				default: type = Type.NULL; break;
			}
		}

		public List<string> keys { get { return type == Type.OBJECT ? list.Select(c => c.Key).ToList() : new List<string>(); } }
		public int Count { get { return list.Count; } }
		public int numChildren { get { return list.Count; } }
		public JSONObject this[string name] { get { return GetField(name); } }

		public bool HasField(string name) { return GetField(name) != null; }
		public JSONObject GetField(string name) { return type == Type.OBJECT ? list.Find(c => c.Key == name) : null; }
		public bool TryGetField(string name, out JSONObject field) { field = GetField(name); return field != null; }

		/// <summary>
		/// Turns a NULL node into an object and stores a null value as a NULL child. It appends
		/// without checking for an existing key. It writes value's Key, so a node that is also held
		/// elsewhere gets renamed there too.
		/// </summary>
		public void AddField(string name, JSONObject value)
		{
			if (type == Type.NULL) type = Type.OBJECT;
			value = value ?? new JSONObject(Type.NULL);
			value.Key = name;
			list.Add(value);
		}

		/// <summary>
		/// Replaces the first child with that key in its current position. If no child matches,
		/// including on any node that is not an object, the value is appended through AddField.
		/// </summary>
		public void SetField(string name, JSONObject value)
		{
			int i = type == Type.OBJECT ? list.FindIndex(c => c.Key == name) : -1;
			if (i < 0) { AddField(name, value); return; }
			list[i] = value = value ?? new JSONObject(Type.NULL);
			value.Key = name;
		}

		/// <summary>
		/// Goes through OwnToJSONInt: numbers are truncated toward zero (2.9 gives 2), bools give 1
		/// or 0, and other kinds give 0.
		/// </summary>
		public int IntValue { get { return this.OwnToJSONInt(0); } }
		public string StringValue { get { return type == Type.STRING ? str : ToString(); } }
		public string baseString { get { return StringValue; } }
		/// <summary>
		/// Keyless children such as array items are skipped, and a repeated key keeps its last
		/// value.
		/// </summary>
		public Dictionary<string, string> ToDictionary() { var d = new Dictionary<string, string>(); foreach (var c in list) if (c.Key != null) d[c.Key] = c.StringValue; return d; }

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		static string Quote(string s) { return "\"" + JsonEncodedText.Encode(s ?? "") + "\""; }

		/// <summary>
		/// The "R" format with the invariant culture always writes a dot as the decimal separator
		/// and reads back to the same double.
		/// </summary>
		void Write(StringBuilder sb)
		{
			switch (type)
			{
				case Type.STRING: sb.Append(Quote(str)); break;
				case Type.NUMBER: sb.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
				case Type.BOOL: sb.Append(b ? "true" : "false"); break;
				case Type.OBJECT:
				case Type.ARRAY:
					sb.Append(type == Type.OBJECT ? '{' : '[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						if (type == Type.OBJECT) sb.Append(Quote(list[i].Key)).Append(':');
						list[i].Write(sb);
					}
					sb.Append(type == Type.OBJECT ? '}' : ']');
					break;
				default: sb.Append("null"); break;
			}
		}

		// Truth operators rather than an implicit bool, so a JSONObject argument never binds to a bool overload.
		public static bool operator true(JSONObject o) { return (object)o != null; }
		public static bool operator false(JSONObject o) { return (object)o == null; }
		public static bool operator !(JSONObject o) { return (object)o == null; }
	}
}
