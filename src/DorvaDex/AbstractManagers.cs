using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Data;

namespace DorvaDex
{
	// Registry base: starts the managers group by group and hands every reply to all of them.
	public class AbstractManagers : MonoBehaviour
	{
		protected static List<IManager[]> _groups = new List<IManager[]>();
		static int _startedGroups;
		static bool _ready;

		public static bool IsReady { get { return _ready; } }
		public static DataManager Data { get; protected set; }
		public static TimeManager GameTime { get; protected set; }
		public static WWWManager WWW { get; protected set; }

		// PreInit on all, then each group's Startup once the previous group is Started.
		protected IEnumerator StartManagers()
		{
			foreach (IManager[] group in _groups) foreach (IManager m in group) m.PreInit();
			foreach (IManager[] group in _groups)
			{
				_startedGroups++;
				foreach (IManager m in group) m.Startup();
				while (System.Array.Exists(group, m => m.Status != TManagerStatus.Started)) yield return null;
			}
			_ready = true;
			Messenger.Broadcast("MANAGERS_BECAME_READY");
		}

		public static void DispatchAPIResponse(JSONObject json)
		{
			foreach (IManager[] group in _groups) foreach (IManager m in group) m.OnAPIResponse(json);
		}

		public static void ForceShutdown()
		{
			ShutdownAll();
			Messenger.Broadcast("MANAGERS_SHUTDOWN");
		}

		// Only managers whose Startup ran are shut down; the next start begins from scratch.
		protected static void ShutdownAll()
		{
			for (int i = 0; i < _startedGroups; i++) foreach (IManager m in _groups[i]) m.Shutdown();
			_startedGroups = 0;
			_ready = false;
		}
	}
}
