// Stand-in for the Unity engine: Application, Debug, Time, PlayerPrefs, Screen, SystemInfo, Random, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, SamsungTVPlayer = 28
	}

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

	public partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Stand-in only: folders that Resources.Load searches (each holds what a Unity "Resources" folder would).</summary>
		public static List<string> resourceRoots = new List<string>();

		static string s_PersistentDataPath;
		/// <summary>The setter is stand-in only (host/tests); defaults to a folder under the system temp dir.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}
		public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		static LogCallback s_Callback, s_ThreadedCallback;
		public static void RegisterLogCallback(LogCallback handler) { s_Callback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { s_ThreadedCallback = handler; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type, bool mainThread)
		{
			if (mainThread)
			{
				var a = logMessageReceived; if (a != null) a(condition, stackTrace, type);
				var b = s_Callback; if (b != null) b(condition, stackTrace, type);
			}
			else
			{
				var c = logMessageReceivedThreaded; if (c != null) c(condition, stackTrace, type);
				var d = s_ThreadedCallback; if (d != null) d(condition, stackTrace, type);
			}
		}
		internal static void ClearLogHandlers() { logMessageReceived = null; logMessageReceivedThreaded = null; s_Callback = null; s_ThreadedCallback = null; }

		public static string loadedLevelName { get { return Engine.activeScene; } }
		public static void LoadLevel(string name) { Engine.LoadScene(name, null); }
		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.LoadScene(name, op); return op; }

		public static void Quit() { Engine.Quit(); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public partial class Debug
	{
		static readonly object s_Lock = new object();
		static readonly Queue<KeyValuePair<string, KeyValuePair<string, LogType>>> s_Queued = new Queue<KeyValuePair<string, KeyValuePair<string, LogType>>>();
		[ThreadStatic] static bool s_InCallback;

		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, ""); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, ""); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), ""); }
		public static void LogError(object message) { Write(LogType.Error, message, ""); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, ""); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), ""); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Break() { }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (s_Lock)
				Console.WriteLine(type == LogType.Log ? text : type + ": " + (type == LogType.Exception ? stackTrace : text));
			if (s_InCallback) return;
			s_InCallback = true;
			try
			{
				Application.RaiseLog(text, stackTrace, type, false);
				if (Engine.mainThreadId == 0 || Engine.mainThreadId == Environment.CurrentManagedThreadId)
					Application.RaiseLog(text, stackTrace, type, true);
				else
					lock (s_Queued) s_Queued.Enqueue(new KeyValuePair<string, KeyValuePair<string, LogType>>(text, new KeyValuePair<string, LogType>(stackTrace, type)));
			}
			catch (Exception) { }
			finally { s_InCallback = false; }
		}

		// Messages logged on other threads reach logMessageReceived on the frame thread.
		internal static void FlushQueued()
		{
			while (true)
			{
				KeyValuePair<string, KeyValuePair<string, LogType>> m;
				lock (s_Queued) { if (s_Queued.Count == 0) return; m = s_Queued.Dequeue(); }
				s_InCallback = true;
				try { Application.RaiseLog(m.Key, m.Value.Key, m.Value.Value, true); }
				catch (Exception) { }
				finally { s_InCallback = false; }
			}
		}

		internal static void ResetHandlers()
		{
			Application.ClearLogHandlers();
			lock (s_Queued) s_Queued.Clear();
		}
	}

	public partial class Time
	{
		static System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
		static float s_LastReal;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds + s_Away; } }

		internal static void Advance()
		{
			float now = realtimeSinceStartup;
			unscaledDeltaTime = frameCount == 0 ? 0f : now - s_LastReal;
			s_LastReal = now;
			deltaTime = Math.Min(unscaledDeltaTime, maximumDeltaTime) * timeScale;
			time += deltaTime;
			unscaledTime += unscaledDeltaTime;
			frameCount++;
		}

		internal static void ResetClock()
		{
			s_Clock = System.Diagnostics.Stopwatch.StartNew();
			s_LastReal = 0f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	// Kept in a file under Application.persistentDataPath; written on every change.
	public partial class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, string[]> s_Data;
		static string s_File;

		static Dictionary<string, string[]> Data()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (s_Data == null || s_File != file)
			{
				s_File = file;
				s_Data = new Dictionary<string, string[]>();
				try
				{
					if (File.Exists(file))
						s_Data = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) ?? s_Data;
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
			}
			return s_Data;
		}

		static void Set(string key, string kind, string value)
		{
			lock (s_Lock) { Data()[key] = new[] { kind, value }; Write(); }
		}
		static string Get(string key, string kind)
		{
			lock (s_Lock)
			{
				string[] v;
				return Data().TryGetValue(key, out v) && v.Length == 2 && v[0] == kind ? v[1] : null;
			}
		}
		static void Write() { File.WriteAllText(s_File, System.Text.Json.JsonSerializer.Serialize(s_Data)); }

		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { var v = Get(key, "f"); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
		public static bool HasKey(string key) { lock (s_Lock) return Data().ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) { if (Data().Remove(key)) Write(); } }
		public static void DeleteAll() { lock (s_Lock) { Data().Clear(); Write(); } }
		public static void Save() { lock (s_Lock) { Data(); Write(); } }
		internal static void Unload() { lock (s_Lock) s_Data = null; }
	}

	public partial class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 96f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public partial class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public partial class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "Unknown"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public partial class Random
	{
		static readonly System.Random s_Random = new System.Random();
		public static int Range(int min, int max) { lock (s_Random) return max <= min ? min : s_Random.Next(min, max); }
		public static float Range(float min, float max) { lock (s_Random) return min + (float)s_Random.NextDouble() * (max - min); }
		public static float value { get { lock (s_Random) return (float)s_Random.NextDouble(); } }
	}
}

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return true; } }
	}

	public partial class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { var op = new AsyncOperation(); Engine.LoadScene(sceneName, op); return op; }
	}
}
