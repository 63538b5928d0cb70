/*
 * Delegate shapes for keyboard callbacks: screen area, text updates, and completion.
 */
using UnityEngine;

public delegate void CallbackKeyboardPosition(Rect area);
public delegate void CallbackUpdateKeyboard(string text, string cursorText);
public delegate void CallbackCompleteKeyboard(string text);
