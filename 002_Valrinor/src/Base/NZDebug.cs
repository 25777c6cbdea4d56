/*
 * The SDK's log front: drops messages below the set level and writes the rest through the
 * engine's Debug log. Warnings and exceptions are always written, as GalraLin's NZDebug does.
 */
using System;

namespace Valrinor.Base
{
	public static class NZDebug
	{
		public enum LogLevel { VERBOSE, DEBUG, ERROR, NONE }

		public static LogLevel logLevel { get; set; }

		public static void Verbose(string log) { if (logLevel <= LogLevel.VERBOSE) UnityEngine.Debug.Log(log); }

		public static void Debug(string log) { if (logLevel <= LogLevel.DEBUG) UnityEngine.Debug.Log(log); }

		public static void Error(string log) { if (logLevel <= LogLevel.ERROR) UnityEngine.Debug.LogError(log); }

		public static void Warning(string log) { UnityEngine.Debug.LogWarning(log); }

		public static void Exception(Exception e) { UnityEngine.Debug.LogException(e); }

		public static void Enter(string method) { Verbose("[ENTER] " + method); }

		public static void Leave(string method) { Verbose("[LEAVE] " + method); }
	}
}
