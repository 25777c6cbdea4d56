/*
 * Static logging front end over a singleton. Each call checks the level, formats the message with
 * the thread id, and routes it to NZPlatform's log delegates. When useUnityLog is false, it uses a
 * path that also prints stack traces for errors. Verbose, Debug and Error honour logLevel, while
 * Warning and Exception skip the level check. Enter, Leave and Callback are Verbose messages with
 * a prefix.
 */
using System;
using System.Threading;
using GalraLin.Internal;
using GalraLin.SDK;
using System.Diagnostics;
using UnityEngine;
using Valrinor.Base;

namespace GalraLin.Common {
  public class NZDebug : NZSingleton<NZDebug> {
    const int MAX_LINES = 200;

    public bool useUnityLog = true;

    static string __prefixEnter;
    static string __prefixLeave;
    static string __prefixCallback;
    static string __fmtVerbose;
    static string __fmtDebug;
    static string __fmtError;
    static string __fmtWarning;

    NZConfiguration.NZDebugLevel _level;
    object _sync;

    /// <summary>
    /// Chooses the prefixes and format strings once; the Unity set wraps the tags in color markup.
    /// </summary>
    static NZDebug() {
      Instance.useUnityLog = true;

      if (Instance.useUnityLog) {
        __prefixEnter = "<color=cyon>[ENTER]</color> ";
        __prefixLeave = "<color=cyon>[LEAVE]</color> ";
        __prefixCallback = "<color=cyon>[CALLBACK]</color> ";
        // In every format {0} receives DateTime.Now, but only {1}, the managed thread id, and {2},
        // the message, appear. Thread 5 logging "hi" with the plain form yields "[5] hi".
        __fmtVerbose = "<color=green>[{1}]</color> {2}";
        __fmtDebug = "<color=yellow>[{1}]</color> {2}";
        __fmtError = "[{1}] {2}";
        __fmtWarning = "[{1}] {2}";
      } else {
        __prefixEnter = "[ENTER] ";
        __prefixLeave = "[LEAVE] ";
        __prefixCallback = "[CALLBACK] ";
        __fmtVerbose = "[{1}] {2}";
        __fmtDebug = "[{1}] {2}";
        __fmtError = "[{1}] {2}";
        __fmtWarning = "[{1}] {2}";
      }
    }

    /// <summary>
    /// Reads and writes go through _sync so logLevel can be changed from any thread.
    /// </summary>
    private NZConfiguration.NZDebugLevel level {
      get {
        lock (_sync) {
          return _level;
        }
      }
      set {
        lock (_sync) {
          _level = value;
        }
      }
    }

    public NZDebug() {
      // Starts at None; Verbose, Debug and Error compare against this value.
      _level = NZConfiguration.NZDebugLevel.None;
      _sync = new object();
    }

    void AddBufferedLog(string log) {
    }

    /// <summary>
    /// Keeps the message, plus the stack trace for every type except a plain Log.
    /// </summary>
    void __UnityLogCallback(string condition, string stackTrace, LogType type) {
      AddBufferedLog(condition);    
      
      if (type != LogType.Log) {
        AddBufferedLog(stackTrace);        
      }
    }

    /// <summary>
    /// Each Unity_ helper drops the message when the matching NZPlatform delegate is null.
    /// </summary>
    void Unity_Log(string log) {
      if (NZPlatform.LogOutput != null)
        NZPlatform.LogOutput(log);
    }

    void Unity_LogDebug(string log) {
      if (NZPlatform.LogDebug != null)
        NZPlatform.LogDebug(log);
    }

    void Unity_LogWarning(string log) {
      if (NZPlatform.LogWarning != null)
        NZPlatform.LogWarning(log);
    }

    void Unity_LogError(string log) {
      if (NZPlatform.LogError != null)
        NZPlatform.LogError(log);
    }

    void Unity_LogException(Exception e) {
      if (NZPlatform.LogException != null)
        NZPlatform.LogException(e);
    }

