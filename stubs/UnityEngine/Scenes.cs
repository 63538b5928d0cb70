// Stand-in for the engine (Unity): scene loading (scenes have no objects of their own).
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene
	{
		internal string _name; internal int _index;
		public string name => _name;
		public int buildIndex => _index;
	}
	public static class SceneManager
	{
		static Scene _active = new Scene { _name = "", _index = -1 };
		static readonly List<string> _names = new List<string>();
		static readonly List<(string name, AsyncOperation op)> _pending = new List<(string, AsyncOperation)>();
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => _active;
		public static void LoadScene(string name) => LoadSceneAsync(name);
		public static AsyncOperation LoadSceneAsync(string name)
		{
			var op = new AsyncOperation();
			_pending.Add((name, op));
			return op;
		}
		internal static void ResetScenes() { _active = new Scene { _name = "", _index = -1 }; _pending.Clear(); }
		internal static void DoPendingLoad()
		{
			while (_pending.Count > 0)
			{
				var (name, op) = _pending[0];
				_pending.RemoveAt(0);
				if (!_names.Contains(name)) _names.Add(name);
				// The index is the order in which names were first loaded, not a position in the
				// build settings as in Unity.
				_active = new Scene { _name = name, _index = _names.IndexOf(name) };
				EngineLoop.LoadedScenes.Add(name);
				foreach (var g in EngineLoop.Objects.ToArray()) if (g.transform._parent == null && !g._keep) EngineLoop.DestroyNow(g);
				op._done = true;
				EngineLoop.Broadcast("OnLevelWasLoaded", _active._index);
				try { sceneLoaded?.Invoke(_active, LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
