using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;

// SLog provides context bound logging channels. Each nested class of SLog is a
// channel, and messages are written through its level methods, e.g.
//
//       SLog.Network.Warn("Timeout!");
//
// The level methods are conditional and are only compiled in editor and debug builds.
namespace DorvaDex
{
	/// <summary>
	/// Every nested channel type is picked up by reflection in SetAllChannelLogLevel, so adding a
	/// class here adds a channel.
	/// </summary>
	public class SLog
	{
		public SLog() {}

		public class Assets : _Log<Assets>{}
		public class Default : _Log<Default>{}
		public class Manager : _Log<Manager>{}
		public class Network : _Log<Network>{}
		public class SynInternal : _Log<SynInternal>{}
		public class Unity : _Log<Unity>{}
		public class Unknown : _Log<Unknown> {}
	}
	
	/// <summary>
	/// Error reporting provides a system for reporting run-time errors during gameplay to send
	/// client historical error logs back to the server for further analysis.
	/// </summary>
	public class ErrorReporting
	{
		public class Code
		{
			public const int UNKNOWN = 0;
			public const int ASSET_BUNDLE_ERROR = 1;
			public const int NETWORK_ERROR = 2;
		}

		private struct ErrorData
		{
			public int code;
			public int intData;
			public string stringData;

			public override string ToString()
			{
				// stringData is escaped so quotes, backslashes and control characters keep the JSON valid.
				return string.Format("{{\"code\":{0},\"intData\":{1},\"stringData\":\"{2}\"}}", code, intData, System.Text.Json.JsonEncodedText.Encode(stringData ?? ""));
			}
		}

		/// <summary>
		/// Errors accumulate until PopErrors clears them. CreateForm reads them without clearing,
		/// so they are sent again with every request until popped.
		/// </summary>
		private static List<ErrorData> reportedErrors = new List<ErrorData>();

		public static void ReportError(int code, int intData, string stringData)
		{
			reportedErrors.Add(new ErrorData { code = code, intData = intData, stringData = stringData});
		}

		public static bool HasErrors
		{
			get { return reportedErrors.Count > 0; }
		}

		/// <summary>
		/// Returns a snapshot and empties the queue. The result can be handed back to PushErrors,
		/// for example when a send fails.
		/// </summary>
		public static System.Collections.IList PopErrors()
		{
			var result = new List<ErrorData>();
			result.AddRange(reportedErrors);
			reportedErrors.Clear();
			return result;
		}

		public static void PushErrors(System.Collections.IList errors)
		{
			// The list must contain only items taken from PopErrors; any other element type throws
			// an InvalidCastException.
			foreach (ErrorData error in errors)
			{
				reportedErrors.Add(error);
			}
		}

		public static string JSONString()
		{
			var elements = new string[reportedErrors.Count];
			for (int i = 0; i < reportedErrors.Count; ++i)
			{
				elements[i] = reportedErrors[i].ToString();
			}
			var result = string.Format("[{0}]", string.Join(",", elements)) ;
			return result;
		}
	}
	
	public partial class LogHelper
	{
		
		public enum LogLevel
		{
			Off = 0,
			Exception,
			Error,
			Warn,
			Info,
			Spam
		}

		public static void SetAllChannelLogLevel(LogLevel level)
		{
			foreach(Type nestedLogChannel in typeof(SLog).GetNestedTypes()){
				ChannelLogLevel(nestedLogChannel, level);
			}
		}

		/// <summary>
		/// Writes the message to the Unity console (editor and web player only).
		/// </summary>
		public static void WriteLog(LogLevel level, Func<string> message, UnityEngine.Object context)
		{
			// The message delegate is never evaluated outside the editor or web player, so
			// formatting costs nothing there.
			if (!UnityEngine.Application.isEditor && !UnityEngine.Application.isWebPlayer) return;
			switch(level)
			{
				// Off falls through with no output.
				case LogLevel.Spam: Debug.Log(message(), context); break;
				case LogLevel.Info: Debug.Log(message(), context); break;
				case LogLevel.Warn: Debug.LogWarning(message(), context); break;
				case LogLevel.Error: Debug.LogError(message(), context); break;
				case LogLevel.Exception: Debug.LogError(message(), context); break;
			}
		}
	}
	
	/// <summary>
	/// Base of the logging channels: writes messages tagged with the channel name.
	/// </summary>
	public class _Log<Channel> where Channel : _Log<Channel>
	{
		private static void Log(LogHelper.LogLevel level, string msg, UnityEngine.Object context = null)
		{
			switch (level)
			{
				// Spam lines get a leading '#' so they can be told apart from Info lines in the
				// console.
				case LogHelper.LogLevel.Spam: LogHelper.WriteLog(level, () => string.Format("#[{0}]{1}", typeof(Channel).Name, msg), context); break;
				default: LogHelper.WriteLog(level, () => string.Format("[{0}]{1}", typeof(Channel).Name, msg), context); break;
			}
		}
		
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Spam(string msg, UnityEngine.Object context=null) { Log(LogHelper.LogLevel.Spam, msg, context); }
		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void Spam(bool condition, string msg, UnityEngine.Object context=null) { if (condition) Spam(msg, context); }
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Info(string msg, UnityEngine.Object context=null) { Log(LogHelper.LogLevel.Info, msg, context); }
		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void Info(bool condition, string msg, UnityEngine.Object context=null) { if (condition) Info(msg, context); }
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Warn(string msg, UnityEngine.Object context=null) { Log(LogHelper.LogLevel.Warn, msg, context); }
		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void Warn(bool condition, string msg, UnityEngine.Object context=null) { if (condition) Warn(msg, context); }
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Error(string msg, UnityEngine.Object context=null) { Log(LogHelper.LogLevel.Error, msg, context); }
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Error(bool condition, string msg, UnityEngine.Object context=null) { if (condition) Error(msg, context); }

		/// <summary>
		/// Not conditional, unlike the other overloads, so this overload reports the error in every
		/// build and logs nothing.
		/// </summary>
		public static void Error(int code, int intData, string stringData)
		{
			ErrorReporting.ReportError(code, intData, stringData);
		}
		
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Exception(string msg, System.Exception ex, UnityEngine.Object context=null) { Log(LogHelper.LogLevel.Exception, string.Format("{0}. Exception {1}: {2}",msg,ex.GetType().Name,ex.ToString()), context); }
	}
}
