// Stand-in for the engine (Unity): coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float _s; public WaitForSeconds(float seconds) { _s = seconds; } }
	public sealed class WaitUntil : IEnumerator
	{
		readonly Func<bool> _f;
		public WaitUntil(Func<bool> predicate) { _f = predicate; }
		public object Current => null;
		public bool MoveNext() => !_f();
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		public bool isDone => _done;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Root;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool Done;
		object _wait; int _frame, _eofFrame; float _until;
		internal Coroutine(MonoBehaviour owner, IEnumerator e) { Owner = owner; Root = e; _stack.Push(e); EngineLoop.Coroutines.Add(this); }
		internal void Stop() { Done = true; Owner._coroutines.Remove(this); }
		internal bool Ready(bool eof)
		{
			switch (_wait)
			{
				case WaitForEndOfFrame _: return eof && Time.frameCount >= _eofFrame;
				case Coroutine c: return c.Done;
				case WaitForSeconds _: return !eof && Time.frameCount > _frame && Time.time >= _until - 1e-4f;
				case AsyncOperation a: return !eof && a.isDone;
				case WWW w: return !eof && w.isDone;
				default: return !eof && Time.frameCount > _frame;
			}
		}
		internal void Step()
		{
			while (!Done)
			{
				var top = _stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (Done) return;
				if (!moved) { _stack.Pop(); if (_stack.Count == 0) { Stop(); return; } continue; }
				var y = top.Current;
				if (y is IEnumerator n) { _stack.Push(n); continue; }
				_wait = y; _frame = Time.frameCount;
				_eofFrame = EngineLoop.InFrame && !EngineLoop.InEndOfFrame ? _frame : _frame + 1;
				if (y is WaitForSeconds ws) _until = Time.time + ws._s;
				return;
			}
		}
	}
}
