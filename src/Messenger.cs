/*
 * Event broadcasting keyed by string names, in versions taking zero to three arguments. All four
 * classes share MessengerInternal's event table, so each event name holds one delegate whose type
 * fixes its argument list. AddListener combines handlers into that delegate, RemoveListener
 * removes them, and Broadcast invokes it synchronously. MessengerInternal hooks run around each
 * operation, and a broadcast whose arguments do not match the stored delegate type throws.
 */
using System;
using System.Collections.Generic;

/*
 * 0 Parameter version of the Messenger
 */
public static class Messenger
{
	
	/// <summary>
	/// Aliases the shared table instead of owning one, so one event name refers to a single entry
	/// whichever arity is used.
	/// </summary>
	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

	public static void AddListener(string eventType, Callback handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The right side reads the current entry with the Dictionary indexer, which needs the key
		// to be present. Delegate.Combine treats a null entry as empty, so the first handler
		// becomes the entry on its own, and adding the same handler twice makes it run twice per
		// broadcast.
		eventTable[eventType] = (Callback) Delegate.Combine( (Callback)eventTable[eventType], handler);
	}

	public static void RemoveListener(string eventType, Callback handler) {
		// Unknown event names are ignored. Delegate.Remove drops the last matching occurrence, so
		// one call undoes one AddListener of a handler that was added twice.
		if (eventTable.ContainsKey (eventType)) {
			MessengerInternal.OnListenerRemoving(eventType, handler);
			eventTable[eventType] = (Callback) Delegate.Remove( (Callback)eventTable[eventType], handler);
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	/// <summary>
	/// Uses MessengerInternal.DEFAULT_MODE, and the mode is only passed on to OnBroadcasting.
	/// </summary>
	public static void Broadcast(string eventType) {
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}

	public static void Broadcast(string eventType, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);

		Delegate d;
		// With no entry, nothing happens. An entry of another delegate type, such as one
		// registered through Messenger<T>, throws the signature exception instead of being called.
		if (eventTable.TryGetValue(eventType, out d))
			if (d is Callback)
			{
				Callback func = d as Callback;
				// Handlers run in the order they were added, and an exception from one stops the
				// rest.
				func();
			}
			else
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
	}
}

/*
 * 1 Parameter version of the Messenger
 */
public static class Messenger<T> {

	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The same combine step with the handler typed Callback<T>; if the name already holds a
		// different delegate type, the cast throws.
		eventTable[eventType] = (_MessengerCallbacks.Callback<T>) Delegate.Combine( (_MessengerCallbacks.Callback<T>)eventTable[eventType], handler);
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T> handler) {
		if (eventTable.ContainsKey (eventType)) {
			MessengerInternal.OnListenerRemoving(eventType, handler);
			eventTable[eventType] = (_MessengerCallbacks.Callback<T>) Delegate.Remove( (_MessengerCallbacks.Callback<T>)eventTable[eventType], handler);
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType, T arg1) {
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}

	public static void Broadcast(string eventType, T arg1, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);

		Delegate d;
		// The is-test checks the exact generic type, so Messenger<int> cannot reach handlers added
		// through Messenger<long> under the same name.
		if (eventTable.TryGetValue(eventType, out d))
			if (d is _MessengerCallbacks.Callback<T>)
			{
				_MessengerCallbacks.Callback<T> func = d as _MessengerCallbacks.Callback<T>;
				func(arg1);
			}
			else
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
	}
}

/*
 * 2 Parameter version of the Messenger
 */
public static class Messenger<T, U> {

	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T, U> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		eventTable[eventType] = (_MessengerCallbacks.Callback<T, U>) Delegate.Combine((_MessengerCallbacks.Callback<T, U>) eventTable[eventType], handler);
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T, U> handler) {
		if (eventTable.ContainsKey (eventType)) {
			MessengerInternal.OnListenerRemoving(eventType, handler);
			eventTable[eventType] = (_MessengerCallbacks.Callback<T, U>) Delegate.Remove((_MessengerCallbacks.Callback<T, U>) eventTable[eventType], handler);
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2) {
		Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
	}

	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);

		Delegate d;
		// A matching delegate is called with arg1 then arg2; a mismatch throws as in the other
		// arities.
		if (eventTable.TryGetValue(eventType, out d))
			if (d is _MessengerCallbacks.Callback<T, U>)
			{
				_MessengerCallbacks.Callback<T, U> func = d as _MessengerCallbacks.Callback<T, U>;
				func(arg1, arg2);
			}
			else
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
	}
}

/*
 * 3 Parameter version of the Messenger
 */
public static class Messenger<T, U, V> {

	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T, U, V> handler) {
		MessengerInternal.OnListenerAdding(eventType, handler);
		eventTable[eventType] = (_MessengerCallbacks.Callback<T, U, V>) Delegate.Combine( (_MessengerCallbacks.Callback<T, U, V>)eventTable[eventType], handler);
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T, U, V> handler) {
		if (eventTable.ContainsKey (eventType)) {
			MessengerInternal.OnListenerRemoving(eventType, handler);
			eventTable[eventType] = (_MessengerCallbacks.Callback<T, U, V>) Delegate.Remove( (_MessengerCallbacks.Callback<T, U, V>)eventTable[eventType], handler);
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3) {
		Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
	}

	public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode) {
		MessengerInternal.OnBroadcasting(eventType, mode);

		Delegate d;
		// Three-argument dispatch: handlers receive arg1, arg2 and arg3 in order.
		if (eventTable.TryGetValue(eventType, out d))
			if (d is _MessengerCallbacks.Callback<T, U, V>)
			{
				_MessengerCallbacks.Callback<T, U, V> func = d as _MessengerCallbacks.Callback<T, U, V>;
				func(arg1, arg2, arg3);
			}
			else
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
	}
}
