/*
 * Wraps the platform touch-screen keyboard and relays its state to caller-supplied callbacks.
 * openKeyboard opens it and reports its screen area. The owner must call Update every frame; it
 * blinks a cursor string, enforces the length cap, passes text to the update callback and, once
 * the keyboard is done, takes the complete or cancel path. Both paths drop the keyboard reference,
 * so Update does nothing until reopened.
 */
using UnityEngine;

public class KeyboardUtil 
{
    private const float CursorRate = 1f;
    public const string CURSOR_INDICATOR = "|";

    private float _lastCursor = 0;
    private string _cursorText;
    private int _maxChars = 0;
    private TouchScreenKeyboard _keyboard;
    private CallbackKeyboardPosition positionCallback;
    private CallbackUpdateKeyboard updateCallback;
    private CallbackCompleteKeyboard completeCallback;
    private Callback cancelCallback;

    public void openKeyboard(string text, CallbackUpdateKeyboard updateCallback, CallbackCompleteKeyboard completeCallback, CallbackKeyboardPosition positionCallback, Callback cancelCallback, int maxChars = 0) 
    {
        // Runs before the new callbacks are stored, so an already open keyboard fires its own
        // cancel callback and clears its area through the old position callback.
        cancelKeyboard();

        this.updateCallback = updateCallback;
        this.completeCallback = completeCallback;
        this.cancelCallback = cancelCallback;
        this.positionCallback = positionCallback;
        _maxChars = maxChars;
        
        _keyboard = TouchScreenKeyboard.Open(text);
        positionCallback(TouchScreenKeyboard.area);
    }

    public void cancelKeyboard() 
    {
        if (_keyboard != null) 
        {
            if (cancelCallback != null) 
            {
                cancelCallback();
            }

            _keyboard = null;
            positionCallback(new Rect(0,0,0,0));
        }
    }

    public void completeKeyboard() 
    {
        if (_keyboard != null) 
        {
            if (completeCallback != null) 
            {
                completeCallback(_keyboard.text);
            }

            _keyboard = null;
        }
    }

    public void Update() 
    {
        if (_keyboard != null) 
        {
            // Toggles once more than CursorRate seconds have passed; _cursorText starts null, so
            // the first toggle yields an empty string and the next the bar.
            if (_lastCursor + CursorRate < Time.time) 
            {
                _lastCursor = Time.time;
                _cursorText = (_cursorText == string.Empty) ? "|" : string.Empty;
            }

            if (_keyboard.active) 
            {
                // 0 means no limit; with _maxChars 10, a 12-character text is cut to its first 10.
                if (_maxChars != 0 && _keyboard.text.Length > _maxChars) 
                {
                    _keyboard.text = _keyboard.text.Substring(0, _maxChars);
                }

                if (updateCallback != null) 
                {
                    updateCallback(_keyboard.text, _cursorText);
                }
            }
            else if (_keyboard.done) 
            {
                if (_keyboard.wasCanceled) 
                {
                    cancelKeyboard();
                }
                else 
                {
                    completeKeyboard();
                }
            }
        }
    }
}
