/*
 * Holds a field name and a callback. Respond runs the callback only if one was given, and
 * IsListening starts out true.
 */
using System;

public class APIResponseListener
{
	public string Field { get; private set; }
	public bool IsListening { get; set; }
	Action _respond;

	public APIResponseListener(string field, Action respond) { Field = field; _respond = respond; IsListening = true; }

	public void Respond() { if (_respond != null) _respond(); }
}
