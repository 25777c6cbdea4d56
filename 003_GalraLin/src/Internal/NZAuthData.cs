/*
 * Holds a player id, an access token and an expiry time in a dictionary, and saves or loads them
 * as JSON in PlayerPrefs. The storage key is built from the configured server zone, server type
 * and app id, so each zone and environment keeps its own login. Loading returns only data that
 * still passes IsValid. Both load and save are skipped when the editor configuration uses a custom
 * device key.
 */
using System.Collections.Generic;

using GalraLin.SDK;
using GalraLin.Common;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace GalraLin.Internal
{
    [System.Serializable]
    public sealed class NZAuthData : NZObject<string, object>
    {
        static readonly string keyPlayerId = "playerId";
        static readonly string keyValrinorAccessToken = "valrinorAccessToken";
        static readonly string keyExpiryTime = "expiryTime";

        internal bool IsValid()
        {
            // expiryTime must use the same unit that NZDateTime.GetMilliSeconds returns. The check
            // is strict, so an expiryTime equal to now already counts as invalid.
            long now = NZDateTime.GetMilliSeconds(System.DateTime.UtcNow);

            if (!string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(valrinorAccessToken) && expiryTime > now)
                return true;
            else
                return false;
        }

        #region Native
        public string playerId
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyPlayerId, null);
            }
        }

        public string valrinorAccessToken
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyValrinorAccessToken, null);
            }

            // These setters change only this object; stored data changes only when
            // SaveToPersistentStorage is called.
            set
            {
                this[keyValrinorAccessToken] = value;
            }
        }

        public long expiryTime
        {
            get
            {
                return this.GetValueOrDefault<string, long>(keyExpiryTime, 0L);
            }

            set
            {
                this[keyExpiryTime] = value;
            }
        }

        internal static NZAuthData LoadFromPersistentStorage()
        {
            if (NZEditorSDKConfiguration.instance.useCustomDeviceKey)
            {
                NZDebug.Warning("NZAuthData::LoadFromPersistentStorage - Auto-login is disabled in customDeviceKey mode. Operation will be ignored.");
                return null;
            }

            string zone = NZCore.instance.configuration.serverZone;
            string type = "LIVE";
            // Any server type other than Beta or Alpha maps to LIVE. Example: zone "ASIA", Beta
            // and app id "app1" give the key LORRAVIO_AUTHDATA_ASIA_BETA_app1.
            // RemovePersistentStorage and SaveToPersistentStorage build the same key, so all three
            // must change together.
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                type = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                type = "ALPHA";

            string appId = NZCore.instance.configuration.appId;

            string key = "LORRAVIO_AUTHDATA_" + zone + "_" + type + "_" + appId;
            string data = PlayerPrefs.GetString(key, null);
            // This check runs before parsing, so JSON conversion is never given an empty string.
            if (string.IsNullOrEmpty(data))
                return null;

            var dic = NZJson.JsonToObject<Dictionary<string, object>>(data);
            if (dic == null)
                return null;

            var tmp = new NZAuthData(dic);
            // Expired or incomplete stored data yields null instead of an unusable object, and the
            // stored entry itself is left in place.
            if (tmp.IsValid())
                return tmp;

            return null;
        }

        /// <summary>
        /// Unlike load and save, this method does not check useCustomDeviceKey, so it always
        /// targets the key for the current configuration.
        /// </summary>
        internal static void RemovePersistentStorage()
        {
            string zone = NZCore.instance.configuration.serverZone;
            string type = "LIVE";
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                type = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                type = "ALPHA";

            string appId = NZCore.instance.configuration.appId;

            string key = "LORRAVIO_AUTHDATA_" + zone + "_" + type + "_" + appId;

            // Hack:As deleting key at PlayerPrefs is not allowed for accessing pref storage directly on the native code side, set null.
            PlayerPrefs.SetString(key, null);
        }

        internal bool SaveToPersistentStorage()
        {
            if (NZEditorSDKConfiguration.instance.useCustomDeviceKey)
            {
                NZDebug.Warning("NZAuthData::SaveToPersistentStorage - Auto-login is disabled in customDeviceKey mode. Operation will be ignored.");
                return false;
            }

            string zone = NZCore.instance.configuration.serverZone;
            string type = "LIVE";
            if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Beta)
                type = "BETA";
            else if (NZCore.instance.configuration.serverType == NZConfiguration.NZServerType.Alpha)
                type = "ALPHA";

            string appId = NZCore.instance.configuration.appId;

            string key = "LORRAVIO_AUTHDATA_" + zone + "_" + type + "_" + appId;
            // Save does not call IsValid. An expired token is still written, and
            // LoadFromPersistentStorage rejects it later.
            var dic = GetDictionary();
            if (dic == null)
                return false;
            string data = NZJson.ObjectToJson(dic);
            if (string.IsNullOrEmpty(data))
                return false;

            PlayerPrefs.SetString(key, data);

            // True means the write was issued, not that the saved data is valid.
            return true;
        }
        #endregion

        internal NZAuthData(string playerId, string valrinorAccessToken, long expiryTime)
        {
            this[keyPlayerId] = playerId;
            this[keyValrinorAccessToken] = valrinorAccessToken;
            this[keyExpiryTime] = expiryTime;
        }

        internal NZAuthData(string playerId, string valrinorAccessToken, long expiryTime, string nonce, string appId, string appSecret)
        {
            this[keyPlayerId] = playerId;
            this[keyValrinorAccessToken] = valrinorAccessToken;
            this[keyExpiryTime] = expiryTime;
        }

        /// <summary>
        /// LoadFromPersistentStorage uses this constructor, so the dictionary must use the
        /// playerId, valrinorAccessToken and expiryTime keys.
        /// </summary>
        internal NZAuthData(Dictionary<string, object> dic)
            : base(dic)
        {
        }
    }
}
