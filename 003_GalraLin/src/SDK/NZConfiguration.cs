/*
 * Holds the SDK's settings as string-keyed entries in an NZObject dictionary and exposes them as
 * typed properties. A configuration is filled from explicit constructor arguments, from the
 * "configuration" object inside the platform's shared JSON data, or from a ready dictionary. The
 * first two paths also derive infodesk, session and open-API endpoints from the server zone and
 * server type, and set the global NZDebug.logLevel. Enum values are stored as lowercase strings
 * and converted back on each property read, so the string constants and the converter pairs must
 * stay in step. Override lets later input replace any entry by key.
 */
using System;
using System.Collections.Generic;

using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
	/// <summary>
	/// Sealed and serializable; every property reads the backing dictionary on each access, so
	/// nothing is cached and a later Override is seen at once.
	/// </summary>
	[Serializable]
	public sealed class NZConfiguration : NZObject<string, object>
	{
		/// <summary>
		/// Server environment, stored in the dictionary as "alpha", "beta" or "live" through
		/// GetServerTypeString.
		/// </summary>
		public enum NZServerType
		{
			Alpha,
			Beta,
			Live,
		}

		/// <summary>
		/// Logging level handed to NZDebug.logLevel, stored as its lowercase name through
		/// GetDebugLevelString.
		/// </summary>
		public enum NZDebugLevel
		{
			Verbose,
			Debug,
			Error,
			None,
		}

		private static readonly string currentServerZone = "global";
		/// <summary>
		/// Dictionary keys for each setting; the same names are expected inside the shared-data
		/// "configuration" object and in Override input.
		/// </summary>
		private static readonly string keyAppId = "appId";
		private static readonly string keyAppSecret = "appSecret";
		private static readonly string keyAppVersion = "appVersion";
		private static readonly string keyMarket = "market";
		private static readonly string keyDebugLevel = "debugLevel";
		private static readonly string keyServerType = "serverType";
		private static readonly string keyServerZone = "serverZone";
		private static readonly string keyUseGameFramework = "useGameFramework";
		private static readonly string keyInfodeskUrl = "infodeskUrl";
		private static readonly string keySessionUrl = "sessionUrl";
		private static readonly string keyOpenApiUrl = "openApiUrl";

		/// <summary>
		/// Zone names matched ignoring case by the endpoint lookups; any other zone yields null
		/// URLs.
		/// </summary>
		private static readonly string serverZoneKR = "kr";
		private static readonly string serverZoneGlobal = "global";

		/// <summary>
		/// Canonical lowercase forms of NZServerType; GetServerTypeFromString compares against them
		/// ignoring case.
		/// </summary>
		private static readonly string serverTypeAlpha = "alpha";
		private static readonly string serverTypeBeta = "beta";
		private static readonly string serverTypeLive = "live";

		/// <summary>
		/// Canonical lowercase forms of NZDebugLevel, used by GetDebugLevelString and
		/// GetDebugLevelFromString.
		/// </summary>
		private static readonly string debugLevelVerbose = "verbose";
		private static readonly string debugLevelDebug = "debug";
		private static readonly string debugLevelError = "error";
		private static readonly string debugLevelNone = "none";

		// KR server Alpha
		private static readonly string infodeskUrlKRAlpha = "https://alpha.gameplatform.example:11401/v2/app";
		/// <summary>
		/// Each zone and server type pair has an infodesk, session and open-API address, picked by
		/// the three lookup methods below.
		/// </summary>
		private static readonly string sessionUrlKRAlpha = "ws://alpha.gameplatform.example:11411/session";
		private static readonly string openApiUrlKRAlpha = "http://alpha.gameplatform.example:11421/service";

		// KR server beta
		private static readonly string infodeskUrlKRBeta = "https://beta-infodesk-ap-northeast-1.gameplatform.example/v2/app";
		private static readonly string sessionUrlKRBeta = "wss://beta-session-ap-northeast-1.gameplatform.example/session";
		private static readonly string openApiUrlKRBeta = "https://beta-openapi.gameplatform.example/service";

		// KR server live
		private static readonly string infodeskUrlKRLive = "https://live-infodesk-ap-northeast-1.gameplatform.example/v2/app";
		private static readonly string sessionUrlKRLive = "wss://live-session-ap-northeast-1.gameplatform.example/session";
		private static readonly string openApiUrlKRLive = "https://openapi.gameplatform.example/service";

		// Global server Alpha
		private static readonly string infodeskUrlGlobalAlpha = "https://alpha.gameplatform.example:11401/v2/app";
		private static readonly string sessionUrlGlobalAlpha = "ws://alpha.gameplatform.example:11411/session";
		private static readonly string openApiUrlGlobalAlpha = "http://alpha.gameplatform.example:11421/service";

		// Global server beta
		private static readonly string infodeskUrlGlobalBeta = "https://beta-infodesk-us-west-1.gameplatform.example/v2/app";
		private static readonly string sessionUrlGlobalBeta = "wss://beta-session-us-west-1.gameplatform.example/session";
		private static readonly string openApiUrlGlobalBeta = "https://beta-openapi-us-west-1.gameplatform.example/service";

		// Global server live
		private static readonly string infodeskUrlGlobalLive = "https://live-infodesk-us-west-1.gameplatform.example/v2/app";
		private static readonly string sessionUrlGlobalLive = "wss://live-session-us-west-1.gameplatform.example/session";
		private static readonly string openApiUrlGlobalLive = "https://live-openapi-us-west-1.gameplatform.example/service";

		public string appId {
			get { return this.GetValueOrDefault<string, string> (keyAppId, null); }
		}

		public string appSecret {
			get { return this.GetValueOrDefault<string, string> (keyAppSecret, null); }
		}

		public string appVersion {
			get { return this.GetValueOrDefault<string, string> (keyAppVersion, null); }
		}

		public string market {
			get {
				var market = this.GetValueOrDefault<string, string> (keyMarket, null);
				// Null or empty is returned as is, which also keeps Substring from failing on an
				// empty string; otherwise only the first character is lowercased, e.g. "XMarket"
				// becomes "xMarket".
				if (string.IsNullOrEmpty (market)) return market;
				return market.Substring (0, 1).ToLower () + market.Substring (1);
			}
		}

		/// <summary>
		/// Parsed from the stored string on every read; a stored value must exist, since
		/// GetDebugLevelFromString calls Equals on it, and unknown text maps to None.
		/// </summary>
		public NZDebugLevel debugLevel {
			get {
				var debugLeveString = this.GetValueOrDefault<string, string> (keyDebugLevel, null);
				return GetDebugLevelFromString (debugLeveString);
			}
		}

		/// <summary>
		/// Same round trip as debugLevel: the stored string is parsed on every read, must be
		/// present, and unrecognised text falls back to Live.
		/// </summary>
		public NZServerType serverType {
			get {
				var serverTypeString = this.GetValueOrDefault<string, string> (keyServerType, null);
				return GetServerTypeFromString (serverTypeString);
			}
		}

		/// <summary>
		/// False when the key is absent.
		/// </summary>
		public bool useGameFramework {
			get { return this.GetValueOrDefault<string, bool> (keyUseGameFramework, false); }
		}

		// Private Parameters

		internal string serverZone {
			get { return this.GetValueOrDefault<string, string> (keyServerZone, null); }
		}

		/// <summary>
		/// Read back from the dictionary; the constructors fill it from explicit configuration when
		/// given, otherwise from the zone and type table, and it is null for an unknown zone.
		/// </summary>
		internal string infodeskUrl {
			get { return this.GetValueOrDefault<string, string> (keyInfodeskUrl, null); }
		}

		internal string sessionUrl {
			get { return this.GetValueOrDefault<string, string> (keySessionUrl, null); }
		}

		internal string openApiUrl {
			get { return this.GetValueOrDefault<string, string> (keyOpenApiUrl, null); }
		}

		/// <summary>
		/// serverZone must be non-null because Equals is called on it. For example ("KR", Beta)
		/// matches "kr" ignoring case and returns the KR beta address, while ("eu", Live) falls
		/// through to null.
		/// </summary>
		private string InfodeskUrl (string serverZone,
			NZServerType serverType)
		{
			if (serverZone.Equals (serverZoneKR, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return infodeskUrlKRLive;
				} else if (serverType == NZServerType.Beta) {
					return infodeskUrlKRBeta;
				} else if (serverType == NZServerType.Alpha) {
					return infodeskUrlKRAlpha;
				}
			} else if (serverZone.Equals (serverZoneGlobal, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return infodeskUrlGlobalLive;
				} else if (serverType == NZServerType.Beta) {
					return infodeskUrlGlobalBeta;
				} else if (serverType == NZServerType.Alpha) {
					return infodeskUrlGlobalAlpha;
				}
			}

			return null;
		}

		/// <summary>
		/// Same zone-then-type selection as InfodeskUrl, over the session addresses.
		/// </summary>
		private string SessionUrl (string serverZone,
			NZServerType serverType)
		{
			if (serverZone.Equals (serverZoneKR, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return sessionUrlKRLive;
				} else if (serverType == NZServerType.Beta) {
					return sessionUrlKRBeta;
				} else if (serverType == NZServerType.Alpha) {
					return sessionUrlKRAlpha;
				}
			} else if (serverZone.Equals (serverZoneGlobal, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return sessionUrlGlobalLive;
				} else if (serverType == NZServerType.Beta) {
					return sessionUrlGlobalBeta;
				} else if (serverType == NZServerType.Alpha) {
					return sessionUrlGlobalAlpha;
				}
			}

			return null;
		}

		/// <summary>
		/// Same selection again, over the open-API addresses; all three lookups must change
		/// together when a zone or type is added.
		/// </summary>
		private string OpenApiUrl (string serverZone,
			NZServerType serverType)
		{
			if (serverZone.Equals (serverZoneKR, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return openApiUrlKRLive;
				} else if (serverType == NZServerType.Beta) {
					return openApiUrlKRBeta;
				} else if (serverType == NZServerType.Alpha) {
					return openApiUrlKRAlpha;
				}
			} else if (serverZone.Equals (serverZoneGlobal, StringComparison.OrdinalIgnoreCase)) {
				if (serverType == NZServerType.Live) {
					return openApiUrlGlobalLive;
				} else if (serverType == NZServerType.Beta) {
					return openApiUrlGlobalBeta;
				} else if (serverType == NZServerType.Alpha) {
					return openApiUrlGlobalAlpha;
				}
			}

			return null;
		}

		/// <summary>
		/// Hand-built JSON-style text of the public settings plus serverZone; serverType and
		/// debugLevel go through their enum getters and back, so a stored "LIVE" prints as "live",
		/// and null values print as empty text because string.Format renders null as empty.
		/// </summary>
		public override string ToString ()
		{
			return  "{" +
				string.Format ("\"serverZone\":\"{0}\",\"serverType\":\"{1}\",\"appId\":\"{2}\",\"appSecret\":\"{3}\",\"appVersion\":\"{4}\",\"market\":\"{5}\",\"debugLevel\":\"{6}\"",
				               serverZone,
				               GetServerTypeString (serverType),
				               appId,
				               appSecret,
				               appVersion,
				               market,
				               GetDebugLevelString (debugLevel)) +
				"}";
		}


		//For SDK Onle
		internal NZConfiguration (string serverZone,
			NZServerType serverType,
			string appId,
			string appSecret,
			string appVersion,
			string market,
			NZDebugLevel debugLevel)
		{
			// Stores each argument, with enums converted to their lowercase strings, then derives
			// all three endpoints from the zone and type arguments; serverZone must be non-null
			// for those lookups.
			this [keyAppId] = appId;
			this [keyAppSecret] = appSecret;
			this [keyAppVersion] = appVersion;
			this [keyMarket] = market;
			this [keyDebugLevel] = GetDebugLevelString (debugLevel);
			this [keyServerZone] = serverZone;
			this [keyServerType] = GetServerTypeString (serverType);
			this [keyInfodeskUrl] = InfodeskUrl (serverZone, serverType);
			this [keySessionUrl] = SessionUrl (serverZone, serverType);
			this [keyOpenApiUrl] = OpenApiUrl (serverZone, serverType);
			// Sets the process-wide log level by reading debugLevel back from the dictionary, so
			// it must follow the store under keyDebugLevel above.
			NZDebug.logLevel = this.debugLevel;
		}

		//For SDK Onle
		internal NZConfiguration ()
		{
			// Loads settings from the platform's shared data, a JSON object whose "configuration"
			// entry becomes this object's whole dictionary. Any failure on the way, such as
			// unparsable JSON, a missing entry or a wrong type, is logged and swallowed, leaving
			// whatever was set before the failure.
			try {
				var sharedData = "";
				sharedData = NZPlatform.SharedData;
				NZDebug.Verbose (sharedData);
				var sharedDataDic = NZJson.JsonToObject<Dictionary<string, object>> (sharedData);
				// Replaces the backing dictionary rather than copying into it, so later reads see
				// exactly the shared configuration.
				_dictionary = (Dictionary<string, object>)(sharedDataDic ["configuration"]);
				// URLs already present in the shared data win; only missing ones are derived,
				// which needs serverZone and serverType loaded by the line above.
				this [keyInfodeskUrl] = infodeskUrl ?? InfodeskUrl (serverZone, serverType);
				this [keySessionUrl] = sessionUrl ?? SessionUrl (serverZone, serverType);
				this [keyOpenApiUrl] = openApiUrl ?? OpenApiUrl (serverZone, serverType);
				// Parses the stored debug level ignoring case, e.g. "Error" gives
				// NZDebugLevel.Error; text naming no member throws into the catch below and the
				// log level is left unchanged.
				NZDebug.logLevel = (NZDebugLevel)Enum.Parse (typeof(NZDebugLevel), (string)this [keyDebugLevel], true);
			} catch (Exception e) {
				NZDebug.Exception (e);
			}
			return;
		}

		// For Json Deserialize
		internal NZConfiguration (Dictionary<string, object> dic) : base (dic)
		{
		}

		/// <summary>
		/// Copies each entry over this configuration by key, adding new keys and replacing old
		/// ones; endpoints are not recomputed, so changing serverZone or serverType here leaves the
		/// URLs as they were unless the input also sets them.
		/// </summary>
		internal void Override (Dictionary<string, object> config)
		{
			foreach (var pair in config) {
				this [pair.Key] = pair.Value;
			}
		}

		// Private Functions

		private static string GetServerTypeString (NZServerType serverType)
		{
			// A value outside the enum, such as a cast integer, is stored as "live".
			if (serverType == NZServerType.Live) {
				return serverTypeLive;
			} else if (serverType == NZServerType.Beta) {
				return serverTypeBeta;
			} else if (serverType == NZServerType.Alpha) {
				return serverTypeAlpha;
			} else {
				return serverTypeLive; // Default
			}
		}

		private static NZServerType GetServerTypeFromString (string serverTypeStr)
		{
			// serverTypeStr must be non-null, as Equals is called on it; matching ignores case, so
			// "Beta" or "BETA" give Beta, and anything else gives Live.
			if (serverTypeStr.Equals (serverTypeLive, StringComparison.OrdinalIgnoreCase)) {
				return NZServerType.Live;
			} else if (serverTypeStr.Equals (serverTypeBeta, StringComparison.OrdinalIgnoreCase)) {
				return NZServerType.Beta;
			} else if (serverTypeStr.Equals (serverTypeAlpha, StringComparison.OrdinalIgnoreCase)) {
				return NZServerType.Alpha;
			} else {
				return NZServerType.Live; // Default
			}
		}

		private static string GetDebugLevelString (NZDebugLevel debugLevel)
		{
			// Maps each debug level to the lowercase string stored under keyDebugLevel.
			if (debugLevel == NZDebugLevel.Verbose) {
				return debugLevelVerbose;
			} else if (debugLevel == NZDebugLevel.Debug) {
				return debugLevelDebug;
			} else if (debugLevel == NZDebugLevel.Error) {
				return debugLevelError;
			} else if (debugLevel == NZDebugLevel.None) {
				return debugLevelNone;
			} else {
				return serverTypeLive; // Default
			}
		}

		private static NZDebugLevel GetDebugLevelFromString (string debugLevelStr)
		{
			// debugLevelStr must be non-null; matching ignores case, and unknown text such as
			// "warn" gives None, the same as "none".
			if (debugLevelStr.Equals (debugLevelVerbose, StringComparison.OrdinalIgnoreCase)) {
				return NZDebugLevel.Verbose;
			} else if (debugLevelStr.Equals (debugLevelDebug, StringComparison.OrdinalIgnoreCase)) {
				return NZDebugLevel.Debug;
			} else if (debugLevelStr.Equals (debugLevelError, StringComparison.OrdinalIgnoreCase)) {
				return NZDebugLevel.Error;
			} else if (debugLevelStr.Equals (debugLevelNone, StringComparison.OrdinalIgnoreCase)) {
				return NZDebugLevel.None;
			} else {
				return NZDebugLevel.None; // Default
			}
		}
	}
}
