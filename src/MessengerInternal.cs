/*
 * Keeps one delegate per event name, together with the checks around it. A listener must have the
 * same delegate type as the one already stored for that name. A name is dropped once its stored
 * delegate has become null. A broadcast in REQUIRE_LISTENER mode throws when the name has no entry
 * at all.
 */
using System;
using System.Collections.Generic;

public enum MessengerMode { DONT_REQUIRE_LISTENER, REQUIRE_LISTENER }

public delegate void Callback();

namespace _MessengerCallbacks
{
	public delegate void Callback<T>(T arg1);
	public delegate void Callback<T, U>(T arg1, U arg2);
	public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
}

public class BroadcastException : Exception { public BroadcastException(string msg) : base(msg) { } }
public class ListenerException : Exception { public ListenerException(string msg) : base(msg) { } }

public static class MessengerInternal
{
	public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
	public static readonly MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

	static void CheckSignature(string eventType, Delegate listener)
	{
		Delegate d;
		// Compares exact delegate types, so a Callback<string> listener cannot join an event whose
		// stored delegate is a Callback<int>; a null entry accepts any type.
		if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != listener.GetType())
			throw new ListenerException(string.Format("Listener for event {0} has signature {1}, but the event's listeners have {2}", eventType, listener.GetType(), d.GetType()));
	}

	public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
	{
		// The null placeholder already makes the name count as having a listener in
		// OnBroadcasting, and it stays until OnListenerRemoved finds the entry null and drops it.
		if (!eventTable.ContainsKey(eventType)) eventTable.Add(eventType, null);
		CheckSignature(eventType, listenerBeingAdded);
	}

	public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved) { CheckSignature(eventType, listenerBeingRemoved); }

	public static void OnListenerRemoved(string eventType)
	{
		if (eventTable.ContainsKey(eventType) && eventTable[eventType] == null) eventTable.Remove(eventType);
	}

	public static void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
			throw new BroadcastException(string.Format("Broadcasting event {0} but no listener found.", eventType));
	}

	public static BroadcastException CreateBroadcastSignatureException(string eventType)
	{
		return new BroadcastException(string.Format("Broadcasting event {0} with a signature that does not match its listeners.", eventType));
	}
}
