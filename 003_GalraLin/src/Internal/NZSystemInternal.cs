/*
 * Holds device and environment details gathered once, when the singleton is built; instance
 * creates it lazily and CreateInstance builds it ahead of use. Most fields come from fixed
 * strings, while the device id, language and OS version are read from the machine. The properties
 * only return these stored values, except networkType and isNetworkConnected, which return
 * constants.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using GalraLin.Common;

namespace GalraLin.Internal {
  public sealed class NZSystemInternal {
    private static NZSystemInternal _instance = null;

    public static NZSystemInternal instance {
      get {
        if (_instance == null)
          _instance = new NZSystemInternal();
        return _instance;
      }
    }

    public static void CreateInstance() {
      if (_instance == null)
        _instance = new NZSystemInternal();
    }

    private string _deviceId = null;
    private string _countryCode = null;
    private string _languageCode = null;
    private string _deviceModel = null;
    private string _os = null;
    private string _osVersion = null;
    private string _serialNo = null;
    private string _telecom = null;
    private string _bundleId = null;

    /// <summary>
    /// A configured custom key takes precedence. Otherwise the first interface with a non-empty
    /// physical address supplies it, as hex digits without separators. If no interface has one, or
    /// an exception is logged, the result is the empty string.
    /// </summary>
    private string GetDeviceID() {
      try {
        if (NZEditorSDKConfiguration.instance.useCustomDeviceKey)
          return NZEditorSDKConfiguration.instance.deviceKey;

        var nics = NetworkInterface.GetAllNetworkInterfaces();
        for (int i = 0; i < nics.Length; i++) {
          var nic = nics[i];
          var address = nic.GetPhysicalAddress().ToString();
          if (!string.IsNullOrEmpty(address))
            return address;
        }
      } catch (Exception e) {
        NZDebug.Exception(e);
      }

      return "";
    }

    private string GetCountryCode() {
      return "zz";
    }

    private string GetLanguageCode() {
      // Uses the culture of the thread that builds the instance, so en-US gives "en".
      return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
    }

    private string GetDeviceModel() {
      // Reads the same source as GetOSVersion, so deviceModel and osVersion hold identical text.
      return Environment.OSVersion.VersionString;
    }

    private string GetOS() {
      return "android";
    }

    private string GetOSVersion() {
      return Environment.OSVersion.VersionString;
    }

    private string GetSerialNo() {
      return "windows";
    }

    private string GetTelecom() {
        return "unknown";
    }

    /// <summary>
    /// Values are read once here, so later culture or network changes are not reflected.
    /// </summary>
    internal NZSystemInternal() {
      _deviceId = GetDeviceID();
      _countryCode = GetCountryCode();
      _languageCode = GetLanguageCode();
      _deviceModel = GetDeviceModel();
      _os = GetOS();
      _osVersion = GetOSVersion();
      _serialNo = GetSerialNo();
      _telecom = GetTelecom();
      // The value is the literal text shown, not read from the application.
      _bundleId = "BUNDLE_ID";
    }

    public string deviceId {
      get {
        return _deviceId;
      }
    }

    public string countryCode {
      get {
        return _countryCode;
      }
    }

    public string languageCode {
      get {
        return _languageCode;
      }
    }

    public string deviceModel {
      get {
        return _deviceModel;
      }
    }

    public string os {
      get {
        return _os;
      }
    }

    public string osVersion {
      get {
        return _osVersion;
      }
    }

    public string networkType {
      get {
        try {
            return "wifi";
        } catch (Exception e) {
          NZDebug.Exception(e);
          return "wifi";
        }
      }
    }

    public string serialNo {
      get {
        return _serialNo;
      }
    }

    public string telecom {
      get {
        return _telecom;
      }
    }

    public string bundleId {
      get {
        return _bundleId;
      }
    }

    internal bool isNetworkConnected {
        get {
            return true;
        }
    }
  }
}
