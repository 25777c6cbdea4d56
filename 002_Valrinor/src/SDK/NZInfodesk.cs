/*
 * Models the infodesk data returned by the platform: update status, service status, latest
 * version, market URL, an app option map and a list of notices. currentInfodesk fetches the raw
 * map through InterfaceBroker and wraps it only when the request succeeds. The dictionary
 * constructor builds the nested NZInfodeskAppOption and NZInfodeskNotice objects once, so notices
 * and appOption are fixed at construction, while the scalar properties read the map on every
 * access. RegisterWhitelist sends a device nickname, and its callback overload runs the
 * synchronous form through Async.RunAsync.
 */
using System.Collections.Generic;

using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// Represents the information delivered.
    /// </summary>
    [System.Serializable]
    public sealed class NZInfodesk : NZObject<string, object>
    {
        /// <summary>
        /// Current infodesk.
        /// Called after succeessful user authentication, this will return an Infodesk that contains information that has only been unlocked for the user's device.
        /// </summary>
        /// <value>Result of non-authenticated state.</value>
        public static NZInfodesk currentInfodesk
        {
            get 
            {
                // Any code other than Success maps to null. On success the map must sit under
                // "infodesk"; otherwise the lookup or cast throws inside the handler.
                var result = InterfaceBroker.Request<Dictionary<string, object>>(
                "Valrinor://Infodesk.getCurrentInfodesk",
                    delegate ()
                    {
                        return null;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        if(code == NZResult.NZResultCode.Success){
                            return (Dictionary<string, object>)contents["infodesk"];
                        }
                        return null;
                    },
                    null
                    ).Acquire(false).content;

                    
                    
                // A null from the handler becomes a null return, not an empty NZInfodesk, so
                // callers must check for null.
                if(result == null)
                 {
                    return null;
                }

                return new NZInfodesk(result);
            }
        }
        /// <summary>
        /// The update status.
        /// </summary>
        public enum NZInfodeskAppUpdateStatus : int
        {
            None = 0x0,
            /// <summary>
            /// Latest version.
            /// </summary>
            Latest = 0x1,
            /// <summary>
            /// Recommends updating for fixed a bug or patch event.
            /// </summary>
            UpdateRecommended = 0x2,
            /// <summary>
            /// Forcibly update due to critical security factors or game performance problems.
            /// </summary>
            UpdateRequired = 0x3
        }
        private static readonly string keyAppUpdateStatus = "appVerStatus";
        /// <summary>
        /// Gets the update status.
        /// </summary>
        /// <value>The update status.</value>
        public NZInfodeskAppUpdateStatus appUpdateStatus
        {
            get
            {
                // Server strings are mapped explicitly. For example, "updateRequired" gives
                // UpdateRequired, while a missing key (read as the empty string) or any unknown
                // string falls to Latest, so None is never returned here.
                switch (this.GetValueOrDefault<string, string>(keyAppUpdateStatus, string.Empty))
                {
                    case "noNeedToUpdate":
                        return NZInfodeskAppUpdateStatus.Latest;
                    case "updateRecommended":
                        return NZInfodeskAppUpdateStatus.UpdateRecommended;
                    case "updateRequired":
                        return NZInfodeskAppUpdateStatus.UpdateRequired;
                    default:
                        return NZInfodeskAppUpdateStatus.Latest;
                }
            }
        }

        public enum NZInfodeskAppServiceStatus : int
        {
            None = 0,

            /// <summary>
            /// Ready to Service
            /// </summary>
            Ready = 1,

            /// <summary>
            /// Servie Opened
            /// </summary>
            Open = 2,

            /// <summary>
            /// Service Closed
            /// </summary>
            Close = 3
        }
        private static readonly string keyAppServiceStatus = "svcStatus";
        public NZInfodeskAppServiceStatus appServiceStatus
        {
            // A missing svcStatus reads as Open.
            get { return this.GetValueOrDefault<string, NZInfodeskAppServiceStatus>(keyAppServiceStatus, NZInfodeskAppServiceStatus.Open); }
        }
        /// <summary>
        /// Represents app Option as object
        /// </summary>
        [System.Serializable]
        public sealed class NZInfodeskAppOption : NZObject<string, object>
        {
            private static readonly string keyAgreementUrl = "termsOfServiceUrl";
            private static readonly string keyAgreementVersion = "termsOfServiceVersion";
            /// <summary>
            /// Accepts any key and returns null when the entry is absent.
            /// </summary>
            public string Get(string key)
            {
                return this.GetValueOrDefault<string, string>(key, null);
            }

            /// <summary>
            /// Built only by BuildSubitems, from the "appOption" sub-map.
            /// </summary>
            internal NZInfodeskAppOption(Dictionary<string, object> dic) : base(dic) { }
        }

        [System.Serializable]
        public sealed class NZInfodeskNotice : NZObject<string, object>
        {
            private static readonly string keyNoticeId = "noticeId";
            private static readonly string keyMessage = "msg";
            private static readonly string keyLink = "link";
            private static readonly string keyDisplayRule = "displayRule";
            private static readonly string keyActionOnClose = "actionOnClose";

            public string noticeId
            {
                get { return this.GetValueOrDefault<string, string>(keyNoticeId, null); }
            }

            /// <summary>
            /// Notice Message
            /// </summary>
            public string message
            {
                get { return this.GetValueOrDefault<string, string>(keyMessage, null); }
            }

            /// <summary>
            /// Notice Url Link
            /// </summary>
            public string link 
            {
                get { return this.GetValueOrDefault<string, string>(keyLink, null); }
            }

            public enum NZActionOnClose: int {
                None = 0,
                Terminate = 1
            }

            public NZActionOnClose actionOnClose
            {
                // A missing actionOnClose reads as None.
                get { return this.GetValueOrDefault<string, NZActionOnClose>(keyActionOnClose, NZActionOnClose.None); }
            }

            /// <summary>
            /// NZGamePopupDisplayRule
            /// </summary>
            public enum NZDisplayRule
            {
                /// <summary>
                /// None
                /// </summary>
                None,
                /// <summary>
                /// Display Once
                /// </summary>
                Once,
                /// <summary>
                /// Display Daily
                /// </summary>
                Daily,
                /// <summary>
                /// Display every Execution
                /// </summary>
                Always,
            }

            public NZDisplayRule displayRule
            {
                // A missing displayRule reads as Always, not None.
                get { return this.GetValueOrDefault<string, NZDisplayRule>(keyDisplayRule, NZDisplayRule.Always); }
            }

            internal NZInfodeskNotice(Dictionary<string, object> dic) : base(dic) { }
        }

        /// <summary>
        /// Gets the latest app version.
        /// </summary>
        /// <value>Latest version Value. If there is no update, return current version.</value>
        public string appLatestVersion
        {
            // A missing verRecent yields the string "0.0.0".
            get { return this.GetValueOrDefault<string, string>(keyAppLatestVersion, "0.0.0"); }
        }
        private static readonly string keyAppLatestVersion = "verRecent";
        /// <summary>
        /// Gets the market URL.
        /// </summary>
        /// <value>Infodesk Market Url.</value>
        public string marketUrl
        {
            get { return this.GetValueOrDefault<string, string>(keyMarketUrl, null); }
        }
        private static readonly string keyMarketUrl = "marketUrl";

        /// <summary>
        /// List of Notices.
        /// </summary>
        public List<NZInfodeskNotice> notices { get; internal set; }
        private static readonly string keyNotices = "notices";
        
        /// <summary>
        /// Gets the option.
        /// </summary>
        /// <value>The application option.</value>
        public NZInfodeskAppOption appOption { get; internal set; }
        private static readonly string keyAppOption = "appOption";

        /// <summary>
        /// This constructor does not run BuildSubitems, so an instance created through it has null
        /// notices and appOption.
        /// </summary>
        internal NZInfodesk() : base()
        { }

        internal NZInfodesk(Dictionary<string, object> dic) : base(dic) {
            BuildSubitems();
        }

        void BuildSubitems()
        {
            // A missing appOption yields an empty option object whose Get returns null for every
            // key.
            appOption = new NZInfodeskAppOption(this.GetValueOrDefault<string, Dictionary<string, object>>(keyAppOption, new Dictionary<string, object>()));
            
            notices = new List<NZInfodeskNotice>();
            // A missing notices key yields an empty array, which leaves the list empty but never
            // null.
            var noticeDics = this.GetValueOrDefault<string, Dictionary<string, object>[]>(keyNotices, new Dictionary<string, object>[0]);
            foreach (var noticeDic in noticeDics)
            {
                notices.Add(new NZInfodeskNotice(noticeDic));
            }
        }

        public static NZResult RegisterWhitelist(string deviceNickname)
        {
            using (new Logger())
            {
                // Unlike the Auth calls, this uses the synchronous Request with no response mapper
                // and calls Acquire with false.
                return InterfaceBroker.Request("Valrinor://Infodesk.registerWhitelist", delegate ()
                {
                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    _params.Add("deviceNickname", deviceNickname);
                    return _params;
                }, null).Acquire(false);
            }
        }

        public static void RegisterWhitelist(string deviceNickname, System.Action<NZResult> callback)
        {
            // The callback form wraps the synchronous overload in Async.RunAsync, which passes the
            // resulting NZResult to the callback.
            Async.RunAsync(()=> RegisterWhitelist(deviceNickname), callback);
        }
    }
}
