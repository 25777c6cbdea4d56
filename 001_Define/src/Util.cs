/*
 * The game's shared static helpers: delayed calls, instantiating under a parent, colours, number and
 * time conversion, resource and image loading, table look-ups and crash reports.
 * Reached as Util and global::Util; Helper.Util hands the calls made under that name on to it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

public static class Util
{
	// Set while AssetBundleManager cancels downloads, whose errors are expected and not reported.
	public static bool lockReportCrash = false;

	// Calls action after delay seconds (0: on the next frame) in a coroutine of com.
	public static void DelayAction<T>(T com, float delay, Action action) where T : MonoBehaviour
	{
		com.StartCoroutine(_DelayAction(delay, action));
	}

	static IEnumerator _DelayAction(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	// A copy of prefab placed under parent at its origin (like NGUITools.AddChild); with no parent, a plain copy.
	public static GameObject Instantiate(GameObject prefab, GameObject parent = null)
	{
		return NGUITools.AddChild(parent, prefab);
	}

	// Re-parents child and resets its local position, rotation and scale.
	public static void InitGameObject(Transform child, Transform parent)
	{
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	// 0-255 channel values.
	public static Color Color(int r, int g, int b, int a = 255)
	{
		return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
	}

	// 0xRRGGBB, opaque.
	public static Color ToColor(uint rgb)
	{
		return Color((int)(rgb >> 16) & 0xff, (int)(rgb >> 8) & 0xff, (int)rgb & 0xff);
	}

	// Text that is empty or no number reads as 0 (also called as text.toLong()).
	public static long toLong(this string s)
	{
		long v;
		long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
		return v;
	}

	public static int toInt(string s)
	{
		int v;
		int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
		return v;
	}

	public static uint toUInt(string s)
	{
		uint v;
		uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
		return v;
	}

	public static float toFloat(string s)
	{
		float v;
		float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
		return v;
	}

	// Hours wrap into days ("2d 03:04:05"); negative time shows as 0.
	public static string SecToString_24H(int sec, Define.Common.TimeDisplayType type = Define.Common.TimeDisplayType.HourMinSec)
	{
		sec = Math.Max(0, sec);
		int day = sec / Define.Constant.DayOfSeconds;
		string time = SecToString_Hour(sec % Define.Constant.DayOfSeconds, type);
		return day > 0 ? string.Format("{0}d {1}", day, time) : time;
	}

	// Total hours, no wrap; AutoHourMin shows hours and minutes, or minutes and seconds under an hour.
	public static string SecToString_Hour(int sec, Define.Common.TimeDisplayType type)
	{
		sec = Math.Max(0, sec);
		if (type == Define.Common.TimeDisplayType.AutoHourMin)
			type = sec >= 3600 ? Define.Common.TimeDisplayType.HourMin : Define.Common.TimeDisplayType.MinSec;
		return string.Format(Define.Common.StrTimeFormat[(int)type], sec / 3600, sec / 60 % 60, sec % 60);
	}

	// Server timestamps are Unix seconds (UTC).
	public static DateTime TimeStampToDateTime(long ts)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ts);
	}

	// "yyyyMMdd", also with separators ("yyyy-MM-dd", "yyyy/MM/dd").
	public static DateTime YMDFormatStringToDateTime(string ymd)
	{
		return DateTime.ParseExact(Regex.Replace(ymd, "[^0-9]", "").Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
	}

	// True when the server time saved under prefsKey is at least days calendar days back, or when none is saved.
	public static bool IsPassedDays(string prefsKey, int days)
	{
		string saved = EncryptedPlayerPrefs.GetString(prefsKey);
		if (string.IsNullOrEmpty(saved))
			return true;

		DateTime now = Main.Inst.serverTime.GetCurrentServerDateTime();
		return (now.Date - TimeStampToDateTime(toLong(saved)).Date).TotalDays >= days;
	}

	// Seconds left of the item's visual time (item table) since it started; 0 or less when over.
	public static int GetItemRemainVisualTime(int itemId, long itemStartTime)
	{
		DB_Item item = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(itemId);
		if (item == null)
			return 0;

		return item.visual_time_sec - (int)(Main.Inst.serverTime.GetCurrentServerTime() - itemStartTime);
	}

	// The lowest VIP tier whose vip_tier row has column >= value, or -1 when none has.
	public static int DB_VipTier_Finder(string column, int value)
	{
		DBTable table = ISingleton<DBManager>.Inst.GetTable("vip_tier");
		for (int vip = 0; vip <= DBTools.MaxVip; vip++)
		{
			if (table.Get<int>(DBTools.VipTier2ID(vip), column) >= value)
				return vip;
		}
		return -1;
	}

	// Plays the tween backwards (closing a popup), then calls onFinished once; with no tween, calls it at once.
	public static void TweenReverse(TweenScale tween, Action onFinished)
	{
		if (tween == null)
		{
			onFinished();
			return;
		}
		tween.onFinished.Clear();
		EventDelegate.Add(tween.onFinished, () => onFinished());
		tween.PlayReverse();
	}

	// Loads resPath from Resources in a coroutine of com and hands it on (null when it is no T).
	public static void LoadResourceAsync<T>(MonoBehaviour com, string resPath, Action<T> cb, bool showLoading = false) where T : UnityEngine.Object
	{
		com.StartCoroutine(_LoadResourceAsync(resPath, cb, showLoading));
	}

	static IEnumerator _LoadResourceAsync<T>(string resPath, Action<T> cb, bool showLoading) where T : UnityEngine.Object
	{
		if (showLoading)
			Helper.LoadingAttacher.ATTACH(null);

		ResourceRequest request = Resources.LoadAsync<T>(resPath);
		yield return request;

		if (showLoading)
			Helper.LoadingAttacher.DEATTACH(null);
		cb(request.asset as T);
	}

	public static void LoadImageAsync(MonoBehaviour com, string resPath, Action<Texture2D> cb)
	{
		LoadResourceAsync<Texture2D>(com, resPath, cb);
	}

	// Downloads an image in a coroutine of com; cb gets the texture, or null on an error.
	// useHttpPro chose the HTTP client in the original; both fetch the same bytes.
	public static Coroutine LoadImageFromWeb(MonoBehaviour com, string url, Action<Texture2D> cb, bool useHttpPro = false)
	{
		return com.StartCoroutine(_LoadImageFromWeb(url, cb));
	}

	static IEnumerator _LoadImageFromWeb(string url, Action<Texture2D> cb)
	{
		WWW www = new WWW(url);
		yield return www;

		cb(string.IsNullOrEmpty(www.error) ? www.texture : null);
	}

	// A shallow copy of src.
	public static T CloneObject<T>(T src)
	{
		return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(src, null);
	}

	// Copies every field of src into dst.
	public static void CloneObject<T>(T src, T dst)
	{
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			field.SetValue(dst, field.GetValue(src));
	}

	public static void ShuffleArray(int[] a)
	{
		for (int i = a.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int t = a[i];
			a[i] = a[j];
			a[j] = t;
		}
	}

	// Drops emoji: characters outside the basic plane (surrogate pairs), the symbol and dingbat blocks, and emoji joiners.
	public static string TrimEmoji(string s)
	{
		return Regex.Replace(s, "[\\p{Cs}\u2600-\u27BF\uFE0F\u200D]", "");
	}

	// A path under the app's persistent data folder.
	public static string pathForDocumentsFile(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	// Application.logMessageReceived: an exception goes to the game server as an error report (saveerrorlog, once logged in).
	public static void ReportCrash(string condition, string stackTrace, LogType type)
	{
		if (lockReportCrash || type != LogType.Exception)
			return;

		NetSender.Inst.Request_ErrorReport(condition + "\n\n" + stackTrace);
	}

	// Opens a mail to the support address with the report as its body (the player's "Send Error Report?").
	public static void ReportEmail(string body)
	{
		Application.OpenURL(AppConfig.GetSupportUrl() + "?subject=" + Uri.EscapeDataString("Error Report") + "&body=" + Uri.EscapeDataString(body));
	}

	// Also reached as Util.Texture2DExtensions (COM_ProfileEdit).
	public static class Texture2DExtensions
	{
		public enum ImageFilterMode { Biliner }

		public static Texture2D Resize(Texture2D source, ImageFilterMode mode, int newWidth, int newHeight)
		{
			return global::Texture2DExtensions.Resize(source, global::Texture2DExtensions.ImageFilterMode.Biliner, newWidth, newHeight);
		}
	}
}

namespace Helper
{
	// The helpers the Helper code and a few scenes reach as Helper.Util.
	public static class Util
	{
		public static Color Color(int r, int g, int b, int a = 255) { return global::Util.Color(r, g, b, a); }
		public static void DelayAction<T>(T com, float delay, Action action) where T : MonoBehaviour { global::Util.DelayAction(com, delay, action); }
		public static string SecToString_24H(int sec, Define.Common.TimeDisplayType type) { return global::Util.SecToString_24H(sec, type); }
		public static string SecToString_Hour(int sec, Define.Common.TimeDisplayType type) { return global::Util.SecToString_Hour(sec, type); }
	}
}