    /// <summary>
    /// Every System_ path ends here, so its output also goes to AddBufferedLog.
    /// </summary>
    void System_Log(string log) {
      if (NZPlatform.LogOutput != null)
        NZPlatform.LogOutput(log);

      AddBufferedLog(log);
    }

    void System_LogWarning(string log) {
      System_Log(log);
    }

    void System_LogError(string log) {
      try {
        System_Log(log);
        // Skipping 3 frames drops PrintStackTrace, System_LogError and Error, so the trace starts
        // at Error's caller. The catch path passes 0 and keeps all frames.
        PrintStackTrace(3);
      } catch (Exception e) {
        System_Log(e.ToString());
        PrintStackTrace(0);
      }
    }

    void System_LogException(Exception e) {
      try {
        System_Log(e.ToString());        
      } catch (Exception e1) {
        System_Log(e1.ToString());
        PrintStackTrace(0);
      }
    }

    void PrintStackTrace(int skipFrames) {
      // The true argument captures file names and line numbers, which come back null or zero when
      // no debug symbols are available.
      StackTrace trace = new StackTrace(skipFrames, true);
      string frameIndent = "    ";

      for (int i = 0; i < trace.FrameCount; i++) {
        StackFrame frame = trace.GetFrame(i);
        System_Log(String.Format(frameIndent + " at {0} in {1}:{2}", frame.GetMethod(), frame.GetFileName(), frame.GetFileLineNumber()));
      }
    }

    public static NZConfiguration.NZDebugLevel logLevel {
      get {
        return Instance.level;
      }
      set {
        Instance.level = value;
      }
    }

    public static void Enter(string method) {
      Verbose(__prefixEnter + method);
    }

    /// <summary>
    /// Joins with " - ": Enter("Load", "ok") logs the Enter prefix followed by "Load - ok".
    /// </summary>
    public static void Enter(string method, string messages) {
      Enter(method + " - " + messages);
    }

    public static void Leave(string method) {
      Verbose(__prefixLeave + method);
    }

    public static void Leave(string method, string messages) {
      Leave(method + " - " + messages);
    }

    public static void Callback(string method) {
      Verbose(__prefixCallback + method);
    }

    public static void Callback(string method, string messages) {
      Callback(method + " - " + messages);
    }

    public static void Verbose(string log) {
      // A message is dropped when the current level ranks above Verbose, so lower enum values mean
      // more output.
      if (logLevel > NZConfiguration.NZDebugLevel.Verbose)
        return;

      if (Instance.useUnityLog)
        Instance.Unity_Log(string.Format(__fmtVerbose, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
      else
        Instance.System_Log(string.Format(__fmtVerbose, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
    }

    public static void Debug(string log) {
      if (logLevel > NZConfiguration.NZDebugLevel.Debug)
        return;

      if (Instance.useUnityLog)
          Instance.Unity_LogDebug(string.Format(__fmtDebug, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
      else
          Instance.System_Log(string.Format(__fmtDebug, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
    }

    public static void Error(string log) {
      if (logLevel > NZConfiguration.NZDebugLevel.Error)
        return;

      if (Instance.useUnityLog)
          Instance.Unity_LogError(string.Format(__fmtError, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
      else
          Instance.System_LogError(string.Format(__fmtError, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
    }

    /// <summary>
    /// There is no level check here, so warnings reach the output whatever logLevel is.
    /// </summary>
    public static void Warning(string log) {
      if (Instance.useUnityLog)
          Instance.Unity_LogWarning(string.Format(__fmtWarning, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
      else
          Instance.System_LogWarning(string.Format(__fmtWarning, DateTime.Now, Thread.CurrentThread.ManagedThreadId, log));
    }

    public static void Exception(Exception e) {
        if (Instance.useUnityLog)
            Instance.Unity_LogException(e);
        else
            Instance.System_LogException(e);
    }

    /// <summary>
    /// Null or empty paths are ignored; otherwise only a warning is logged and the file is not
    /// touched.
    /// </summary>
    public static void SaveBufferedLogs(string filePath) {
        if (string.IsNullOrEmpty(filePath))
            return;

        Warning("log buffereing disabled");
    }
  }
}
