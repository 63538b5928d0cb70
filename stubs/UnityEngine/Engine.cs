// Stand-in for the engine (Unity): the frame loop the host drives (EngineLoop), lifecycle messages, Time, Debug, Application, SystemInfo, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float Step = 0.1f;
		public static readonly List<string> LoadedScenes = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour Target, string Method, float At)> Invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object o, float at)> _destroys = new List<(Object, float)>();
		internal static bool InFrame, InEndOfFrame;
		internal static int PendingRequests;

		public static void Frame()
		{
			InFrame = true;
			try
			{
				Time.Advance(Step);
				SceneManager.DoPendingLoad();
				var bs = Behaviours.ToArray();
				foreach (var b in bs) if (!b._started && b.isActiveAndEnabled) { b._started = true; Call(b, "Start", null); }
				foreach (var b in bs) if (b._started && b.isActiveAndEnabled) Call(b, "Update", null);
				RunCoroutines(false);
				foreach (var b in Behaviours.ToArray()) if (b._started && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
				foreach (var i in Invokes.ToArray()) if (i.At <= Time.time + 1e-4f) { Invokes.Remove(i); if (i.Target) Call(i.Target, i.Method, null); }
				InEndOfFrame = true;
				RunCoroutines(true);
				foreach (var d in _destroys.ToArray()) if (d.at <= Time.time + 1e-4f) { _destroys.Remove(d); DestroyNow(d.o); }
			}
			finally { InFrame = InEndOfFrame = false; }
			if (PendingRequests > 0) System.Threading.Thread.Sleep(1);
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		public static void Reset()
		{
			foreach (var g in Objects.ToArray()) if (g.transform._parent == null) DestroyNow(g);
			Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Invokes.Clear(); _destroys.Clear();
			LoadedScenes.Clear(); OpenedUrls.Clear(); QuitRequested = false; Time.timeScale = 1; Debug.ExceptionCount = Debug.ErrorCount = 0;
			SceneManager.ResetScenes(); Resources.ClearCache(); Social.Active = null;
		}

		public static void Broadcast(string message, params object[] args)
		{
			foreach (var b in Behaviours.ToArray()) if (b.isActiveAndEnabled) Call(b, message, args);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in Coroutines.ToArray())
			{
				if (c.Done) continue;
				if (!c.Owner || !c.Owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
				if (c.Ready(endOfFrame)) c.Step();
			}
			Coroutines.RemoveAll(c => c.Done);
		}

		internal static void ScheduleDestroy(Object o, float at)
		{
			if (at <= Time.time && !InFrame && o is not GameObject && o is not Component) DestroyNow(o);
			else _destroys.Add((o, at));
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			switch (o)
			{
				case GameObject g:
					foreach (var ch in g.transform._children.ToArray()) DestroyNow(ch.gameObject);
					foreach (var c in g._components.ToArray()) if (c is not Transform) DestroyNow(c);
					g.transform._parent?._children.Remove(g.transform);
					g.transform._parent = null;
					g.transform._destroyed = g._destroyed = true;
					Objects.Remove(g);
					break;
				case Transform: Debug.LogError("Destroying the transform component is not permitted."); break;
				case Component c:
					if (c is MonoBehaviour m)
					{
						Deactivate(m);
						if (m._awake) Call(m, "OnDestroy", null);
						Behaviours.Remove(m);
						Invokes.RemoveAll(i => i.Target == (object)m);
					}
					c._destroyed = true;
					c._gameObject?._components.Remove(c);
					break;
				default: o._destroyed = true; break;
			}
		}

		internal static void Activate(MonoBehaviour m)
		{
			if (!m._awake) { m._awake = true; Call(m, "Awake", null); }
			if (m.enabled && !m._onEnabled && !m._destroyed && m.gameObject.activeInHierarchy) { m._onEnabled = true; Call(m, "OnEnable", null); }
		}
		internal static void Deactivate(MonoBehaviour m)
		{
			if (m._onEnabled) { m._onEnabled = false; Call(m, "OnDisable", null); }
			foreach (var c in m._coroutines.ToArray()) c.Stop();
		}
		internal static void Propagate(GameObject g, bool on)
		{
			foreach (var m in g._components.OfType<MonoBehaviour>().ToArray())
			{
				if (g.activeInHierarchy != on || m._destroyed) continue;
				if (on) Activate(m); else Deactivate(m);
			}
			foreach (var ch in g.transform._children.ToArray()) if (ch.gameObject.activeSelf) Propagate(ch.gameObject, on);
		}
		internal static void EnabledChanged(MonoBehaviour m)
		{
			if (!m._awake || m._destroyed || !m.gameObject.activeInHierarchy) return;
			if (m.enabled && !m._onEnabled) { m._onEnabled = true; Call(m, "OnEnable", null); }
			else if (!m.enabled && m._onEnabled) { m._onEnabled = false; Call(m, "OnDisable", null); }
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
		static MethodInfo Find(Type t, string name, int argc)
		{
			if (_methods.TryGetValue((t, name, argc), out var m)) return m;
			for (var ty = t; m == null && ty != null && ty != typeof(MonoBehaviour) && ty != typeof(ScriptableObject); ty = ty.BaseType)
				m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length == argc ? 0 : x.GetParameters().Length == 0 ? 1 : 2).FirstOrDefault();
			return _methods[(t, name, argc)] = m;
		}
		internal static bool Call(Object target, string name, object[] args)
		{
			var m = Find(target.GetType(), name, args?.Length ?? 0);
			if (m == null) return false;
			var ps = m.GetParameters();
			var a = ps.Length == 0 ? null : ps.Select((p, i) => args != null && i < args.Length ? args[i] : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
			try
			{
				if (m.Invoke(target, a) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// Each frame adds the fixed EngineLoop step, so with the default 0.1 and timeScale 1, ten
		/// frames bring time to 1. realtimeSinceStartup also counts these steps, not the wall clock
		/// as in Unity.
		/// </summary>
		internal static void Advance(float step)
		{
			frameCount++;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale; time += deltaTime;
		}
	}

	public static class Debug
	{
		public static int ExceptionCount;
		public static int ErrorCount;
		public static bool isDebugBuild => true;
		public static void Log(object m) => Console.WriteLine(m);
		public static void Log(object m, Object context) => Log(m);
		public static void LogWarning(object m) => Console.WriteLine("Warning: " + m);
		public static void LogWarning(object m, Object context) => LogWarning(m);
		public static void LogError(object m) { ErrorCount++; Console.WriteLine("Error: " + m); }
		public static void LogError(object m, Object context) => LogError(m);
		/// <summary>
		/// Writes the whole exception on one console line with its newlines removed and adds to
		/// ExceptionCount; Unity sends it to its log instead.
		/// </summary>
		public static void LogException(Exception e) { ExceptionCount++; Console.WriteLine("Exception: " + e.ToString().Replace('\n', ' ').Replace("\r", "")); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public static class Application
	{
		static readonly string _data = Path.Combine(Path.GetTempPath(), "engine-standin");
		/// <summary>
		/// Always Android in this stub, and isEditor is always false, whereas Unity reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isWebPlayer => false;
		public static string unityVersion => "5.6.0f3";
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// A folder under the system temp path, created on every read, whereas Unity gives a
		/// per-app data folder chosen by the platform.
		/// </summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(_data); return _data; } }
		public static int targetFrameRate { get; set; } = -1;
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		/// <summary>
		/// Only records the URL in EngineLoop.OpenedUrls, whereas Unity hands it to the system to
		/// open.
		/// </summary>
		public static void OpenURL(string url) => EngineLoop.OpenedUrls.Add(url);
		/// <summary>
		/// Only sets QuitRequested and sends OnApplicationQuit to active behaviours, so the process
		/// keeps running, unlike a Unity player build, which shuts down.
		/// </summary>
		public static void Quit() { EngineLoop.QuitRequested = true; EngineLoop.Broadcast("OnApplicationQuit"); }
	}

	/// <summary>
	/// Fixed values in this stub, unlike Unity, which reports the real device.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceModel => "StandIn Device";
		public static string operatingSystem => "Android OS 8.0.0 / API-26";
		public static int systemMemorySize => 2048;
		public static int graphicsMemorySize => 512;
		public static string graphicsDeviceName => "StandIn GPU";
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this process's memory and Save does nothing, so nothing survives a
		/// restart, whereas Unity writes them to disk.
		/// </summary>
		static readonly Dictionary<string, object> _v = new Dictionary<string, object>();
		public static void SetInt(string k, int v) => _v[k] = v;
		public static void SetFloat(string k, float v) => _v[k] = v;
		public static void SetString(string k, string v) => _v[k] = v;
		public static int GetInt(string k) => GetInt(k, 0);
		public static int GetInt(string k, int d) => _v.TryGetValue(k, out var v) && v is int i ? i : d;
		public static float GetFloat(string k) => GetFloat(k, 0);
		public static float GetFloat(string k, float d) => _v.TryGetValue(k, out var v) && v is float f ? f : d;
		public static string GetString(string k) => GetString(k, "");
		public static string GetString(string k, string d) => _v.TryGetValue(k, out var v) && v is string s ? s : d;
		public static bool HasKey(string k) => _v.ContainsKey(k);
		public static void DeleteKey(string k) => _v.Remove(k);
		public static void DeleteAll() => _v.Clear();
		public static void Save() { }
	}
}
