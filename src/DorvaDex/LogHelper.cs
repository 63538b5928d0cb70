/*
 * Keeps one log level per channel type, and setting a channel again replaces its level.
 */
using System;
using System.Collections.Generic;

namespace DorvaDex
{
	public enum ELogMessage { INVALID_BUNDLE_LOADED = ErrorReporting.Code.ASSET_BUNDLE_ERROR }

	public partial class LogHelper
	{
		public static readonly Dictionary<Type, LogLevel> ChannelLevels = new Dictionary<Type, LogLevel>();

		public static void ChannelLogLevel(Type channel, LogLevel level) { ChannelLevels[channel] = level; }
	}
}
