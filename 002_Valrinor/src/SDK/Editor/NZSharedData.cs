/*
 * Holds the SDK's shared settings, read from a JSON text asset, as one serialized instance plus a
 * public static copy of every setting. Each property setter writes both the private serialized
 * field and its static twin, so other code can read a setting through the instance or straight
 * from the static. LoadSharedData builds the instance in two passes over the same JSON. First it
 * deserializes the whole object. Then it rebuilds configuration, editorSDKConfiguration and
 * facebook by hand from a dictionary view, assigning them through the setters. The static
 * constructor triggers that load, and any failure during it leaves the instance null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using Valrinor.Base;
using Valrinor.SDK.Mock;

namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// The hidden underscore fields are the stored values. The public statics of the same names
    /// without the underscore are copies that the property setters keep in step; writing a field or
    /// a static directly skips the other.
    /// </summary>
    [Serializable]
    public class NZSharedData
    {
        // editor & runtime instances
        public static NZSharedData _instance;

        // kakao shared-config
        [SerializeField, HideInInspector]
        KakaoInjectionData _kakao;
        public static KakaoInjectionData Kakao;
        /// <summary>
        /// Plain value holder filled from the kakao part of the JSON; no field is checked for null
        /// or empty here.
        /// </summary>
        [Serializable]
        public class KakaoInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appSecret;
        }

        // for kakao shared-config
        [SerializeField, HideInInspector]
        ForKakaoInjectionData _forKakao;
        public static ForKakaoInjectionData ForKakao;
        /// <summary>
        /// Value holder for the forKakao part of the JSON; unlike KakaoInjectionData it carries a
        /// client id and secret rather than an app key.
        /// </summary>
        [Serializable]
        public class ForKakaoInjectionData
        {
            public string clientId;
            public string clientSecret;
            public string urlScheme;
        }

        // reachkakao share-config
        [SerializeField, HideInInspector]
        ReachKakaoInjectionData _reachKakao;
        public static ReachKakaoInjectionData ReachKakao;
        [Serializable]
        public class ReachKakaoInjectionData
        {
            public string urlScheme;
            public string appKey;
        }

        // for kakao2 shared-config
        [SerializeField, HideInInspector]
        ForKakao2InjectionData _forKakao2;
        public static ForKakao2InjectionData ForKakao2;
        [Serializable]
        public class ForKakao2InjectionData
        {
            public string urlScheme;
            public string appKey;
        }

        // naver shared-config
        [SerializeField, HideInInspector]
        NaverInjectionData _naver;
        public static NaverInjectionData Naver;
        [Serializable]
        public class NaverInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appSecret;
            public string appTitle;
        }

        // google shared-config
        [SerializeField, HideInInspector]
        GoogleInjectionData _google;
        public static GoogleInjectionData Google;
        /// <summary>
        /// Unlike the other provider holders, this one carries a permissions list, which its
        /// constructor starts as an empty list.
        /// </summary>
        [Serializable]
        public class GoogleInjectionData
        {
            public string urlScheme;
            public string clientID;
            public List<string> permissions;
            public string webappClientId;
            
            /// <summary>
            /// A freshly constructed object always has a non-null permissions list, so code adding
            /// to it right after construction needs no null check.
            /// </summary>
            public GoogleInjectionData()
            {
                this.permissions = new List<string>();
            }
        }
        
        // facebook shared-config
        [SerializeField, HideInInspector]
        FacebookInjectionData _facebook;
        public static FacebookInjectionData Facebook;
        /// <summary>
        /// LoadSharedData replaces the facebook object with a new one of this type, so its empty
        /// starting list is overwritten by the JSON array straight after.
        /// </summary>
        [Serializable]
        public class FacebookInjectionData
        {
            public string urlScheme;
            public string appKey;
            public string appTitle;
            public List<string> permissions;
            
            public FacebookInjectionData()
            {
                this.permissions = new List<string>();
            }
        }
        
        // etc shared-config
        [SerializeField, HideInInspector]
        bool _usePush;
        /// <summary>
        /// Every flag below pairs a hidden serialized field with a public static; only writes
        /// through the matching property keep the two equal.
        /// </summary>
        public static bool UsePush;
        [SerializeField, HideInInspector]
        bool _useDevice;
        public static bool UseDevice;
        [SerializeField, HideInInspector]
        bool _useKakao;
        public static bool UseKakao;
        [SerializeField, HideInInspector]
        bool _useForKakao;
        public static bool UseForKakao;
        [SerializeField, HideInInspector]
        bool _useForKakaoNative;
        public static bool UseForKakaoNative;
        [SerializeField, HideInInspector]
        bool _useForKakao2;
        public static bool UseForKakao2;
        [SerializeField, HideInInspector]
        bool _useForKakao2Native;
        public static bool UseForKakao2Native;
        [SerializeField, HideInInspector]
        bool _useFacebook;
        public static bool UseFacebook;
        [SerializeField, HideInInspector]
        bool _useFacebookNative;
        public static bool UseFacebookNative;
        [SerializeField, HideInInspector]
        bool _useGoogle;
        public static bool UseGoogle;
        [SerializeField, HideInInspector]
        bool _useGoogleNative;
        public static bool UseGoogleNative;
        [SerializeField, HideInInspector]
        bool _useGoogleManifest;
        /// <summary>
        /// The useGoogle setter also overwrites this static, so setting useGoogle replaces whatever
        /// useGoogleManifest stored here, while _useGoogleManifest keeps its own value.
        /// </summary>
        public static bool UseGoogleManifest;
        [SerializeField, HideInInspector]
        bool _useNaver;
        public static bool UseNaver;
        [SerializeField, HideInInspector]
        bool _useReachKakao;
        public static bool UseReachKakao;
        [SerializeField, HideInInspector]
        NZMutableConfiguration _configuration;
        public static NZMutableConfiguration Configuration;
        
        /// <summary>
        /// LoadSharedData reads every field of this class from the configuration object in the
        /// JSON, and each key there must be present or the whole load fails.
        /// </summary>
        [Serializable]
        public class NZMutableConfiguration
        {
            public string appId;
            public string appSecret;
            public string appVersion;
            public string market;
            public NZConfiguration.NZDebugLevel debugLevel;
            public bool isCustomMarket;
            public bool useTermsUI;
            public bool useGameFramework;
            public int httpTimeOutSec;
            public string serverZone;
            public string serverType;
        }

        [SerializeField, HideInInspector]
        NZEditorSDKConfiguration _editorSDKConfiguration;
        public static NZEditorSDKConfiguration EditorSDKConfiguration;
        
        /// <summary>
        /// Both fields are required keys of the editorSDKConfiguration JSON object when
        /// LoadSharedData runs.
        /// </summary>
        [Serializable]
        public class NZEditorSDKConfiguration
        {
            public bool useCustomDeviceKey;
            public string deviceKey;

        }
       
        [SerializeField, HideInInspector]
        bool _useSimulation;
        public static bool UseSimulation;
        [SerializeField, HideInInspector]
        bool _useTermsUI;
        public static bool UseTermsUI;
        [SerializeField, HideInInspector]
        string _simPath;
        public static string SimPath;
        [SerializeField, HideInInspector] 
        List<string> _permissions;
        public static List<string> Permissions;

        /// <summary>
        /// Other classes can only read this. Inside the class, LoadSharedData assigns it after
        /// deserialization and clears it on failure.
        /// </summary>
        public static NZSharedData instance
        {
            get
            {
                if (_instance == null)
                    return null;
                else
                    return _instance;
            }
            private set
            {
                _instance = value;
            }
        }
        
        /// <summary>
        /// Per-object flag that the instance constructor sets to true.
        /// </summary>
        bool initialized = false;
        
        // properties
        public KakaoInjectionData kakao
        {
            get
            {
                return _kakao;
            }
            // Assigning through the property is what keeps the static Kakao in step; writing
            // _kakao directly would leave Kakao unchanged.
            set
            {
                _kakao = Kakao = value;
            }
        }
        
        public ForKakaoInjectionData forKakao
        {
            get
            {
                return _forKakao;
            }
            set
            {
                _forKakao = ForKakao = value;
            }
        }

        public ForKakao2InjectionData forKakao2
        {
            get
            {
                return _forKakao2;
            }
            set
            {
                _forKakao2 = ForKakao2 = value;
            }
        }

        public ReachKakaoInjectionData reachKakao
        {
            get
            {
                return _reachKakao;
            }
            set
            {
                _reachKakao = ReachKakao = value;
            }
        }

        public NaverInjectionData naver
        {
            get
            {
                return _naver;
            }
            set
            {
                _naver = Naver = value;
            }
        }

        public GoogleInjectionData google
        {
            get
            {
                return _google;
            }
            set
            {
                _google = Google = value;
            }
        }

        public FacebookInjectionData facebook
        {
            get
            {
                return _facebook;
            }
            set
            {
                _facebook = Facebook = value;
            }
        }

        public bool usePush
        {
            get
            {
                return _usePush;
            }
            set
            {
                _usePush = UsePush = value;
            }
        }

        public bool useDevice
        {
            get
            {
                return _useDevice;
            }
            set
            {
                _useDevice = UseDevice = value;
            }
        }

        public bool useKakao
        {
            get
            {
                return _useKakao;
            }
            set
            {
                _useKakao = UseKakao = value;
            }
        }

        public bool useForKakao
        {
            get
            {
                return _useForKakao;
            }
            set
            {
                _useForKakao = UseForKakao = value;
            }
        }

        public bool useForKakaoNative
        {
            get
            {
                return _useForKakaoNative;
            }
            set
            {
                _useForKakaoNative = UseForKakaoNative = value;
            }
        }

        public bool useForKakao2
        {
            get
            {
                return _useForKakao2;
            }
            set
            {
                _useForKakao2 = UseForKakao2 = value;
            }
        }

        public bool useForKakao2Native
        {
            get
            {
                return _useForKakao2Native;
            }
            set
            {
                _useForKakao2Native = UseForKakao2Native = value;
            }
        }

        public bool useFacebook
        {
            get
            {
                return _useFacebook;
            }
            set
            {
                _useFacebook = UseFacebook = value;
            }
        }

        public bool useFacebookNative
        {
            get
            {
                return _useFacebookNative;
            }
            set
            {
                _useFacebookNative = UseFacebookNative = value;
            }
        }

        public bool useGoogle
        {
            get
            {
                return _useGoogle;
            }
            set
            {
                _useGoogle = UseGoogle = value;
                // The static manifest flag follows useGoogle here, but _useGoogleManifest does
                // not, so the useGoogleManifest getter can differ from UseGoogleManifest until
                // useGoogleManifest is set itself.
                UseGoogleManifest = value;
            }
        }

        public bool useGoogleNative
        {
            get
            {
                return _useGoogleNative;
            }
            set
            {
                _useGoogleNative = UseGoogleNative = value;
            }
        }

        public bool useGoogleManifest
        {
            get
            {
                return _useGoogleManifest;
            }
            set
            {
                _useGoogleManifest = UseGoogleManifest = value;
            }
        }

        public bool useNaver
        {
            get
            {
                return _useNaver;
            }
            set
            {
                _useNaver = UseNaver = value;
            }
        }

        public bool useReachKakao
        {
            get
            {
                return _useReachKakao;
            }
            set
            {
                _useReachKakao = UseReachKakao = value;
            }
        }
        public NZMutableConfiguration configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                _configuration = Configuration = value;
            }
        }

        public NZEditorSDKConfiguration editorSDKConfiguration
        {
            get
            {
                return _editorSDKConfiguration;
            }
            set
            {
                _editorSDKConfiguration = EditorSDKConfiguration = value;
            }
        }

        public bool useSimulation
        {
            get
            {
                return _useSimulation;
            }
            set
            {
                _useSimulation = UseSimulation = value;
            }
        }
        
        public bool useTermsUI
        {
            get
            {
                return _useTermsUI;
            }
            set
            {
                _useTermsUI = UseTermsUI = value;
            }
        }
        
        public string simPath
        {
            get
            {
                return _simPath;
            }
            set
            {
                _simPath = SimPath = value;
            }
        }

        public List<string> permissions
        {
            get {
                return _permissions;
            }
            // LoadSharedData uses this setter when it replaces a null list, so Permissions is
            // non-null after a successful load.
            set {
                _permissions = Permissions = value;
            }
        }
        
        
        /// <summary>
        /// With loadByResource true, the JSON comes through Unity's Resources system, which also
        /// works in player builds. With false, it is read straight from the project folder through
        /// a path relative to the working directory, which in the Editor is the project root. Once
        /// an instance exists the call does nothing, and after a failed load the instance is null,
        /// so the next call tries again.
        /// </summary>
        public static void LoadSharedData(bool loadByResource = true)
        {
            if(!Application.isEditor)
                NZDebug.Verbose("LoadSharedData : " + loadByResource.ToString());

            try
            {
                // Early exit keeps an already loaded instance, so repeated calls never reload or
                // overwrite settings changed in memory.
                if (instance != null)
                    return;
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
            
            try {
                string json = "";
                if (loadByResource)
                {
                    // Resources.Load takes the path without the .json extension and returns null
                    // when the asset is missing; reading .text then throws, which the outer catch
                    // turns into a null instance.
                    json = Resources.Load<TextAsset>("Valrinor/ValrinorSharedData").text;
                }
                else
                {
                    // Reads the same asset by its full file path, including the extension and the
                    // Resources folder.
                    json = File.ReadAllText("Assets/Resources/Valrinor/ValrinorSharedData.json");
                }

                string _json = json;
                // SDK shared data instance
                instance = NZJson.JsonToObject<NZSharedData>(_json);
                
                // Second parse of the same text as a plain dictionary, used below to read nested
                // objects by key. The casts below take nested objects to be Dictionary<string,
                // object> and arrays to be object[].
                Dictionary<string, object> categories = NZJson.JsonToObject<Dictionary<string, object>>(_json);
                
                // Guarantees a non-null list when the JSON has no permissions value, and going
                // through the setter also fills the static Permissions.
                if(instance.permissions == null)
                    instance.permissions = new List<string>();
                
                // Unity Editor not support static constructor in NZSharedData.  
                instance.configuration = new NZSharedData.NZMutableConfiguration();
                // Each key read with the indexer must exist, or KeyNotFoundException is thrown.
                // Each cast needs the exact boxed type, for example httpTimeOutSec must arrive
                // boxed as int, not long or double. Any such failure stops the load in the catch
                // below.
                Dictionary<string, object> config = (Dictionary<string, object>)categories["configuration"];
                instance.configuration.appId = (string)config["appId"];
                instance.configuration.appSecret = (string)config["appSecret"];
                instance.configuration.market = (string)config["market"];
                instance.configuration.appVersion = (string)config["appVersion"];
                // Enum.Parse matches member names case-sensitively here, so "Verbose" parses but
                // "verbose" throws ArgumentException and the load fails.
                instance.configuration.debugLevel = (NZConfiguration.NZDebugLevel)Enum.Parse(typeof(NZConfiguration.NZDebugLevel), (string)config["debugLevel"]);
                instance.configuration.serverZone = (string)config["serverZone"];
                instance.configuration.serverType = (string)config["serverType"];
                instance.configuration.useTermsUI = (bool)config["useTermsUI"];
                instance.configuration.useGameFramework = (bool)config["useGameFramework"];
                instance.configuration.isCustomMarket = (bool)config["isCustomMarket"];
                instance.configuration.httpTimeOutSec = (int)config["httpTimeOutSec"];

                // Make new EditorSDKConfiguration
                instance.editorSDKConfiguration  = new NZSharedData.NZEditorSDKConfiguration();
                Dictionary<string, object> editorSDKConfiguration = (Dictionary<string, object>)categories["editorSDKConfiguration"];
                instance.editorSDKConfiguration.deviceKey = (string)editorSDKConfiguration["deviceKey"];
                // Read only as a bool, so a JSON string such as "true" fails the cast and aborts
                // the load.
                instance.editorSDKConfiguration.useCustomDeviceKey = (bool)editorSDKConfiguration["useCustomDeviceKey"];

                // Facebook Permissions
                instance.facebook= new NZSharedData.FacebookInjectionData();
                // Facebook is the only provider object rebuilt by hand; the other provider objects
                // keep whatever the typed deserialization produced.
                Dictionary<string, object> facebook = (Dictionary<string, object>)categories["facebook"];
                // permissions must be a JSON array, and each element is cast to string, so a
                // number inside the array throws InvalidCastException.
                instance.facebook.permissions = ((object[])facebook["permissions"]).Select(x => (string)x).ToList();
                instance.facebook.appKey = (string)facebook["appKey"];
                instance.facebook.appTitle = (string)facebook["appTitle"];
                object facebookUrlScheme;
                // urlScheme is the one optional key in this block: when it is absent, the new
                // facebook object keeps a null urlScheme.
                if (facebook.TryGetValue("urlScheme", out facebookUrlScheme))
                    instance.facebook.urlScheme = (string)facebookUrlScheme;
       
                // Logs only in players, not in the Editor, and only when the loaded debug level is
                // Verbose.
                if (!Application.isEditor)
                {
                    if (instance.configuration.debugLevel == NZConfiguration.NZDebugLevel.Verbose) 
                        NZDebug.Verbose("NZSharedData loaded : appId = " + instance.configuration.appId);
                }
            }
            catch (Exception e)
            {
                // Clearing the instance lets a later LoadSharedData call retry; statics already
                // written through setters during this attempt are not reset.
                instance = null;
                NZDebug.Error("Failed to load NZSharedData");
                NZDebug.Exception(e);
            }
        }

        /// <summary>
        /// The runtime runs this once per type, before the first static member access or instance
        /// creation. It loads through Resources, so a missing or malformed asset leaves instance
        /// null until LoadSharedData is called again.
        /// </summary>
        static NZSharedData()
        {
            // load from shared resource file.
            LoadSharedData();
        }
        
        /// <summary>
        /// Runs for each new object: it marks that object initialized and logs outside the Editor.
        /// </summary>
        public NZSharedData()
        {
            // Initialize with file(NZSharedData.json) has overwritten by NZEditor(ValrinorEditor.unitypackage)
            if (initialized)
            {
                NZDebug.Verbose("AlreadyInitialized");
            }
            else
            {
                if(!Application.isEditor)
                    NZDebug.Verbose("Initialize NZSharedData");

                initialized = true;
            }
        }
    }

}
