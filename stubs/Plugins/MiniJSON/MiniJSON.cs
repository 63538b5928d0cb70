// Stand-in for MiniJSON: jsonDecode into Hashtable/ArrayList/double/string/bool/null (null on bad JSON).
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	public static object jsonDecode(string json)
	{
		try { using var doc = JsonDocument.Parse(json); return Convert(doc.RootElement); }
		catch (JsonException) { return null; }
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object: var h = new Hashtable(); foreach (var p in e.EnumerateObject()) h[p.Name] = Convert(p.Value); return h;
			case JsonValueKind.Array: var a = new ArrayList(); foreach (var v in e.EnumerateArray()) a.Add(Convert(v)); return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
