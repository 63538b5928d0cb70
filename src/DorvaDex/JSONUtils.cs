/*
 * Lenient readers for JSONObject values. Each helper accepts a null node or a missing key and
 * returns the caller's default. Num is the shared conversion, and Items lets the list readers take
 * an array, an object's members or a single scalar.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DorvaDex.Data
{
	public static class JSONUtils
	{
		static JSONObject F(JSONObject o, string key) { return o == null ? null : o.GetField(key); }

		/// <summary>
		/// bool.TryParse is tried first, so "true" gives 1. "3.5" gives 3.5, and "abc" fails with d
		/// left at 0.
		/// </summary>
		static bool Num(JSONObject o, out double d)
		{
			d = 0;
			if (o == null) return false;
			switch (o.type)
			{
				case JSONObject.Type.NUMBER: d = o.n; return true;
				case JSONObject.Type.BOOL: d = o.b ? 1 : 0; return true;
				case JSONObject.Type.STRING:
					bool v;
					if (bool.TryParse(o.str, out v)) { d = v ? 1 : 0; return true; }
					return double.TryParse(o.str, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			}
			return false;
		}

		/// <summary>
		/// A scalar becomes a one-item list, so 5 reads as [5]. For an object, its member nodes are
		/// returned.
		/// </summary>
		static List<JSONObject> Items(JSONObject o)
		{
			if (o == null || o.type == JSONObject.Type.NULL) return new List<JSONObject>();
			return o.type == JSONObject.Type.OBJECT || o.type == JSONObject.Type.ARRAY ? o.list : new List<JSONObject> { o };
		}

		public static int OwnToJSONInt(this JSONObject o, int def = 0) { double d; return Num(o, out d) ? (int)d : def; }
		public static string OwnToJSONString(this JSONObject o, string def = null) { return o == null || o.type == JSONObject.Type.NULL ? def : o.StringValue; }

		public static int ToJSONInt(this JSONObject o, string key, int def = 0) { return F(o, key).OwnToJSONInt(def); }
		/// <summary>
		/// A string is first parsed as an exact long, so large IDs keep every digit. Any other
		/// value goes through a double and is truncated.
		/// </summary>
		public static long ToJSONLong(this JSONObject o, string key, long def = 0)
		{
			var f = F(o, key); long l; double d;
			if (f != null && f.type == JSONObject.Type.STRING && long.TryParse(f.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
			return Num(f, out d) ? (long)d : def;
		}
		public static float ToJSONFloat(this JSONObject o, string key, float def = 0f) { double d; return Num(F(o, key), out d) ? (float)d : def; }
		/// <summary>
		/// Any nonzero value is true, so "2" and 2 both give true.
		/// </summary>
		public static bool ToJSONBool(this JSONObject o, string key, bool def = false) { double d; return Num(F(o, key), out d) ? d != 0 : def; }
		public static string ToJSONString(this JSONObject o, string key, string def = null) { return F(o, key).OwnToJSONString(def); }

		public static List<int> ToJSONIntList(this JSONObject o, string key) { return Items(F(o, key)).Select(c => c.OwnToJSONInt(0)).ToList(); }
		public static List<string> ToJSONStringList(this JSONObject o, string key) { return Items(F(o, key)).Select(c => c.OwnToJSONString()).ToList(); }

		public static List<T> ToJSONList<T>(this JSONObject o, string key) where T : ServiceData, new() { return F(o, key).ToJSONList<T>(); }
		/// <summary>
		/// Each item gets a fresh T that reads it through Map. An object yields one T per member,
		/// and a missing key yields an empty list.
		/// </summary>
		public static List<T> ToJSONList<T>(this JSONObject o) where T : ServiceData, new()
		{
			var result = new List<T>();
			foreach (var c in Items(o)) { var item = new T(); item.Map(c); result.Add(item); }
			return result;
		}
	}
}
