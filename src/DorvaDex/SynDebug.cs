/*
 * Assertion helpers whose calls are compiled only when UNITY_EDITOR or DEBUG is defined. Assert
 * and HandleDialogResult share two static sets. One is keyed by message plus full stack trace and
 * ignores a single assertion. The other is keyed by the third stack line and disables every
 * assertion from that spot.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DorvaDex
{
    public class SynDebug
    {
        static HashSet<string> DisabledAsserts = new HashSet<string>();
		static HashSet<string> IgnoredAsserts = new HashSet<string>();

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Assert(bool assertionTest, string message = "", UnityEngine.Object context = null)
        {
            // A passing check returns before any stack trace is captured.
            if (assertionTest) { return; }

            string stack = System.Environment.StackTrace;
            if (IgnoredAsserts != null && IgnoredAsserts.Contains(message + stack))
            {
                return;
            }
            // The trace must have at least three lines, or indexing [2] throws.
            if (DisabledAsserts != null && DisabledAsserts.Contains(stack.Split('\n')[2]))
            {
                return;
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void HandleDialogResult(int buttonIndex, string message, string stackTrace, UnityEngine.Object context)
        {
            switch (buttonIndex)
            {
                // Button 0 leaves both sets unchanged; buttons 1 and 2 add the keys that Assert
                // checks.
                case 0: break;
                case 1:
                    // The sets are created up front, so these Add calls record the choice directly.
                    IgnoredAsserts.Add(message + stackTrace);
                    message = "***IGNORED*** " + message;
                    break;
                case 2:
                    DisabledAsserts.Add(stackTrace.Split('\n')[2]);
                    message = "***DISABLED*** " + message;
                    break;
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void GTFO(bool assertionTest, string message = "", UnityEngine.Object context = null)
        {
            if (!assertionTest)
            {
                // Unlike Assert, a failed check here throws, with the message prefixed.
                throw new Exception("GTFO: " + message);
            }
        }

        [Serializable]
        public struct LocalPref_bool
        {
            string _prefUniqueName;
            bool _defaultValue;
            public LocalPref_bool(string prefUniqueName, bool defaultValue) { _prefUniqueName = prefUniqueName; _defaultValue = defaultValue; }
            public string Name { get { return _prefUniqueName; } }
            string key { get { return Application.dataPath + "/" + _prefUniqueName; } }
            public bool Value { get { return _defaultValue; } set { return; } }

            /// <summary>
            /// Lets the pref be used directly as a bool, yielding Value.
            /// </summary>
            public static implicit operator bool(LocalPref_bool pref) { return pref.Value; }
        }

        [Serializable]
        public class LocalPref_string
        {
        }
    }
}
