/*
 * Represents a sign-in identity as a string-keyed dictionary holding an idp code, user id, access
 * token and provider-specific fields. Static Create* factories check the required arguments,
 * return null when one is empty, and otherwise fill the entries that the mostly read-only
 * properties expose. IsValid applies per-idp-code field rules. LoadFromPersistentStorage and
 * SaveToPersistentStorage round-trip the dictionary as JSON in Unity PlayerPrefs, under a key
 * built from server zone, server type and app id. Both refuse to act when the editor configuration
 * turns on custom device keys. ToString builds a JSON-like string whose fields depend on the idp
 * code.
 */
using System;
using System.Collections.Generic;
using GalraLin.Internal;
using GalraLin.Common;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace GalraLin.SDK
{
    [Serializable]
    public sealed class NZAccount
        : NZObject<string, object>
    {
        /// <summary>
        /// Used by the factories, which then write entries through the indexer.
        /// </summary>
        internal NZAccount()
        { }

        /// <summary>
        /// Used when loading saved JSON. The dictionary's keys must match the key names below.
        /// </summary>
        public NZAccount(Dictionary<string, object> dic) : base((IDictionary<string, object>)dic)
        {
        }

        /// <summary>
        /// These strings are the dictionary keys, and therefore the property names in saved JSON.
        /// Renaming one stops earlier saved accounts from yielding that field.
        /// </summary>
        private static readonly string keyIdpCode = "idpCode";
        private static readonly string keyUserId = "userId";
        private static readonly string keyAccessToken = "accessToken";
        private static readonly string keyPublicKeyUrl = "publicKeyUrl";
        private static readonly string keySignature = "signature";
        private static readonly string keySalt = "salt";
        private static readonly string keyTimestamp = "timestamp";
        private static readonly string keyGspAppId = "gspAppId";
        private static readonly string keyGspAppSecret = "gspAppSecret";
        private static readonly string keyNonce = "nonce";
        private static readonly string keyOculusAppId = "oculusAppId";
        private static readonly string keyOculusAppSecret = "oculusAppSecret";

        /// <summary>
        /// These codes are stored under idpCode and compared with Equals in IsValid and ToString,
        /// so the comparison is exact and case-sensitive.
        /// </summary>
        public sealed class NZIdpCode
        {
            public static readonly string Device = "zd3";
            //페이스북
            public static readonly string Facebook = "facebook";
            //애플GameCenter
            public static readonly string AppleGameCenter = "agc";
            //대만 GSP(Game Service Provider)
            public static readonly string GSP = "s";
            public static readonly string Steam = "steam";
            public static readonly string Oculus = "oculus";
        }

        /// <summary>
        /// idpCode, userId and accessToken must all be non-empty. The Game Center code additionally
        /// needs publicKeyUrl, signature and salt, and the GSP code needs gspAppId and
        /// gspAppSecret. Any other code, including an unlisted one, passes on the three base fields
        /// alone. For example, "steam" with a user id and token is valid, while "agc" without salt
        /// is not. timestamp is never checked.
        /// </summary>
        internal bool IsValid()
        {
            if (!String.IsNullOrEmpty(idpCode) && !String.IsNullOrEmpty(userId) && !String.IsNullOrEmpty(accessToken))
            {
                if (this.idpCode.Equals(NZIdpCode.AppleGameCenter))
                {
                    if (!String.IsNullOrEmpty(publicKeyUrl) && !String.IsNullOrEmpty(signature) && !String.IsNullOrEmpty(salt))
                        return true;
                }
                else if (this.idpCode.Equals(NZIdpCode.GSP))
                {
                    if (!String.IsNullOrEmpty(gspAppId) && !String.IsNullOrEmpty(gspAppSecret))
                        return true;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
		/// 다른 IdP계정으로 연동 할 때 연동 요청자가 가진 IdP 로그인 코드
		/// </summary>
        public string idpCode
        {
            // A missing key or a non-string value gives null.
            get { return this.GetValueOrDefault(keyIdpCode, (String)null); }
        }

        /// <summary>
        /// IdP Open Id
        /// </summary>
        public string userId
        {
            get { return this.GetValueOrDefault(keyUserId, (String)null); }
            set { this[keyUserId] = value; }
        }

        public string accessToken
        {
            get { return this.GetValueOrDefault(keyAccessToken, (String)null); }
        }

        /// <summary>
        /// idpCode 가 GameCenter인 경우만 필수
        /// </summary>
        public string publicKeyUrl
        {
            get { return this.GetValueOrDefault(keyPublicKeyUrl, (String)null); }
        }

        /// <summary>
        /// idpCode 가 GameCenter인 경우만 필수
        /// </summary>
        public string signature
        {
            get { return this.GetValueOrDefault(keySignature, (String)null); }
        }

        /// <summary>
        /// idpCode 가 GameCenter인 경우만 필수
        /// </summary>
        public string salt
        {
            get { return this.GetValueOrDefault(keySalt, (String)null); }
        }

        /// <summary>
        /// idpCode 가 GSP인 경우만 필수
        /// </summary>
        public string gspAppId
        {
            get { return this.GetValueOrDefault(keyGspAppId, (String)null); }
        }

        /// <summary>
        /// idpCode 가 GSP인 경우만 필수
        /// </summary>
        public string gspAppSecret
        {
            get { return this.GetValueOrDefault(keyGspAppSecret, (String)null); }
        }

        public string nonce
        {
            get { return this.GetValueOrDefault(keyNonce, (String)null); }
            set { this[keyNonce] = value; }
        }

        public string oculusAppId
        {
            get { return this.GetValueOrDefault(keyOculusAppId, (String)null); }
            set { this[keyOculusAppId] = value; }
        }

        public string oculusAppSecret
        {
            get { return this.GetValueOrDefault(keyOculusAppSecret, (String)null); }
            set { this[keyOculusAppSecret] = value; }
        }

        /// <summary>
        /// Convert accepts the UInt64 the Game Center factory stores, and any other numeric type
        /// JSON loading may produce. Any exception from the lookup or the conversion, such as an
        /// OverflowException from a negative number, is logged and gives 0.
        /// </summary>
        public UInt64 timestamp
        {
            get {
                try
                {
                    return Convert.ToUInt64(this[keyTimestamp]);
                }
                catch (System.Exception e)
                {
                    NZDebug.Exception(e);
                    return 0;
                }
            }
        }

        /// <summary>
        /// string.Format writes null values as empty text, for example "userId":"". The Game Center
        /// form leaves out accessToken and writes timestamp unquoted. The GSP form adds the app id
        /// and secret. Every other code gets only the three base fields.
        /// </summary>
        public override string ToString()
        {
            if (NZIdpCode.AppleGameCenter.Equals(idpCode))
                return "{" + string.Format("\"idpCode\":\"{0}\",\"userId\":\"{1}\",\"publicKeyUrl\":\"{2}\",\"signature\":\"{3}\",\"salt\":\"{4}\",\"timestamp\":{5}", idpCode, userId, publicKeyUrl, signature, salt, timestamp) + "}";
            else if (NZIdpCode.GSP.Equals(idpCode))
                return "{" + string.Format("\"idpCode\":\"{0}\",\"userId\":\"{1}\",\"accessToken\":\"{2}\",\"gspAppId\":\"{3}\",\"gspAppSecret\":\"{4}\"", idpCode, userId, accessToken, gspAppId, gspAppSecret) + "}";
            else
                return "{" + string.Format("\"idpCode\":\"{0}\",\"userId\":\"{1}\",\"accessToken\":\"{2}\"", idpCode, userId, accessToken) + "}";
        }

        /// <summary>
        /// In order: refuse in custom device key mode, build the storage key, read the JSON,
        /// deserialize it, then return the account only if IsValid passes. Each failed step returns
        /// null.
        /// </summary>
        internal static NZAccount LoadFromPersistentStorage()
        { 
            NZAccount account = new NZAccount(null);
            NZDebug.Verbose(account.GetType().Name);

            if (NZEditorSDKConfiguration.instance.useCustomDeviceKey == true)
            {
				NZDebug.Warning(
					"NZAccount::LoadFromPersistentStorage - Auto-login is disabled in customDeviceKey mode. Operation will be ignored."
				);
                return null;
            }

            // Any server type other than Beta or Alpha maps to "LIVE". This mapping and the key
            // format must match the save and remove methods exactly, or saved accounts are not
            // found.
            String serverZone = NZCore.instance.configuration.serverZone;
            String serverType = "LIVE";
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                serverType = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                serverType = "ALPHA";
            String appId = NZCore.instance.configuration.appId;

            // For example, zone "Z", Beta and app id "A" give the key
            // "LORRAVIO_ACCOUNT_V2_Z_BETA_A". GetString returns the null default when the key is
            // absent.
            String savedJSON = PlayerPrefs.GetString("LORRAVIO_ACCOUNT_V2" + "_" + serverZone + "_" + serverType + "_" + appId, null);
            if (String.IsNullOrEmpty(savedJSON) == true)
            {
                return null;
            }

            Dictionary<String, Object> deserialize = NZJson.JsonToObject<Dictionary<String, Object>>(savedJSON);
            if (deserialize == null)
            {
                return null;
            }

            NZAccount account2 = new NZAccount(deserialize);
            // Saved data that no longer meets the idp code's field rules is treated as absent.
            if (account2.IsValid())
            {
                return account2;
            }

            return null;
        }

        /// <summary>
        /// Builds the same key as the load and save methods and writes null over its entry.
        /// </summary>
        internal static void RemovePersistentStorage()
        {
            String serverZone = NZCore.instance.configuration.serverZone;
            String serverType = "LIVE";
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                serverType = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                serverType = "ALPHA";
            String appId = NZCore.instance.configuration.appId;

			PlayerPrefs.SetString("LORRAVIO_ACCOUNT_V2" + "_" + serverZone + "_" + serverType + "_" + appId, null);
        }

        /// <summary>
        /// Returns false in custom device key mode, when there is no dictionary, or when
        /// serialization yields empty text. Otherwise it writes the JSON and returns true. Saving
        /// does not run IsValid; loading does.
        /// </summary>
        internal Boolean SaveToPersistentStorage()
        {
            if (NZEditorSDKConfiguration.instance.useCustomDeviceKey == true)
            {
                NZDebug.Warning("NZAccount::SaveToPersistentStorage - Auto-login is disabled in customDeviceKey mode. Operation will be ignored.");
                return false;
            }

            String serverZone = NZCore.instance.configuration.serverZone;
            String serverType = "LIVE";
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                serverType = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                serverType = "ALPHA";
            String appId = NZCore.instance.configuration.appId;

            // The whole dictionary is saved, including every provider-specific entry.
            Dictionary<String, Object> serialize = this.GetDictionary();
            if (serialize == null)
            {
                return false;
            }

            String json = NZJson.ObjectToJson(serialize);
            if (String.IsNullOrEmpty(json) == true)
            {
                return false;
            }

            PlayerPrefs.SetString("LORRAVIO_ACCOUNT_V2" + "_" + serverZone + "_" + serverType + "_" + appId, json);
            return true;
        }

        // Platform Factory of NZAccount. NZAccount should be created here because it has private setter of idpCode
        internal static NZAccount CreateDeviceAccount(String userId, String accessToken)
        {
            // userId and accessToken must both be non-empty. Either one being empty returns null
            // before any account is built.
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(accessToken) == true)
            {
                return null;
            }

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.Device;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken; //to login. after connect

            return account;
        }

        /// <summary>
        /// Only userId and accessToken are checked. nonce, appId and appSecret are stored as given,
        /// even when null or empty, and IsValid treats the Oculus code like any other code.
        /// </summary>
        internal static NZAccount CreateOculusAccount(String userId, String accessToken, String nonce, String appId, String appSecret)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(accessToken) == true)
            {
                return null;
            }

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.Oculus;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken; //to login. after connect
            account[keyNonce] = nonce;
            account[keyOculusAppId] = appId;
            account[keyOculusAppSecret] = appSecret;

            return account;
        }

        /// <summary>
        /// Facebook is the only code ConnectWithAccount accepts.
        /// </summary>
        public static NZAccount CreateFacebookAccount(String userId, String accessToken)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(accessToken) == true)
            {
                return null;
            }

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.Facebook;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken;

            return account;
        }

        /// <summary>
        /// userId, publicKeyUrl, signature and salt must be non-empty. No accessToken argument is
        /// taken, because one is built from the other values.
        /// </summary>
        public static NZAccount CreateAppleGameCenterAccount(String userId, String publicKeyUrl, String signature, String salt, UInt64 timestamp)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(publicKeyUrl) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(signature) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(salt) == true)
            {
                return null;
            }

            // For example, publicKeyUrl "u", signature "s", salt "t" and timestamp 5 give
            // "u^s^t^5". The parts are also stored separately below.
            String accessToken = publicKeyUrl + "^" + signature + "^" + salt + "^" + timestamp.ToString();

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.AppleGameCenter;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken;
            account[keyPublicKeyUrl] = publicKeyUrl;
            account[keySignature] = signature;
            account[keySalt] = salt;
            // Stored as UInt64 and read back through the timestamp property.
            account[keyTimestamp] = timestamp;

            return account;
        }

        /// <summary>
        /// All four arguments must be non-empty, which are the same fields IsValid requires for the
        /// GSP code.
        /// </summary>
        public static NZAccount CreateGSPAccount(String userId, String accessToken, String gspAppId, String gspAppSecret)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(accessToken) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(gspAppId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(gspAppSecret) == true)
            {
                return null;
            }

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.GSP;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken;
            account[keyGspAppId] = gspAppId;
            account[keyGspAppSecret] = gspAppSecret;

            return account;
        }

        /// <summary>
        /// Same checks as the device and Facebook factories, with the Steam code.
        /// </summary>
        public static NZAccount CreateSteamAccount(String userId, String accessToken)
        {
            if (String.IsNullOrEmpty(userId) == true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(accessToken) == true)
            {
                return null;
            }

            NZAccount account = new NZAccount();
            account[keyIdpCode] = NZIdpCode.Steam;
            account[keyUserId] = userId;
            account[keyAccessToken] = accessToken;

            return account;
        }
    }
}
