/*
 * Holds app-wide switches and constants as static members read without an instance. The network
 * and support addresses start at the constant defaults; the getters let a value saved in
 * EncryptedPlayerPrefs replace the static field, and seed storage with the field when nothing is
 * saved. SetAllUrl writes both fields back, so a field changed in code persists only after that
 * call.
 */
using UnityEngine;

public class AppConfig{

	public static bool useAssetBundle = true;
  public static bool useNewPatchSystem = true;
  public static bool useNewTableSystem = true;
  public static bool useErrorReportMail;
  public static bool useDebugConsole;
  public static bool useNetworkDebug = true;
  public static bool useValrinorPlatform = true;
  public static bool useHttpPro = true;
	public const string facebookAppId = "YOUR_FACEBOOK_APP_ID";
	public const string appBundleId = "com.drararen.jackpotrush";
  public const int networkRetryCount = 7;    //네트워크 재시도 카운트.  1 = 0.1sec
  public const int timeoutBackgroundSec = 86400; //백그라운드 갔다가 이 시간이 지나면 팝업 없이 바로 재시작. 60 = 1분
  public const int limitFreeSpace = 100; //Mbyte
  public const int FPS_LOADING = 60;
  public const int FPS = 45;

	public const string termsOfServiceUrl = "http://game.maker.example/en/policy/terms";
	public const string privacyPolicyUrl = "http://game.maker.example/en/policy/privacy";
	public const string facebookAppPageUrl = "https://www.facebook.com/JackpotRush";

  public const string defnetworkUrl = "https://live.jpr.maker.example";
  public const string defpatchDataUrl = "http://live.jpr.maker.example/live/client/bundles/patch_[OS].json";
  public const string defsupportUrl = "mailto:help@maker.example";
  public static string networkUrl = defnetworkUrl;
  public static string supportUrl = defsupportUrl;

  /// <summary>
  /// Loads the bundled buildversion text resource on every access and falls back to 0.0.1 when it
  /// is missing.
  /// </summary>
  public static string buildVersion{
  	get{
	  	TextAsset tt=Resources.Load<TextAsset>("buildversion");
	  	if(tt==null) return "0.0.1";
	  	else return tt.text;
	  }
  }

  /// <summary>
  /// A saved value wins and overwrites networkUrl, so later readers of the field see it. With
  /// nothing saved, the current field is stored and returned, so the first call fixes the saved
  /// value.
  /// </summary>
  public static string GetNetworkUrl()
  {
    string url = EncryptedPlayerPrefs.GetString("networkUrl");
    if(string.IsNullOrEmpty(url) == true)
    {
      EncryptedPlayerPrefs.SetString("networkUrl", networkUrl);
      return networkUrl;
    }
    else
    {
      networkUrl = url;
      return networkUrl;
    }
  }

  /// <summary>
  /// Same rule as GetNetworkUrl, applied to supportUrl.
  /// </summary>
  public static string GetSupportUrl()
  {
    string url = EncryptedPlayerPrefs.GetString("supportUrl");
    if(string.IsNullOrEmpty(url) == true)
    {
      EncryptedPlayerPrefs.SetString("supportUrl", supportUrl);
      return supportUrl;
    }
    else
    {
      supportUrl = url;
      return supportUrl;
    }
  }

	private static string _facebookShareImage = string.Empty;
	public static string facebookShareImage{
		set{
			_facebookShareImage = value;
		}
	}
  /// <summary>
  /// The stored value is a format pattern: "img_{0}.png" with code "A1" gives "img_A1.png". Until
  /// the setter runs, the pattern is empty and so is the result.
  /// </summary>
  public static string GetFacebookShareImage(string code){
    return string.Format(_facebookShareImage, code);
  }

  public static void SetAllUrl()
  {
    EncryptedPlayerPrefs.SetString("networkUrl", networkUrl);
    EncryptedPlayerPrefs.SetString("supportUrl", supportUrl);
  }
}
