/*
 * Holds editor SDK settings as a string-keyed dictionary behind one lazily created shared
 * instance. The default constructor parses the JSON in NZPlatform.SharedData and uses its
 * "editorSDKConfiguration" entry as the backing dictionary. If that fails, it falls back to a
 * dictionary with useCustomDeviceKey set to false. NZAccount checks useCustomDeviceKey before
 * loading or saving accounts.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.Internal;
using GalraLin.SDK;

namespace GalraLin
{
    // Singleton
    [Serializable]
    internal class NZEditorSDKConfiguration
        : NZObject<string, object>
    {
        private static NZEditorSDKConfiguration _instance = null;

        /// <summary>
        /// The first read builds the instance from shared data. Assigning null through the setter
        /// makes the next read build it again.
        /// </summary>
        internal static NZEditorSDKConfiguration instance
        {
            get
            {
                if (_instance == null)
                    _instance = new NZEditorSDKConfiguration();

                return _instance;
            }

            set { _instance = value; }
        }

        private static readonly string keyDeviceKey = "deviceKey";
        private static readonly string keyUseCustomDeviceKey = "useCustomDeviceKey";

        internal bool useCustomDeviceKey
        {
            // A missing key or a non-bool value reads as false.
            get { return this.GetValueOrDefault(keyUseCustomDeviceKey, false); }
        }

        internal string deviceKey
        {
            get { return this.GetValueOrDefault(keyDeviceKey, ""); }
        }

        internal NZEditorSDKConfiguration()
        {
            try
            {
                string sharedData = "";

                //获取注入的参数
                sharedData = NZPlatform.SharedData;
                NZDebug.Verbose(sharedData);
                Dictionary<string, object> sharedDataDictionary = NZJson.JsonToObject<Dictionary<string, object>>(sharedData);
                // A JSON parse failure, a missing "editorSDKConfiguration" key or an entry that is
                // not a Dictionary<string, object> all throw here and land in the catch.
                this._dictionary = (Dictionary<string, object>)sharedDataDictionary["editorSDKConfiguration"];
            }
            catch (System.Exception e)
            {
                NZDebug.Exception(e);

                // The fallback holds only useCustomDeviceKey = false, so deviceKey reads as "".
                this._dictionary = new Dictionary<string, object>
            {
                { "useCustomDeviceKey", false },
            };
            }
        }

        internal NZEditorSDKConfiguration(Dictionary<string, object> dic) : base((IDictionary<string, object>)dic)
        {
            var serverZone = NZApplication.configuration.serverZone;
            var serverType = NZApplication.configuration.serverType;
        }
    }
}
