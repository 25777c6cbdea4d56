/*
 * Holds the SDK initialization settings in a string-keyed map. Each property reads its key through
 * GetValueOrDefault and falls back to a fixed default when the key is absent. openAPIUrl combines
 * serverZone with serverType to choose the open API endpoint. Instances can be built only inside
 * the assembly, either empty or from a dictionary.
 */
using System;
using System.Collections.Generic;

using Valrinor.Base;

namespace Valrinor.SDK
{
    /// <summary>
    /// Parameters for Valrinor SDK initializing.
    /// </summary>
    [Serializable]
    public sealed class NZConfiguration : NZObject<string, object>
    {
        /// <summary>
        /// Keys of the backing map; changing one of these strings changes which entry the matching
        /// property reads.
        /// </summary>
        private static readonly string keyAppId = "appId";
        private static readonly string keyAppSecret = "appSecret";
        private static readonly string keyAppVersion = "appVersion";
        private static readonly string keyMarket = "market";
        private static readonly string keyDebugLevel = "debugLevel";
        private static readonly string keyServerType = "serverType";
        private static readonly string keyServerZone = "serverZone";
        private static readonly string keyUseGameFramework = "useGameFramework";


        /// <summary>
        /// Application ID of your game.
        /// </summary>
        public string appId
        {
            get { return this.GetValueOrDefault<string, string>(keyAppId, null); }
        }
        /// <summary>
        /// Application secret of your game.
        /// </summary>
        public string appSecret
        {
            get { return this.GetValueOrDefault<string, string>(keyAppSecret, null); }
        }
        /// <summary>
        /// Application version of your game.
        /// </summary>
        public string appVersion
        {
            get { return this.GetValueOrDefault<string, string>(keyAppVersion, null); }
        }
        /// <summary>
        /// Market to be published. Possible values are "Apple", "Oculus", "OneStore", or "Google".
        /// </summary>
        public string market
        {
            get { return this.GetValueOrDefault<string, string>(keyMarket, null); }
        }
        /// <summary>
        /// NZDebugLevel. Set none to hide NZ log. 
        /// </summary>
        public NZDebugLevel debugLevel
        {
            // A missing debugLevel yields Verbose, not None, so logging stays on unless the map
            // sets it explicitly.
            get { return this.GetValueOrDefault<string, NZDebugLevel>(keyDebugLevel, NZDebugLevel.Verbose); }
        }
        /// <summary>
        /// NZServerType 
        /// </summary>
        public NZServerType serverType
        {
            // A missing serverType yields Beta, so the Live endpoints are used only when Live is
            // set explicitly.
            get { return this.GetValueOrDefault<string, NZServerType>(keyServerType, NZServerType.Beta); }
        }
        public enum NZDebugLevel : int
        {
            None = 0x0,
            Verbose = 0x1,
            Debug = 0x2,
            Error = 0x3,
        }
        public enum NZServerType : int
        {
            Beta = 0,
            Live = 1
        }


        internal string serverZone
        {
            // A missing serverZone yields "KR", which selects the first branch of openAPIUrl.
            get { return this.GetValueOrDefault<string, string>(keyServerZone, "KR"); }
        }

        internal string openAPIUrl
        {
            get
            {
                // The zone is compared case-insensitively through ToLower, so "Kr" or "GLOBAL"
                // also match. For example, zone "global" with serverType Live selects the live
                // us-west-1 endpoint.
                if (serverZone.ToLower() == "kr")
                {
                    if (serverType == NZServerType.Beta) return "https://beta-openapi.gameplatform.example/service";
                    else if (serverType == NZServerType.Live) return "https://openapi.gameplatform.example/service";
                }
                else if (serverZone.ToLower() == "global")
                {
                    if (serverType == NZServerType.Beta) return "https://beta-openapi-us-west-1.gameplatform.example/service";
                    else if (serverType == NZServerType.Live) return "https://live-openapi-us-west-1.gameplatform.example/service";
                }

                // An unknown zone, or a serverType outside Beta and Live within a known zone,
                // falls through to this warning and an empty string.
                NZDebug.Warning("getOpenAPIUrl : Unknown ServerZone");
                return "";
            }
        }

        internal NZConfiguration() : base()
        {   
        }

       
        internal NZConfiguration(Dictionary<string, object> dic) : base(dic) { }

        /// <summary>
        /// Whether to use Google play games framework
        /// </summary>
        public bool useGameFramework
        {
            // Off unless the map sets it to true.
            get { return this.GetValueOrDefault<string, bool>(keyUseGameFramework, false); }
        }
    }
}
