// Stand-in for the engine (Unity): Resources (reads the files shipped in the output Resources folder), TextAsset, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		internal TextAsset(byte[] b) { _bytes = b; }
		public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
		public byte[] bytes => _bytes;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();
		static readonly string[] _textExt = { ".txt", ".json", ".xml", ".bytes", ".csv" };
		internal static void ClearCache() => _cache.Clear();
		// A test stands in for an asset shipped under Resources/ (a prefab) until the next EngineLoop.Reset.
		public static void Provide(string path, Object asset) => _cache[(path, asset.GetType())] = _cache[(path, typeof(Object))] = asset;
		public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (_cache.TryGetValue((path, type), out var o) && o) return o;
			o = Read(path, type);
			if (o != null) { o.name = Path.GetFileName(path); _cache[(path, type)] = o; }
			return o;
		}
		static Object Read(string path, Type type)
		{
			var f = Path.Combine(Root, path);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(f + ".json"))
			{
				var so = (ScriptableObject)Activator.CreateInstance(type, true);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(f + ".json"), so);
				EngineLoop.Call(so, "Awake", null);
				EngineLoop.Call(so, "OnEnable", null);
				return so;
			}
			// Only ScriptableObjects from a .json file and TextAssets from the listed extensions
			// are read here. Other types, such as a prefab not given through Provide, come back
			// null, whereas Unity loads any asset type.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			var file = _textExt.Select(e => f + e).FirstOrDefault(File.Exists);
			return file == null ? null : new TextAsset(File.ReadAllBytes(file));
		}
		/// <summary>
		/// Always empty here; Unity returns every asset of type T under the folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object => new T[0];
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineLoop.Objects.SelectMany(g => g._components.OfType<T>().Concat(new[] { g }.OfType<T>()))
			.Concat(_cache.Values.OfType<T>()).Where(x => x).Distinct().ToArray();
		public static void UnloadAsset(Object o) { }
		/// <summary>
		/// Finishes at once here, whereas Unity's unloading runs in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { _done = true };
	}

	public static class JsonUtility
	{
		const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var chain = new List<Type>();
			for (var ty = t; ty != null && ty != typeof(object) && ty != typeof(Object) && ty != typeof(MonoBehaviour) && ty != typeof(ScriptableObject); ty = ty.BaseType) chain.Insert(0, ty);
			return chain.SelectMany(ty => ty.GetFields(F)).Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType));
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Object).IsAssignableFrom(t)) return false;
			return !t.IsAbstract && !t.IsGenericType && (t.IsSerializable || t.IsValueType && t.Namespace == "UnityEngine");
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			// MonoBehaviour and ScriptableObject types are created directly here, whereas Unity
			// refuses them and points to FromJsonOverwrite.
			var o = Activator.CreateInstance(type, true);
			using (var d = JsonDocument.Parse(json)) o = Fill(o, d.RootElement);
			return o;
		}
		public static void FromJsonOverwrite(string json, object target)
		{
			using var d = JsonDocument.Parse(json);
			Fill(target, d.RootElement);
		}
		static object Fill(object o, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object) return o;
			foreach (var f in Fields(o.GetType()))
				if (e.TryGetProperty(f.Name, out var v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
			return o;
		}
		static object Read(JsonElement v, Type t, object cur)
		{
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, (long)v.GetDouble());
			if (t.IsPrimitive) return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble(), t);
			if (t.IsArray || t.IsGenericType)
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); return l;
			}
			return Fill(cur ?? Activator.CreateInstance(t, true), v);
		}

		public static string ToJson(object o) => ToJson(o, false);
		public static string ToJson(object o, bool pretty)
		{
			if (o == null) return "";
			var s = JsonSerializer.Serialize(Write(o));
			return pretty ? JsonSerializer.Serialize(JsonDocument.Parse(s).RootElement, new JsonSerializerOptions { WriteIndented = true }) : s;
		}
		static object Write(object o)
		{
			switch (o)
			{
				case null: return null;
				case string _: case bool _: return o;
				case Enum _: return Convert.ToInt64(o);
				case IList l: return l.Cast<object>().Select(Write).ToList();
			}
			if (o.GetType().IsPrimitive) return o;
			var d = new Dictionary<string, object>();
			foreach (var f in Fields(o.GetType())) d[f.Name] = Write(f.GetValue(o));
			return d;
		}
	}
}
