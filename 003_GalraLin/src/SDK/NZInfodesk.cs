/*
 * Wraps a server-supplied key/value dictionary that describes the app's update status, service
 * status, latest version, store link, notices and terms-of-service options. Scalar properties read
 * their key and parse it again on every access. The notice list and option object are built once,
 * and only by the dictionary constructor. Status strings map to enums case-insensitively, with
 * missing or unknown text falling back to Latest and Open, and ToString maps them back to the same
 * spellings. RegisterWhitelist is a separate static call that sends one request through NZCore and
 * reports the outcome through an optional callback.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
    [Serializable]
    public sealed class NZInfodesk : NZObject<string, object>
    {
        /// <summary>
        /// Keys looked up in the backing dictionary; changing a value here changes which server
        /// field the matching property reads.
        /// </summary>
        static readonly string keyAppUpdateStatus = "appVerStatus";
        static readonly string keyAppLatestVersion = "verRecent";
        static readonly string keyAppServiceStatus = "svcStatus";
        static readonly string keyMarketUrl = "marketUrl";
        static readonly string keyNotices = "notices";
        static readonly string keyAppOption = "appOption";
        /// <summary>
        /// Returns whatever instance NZCore currently holds, so it may differ between calls if the
        /// core replaces it.
        /// </summary>
        [ResponseId("infodesk")]
        public static NZInfodesk currentInfodesk
        {
            get { return NZCore.instance.infodesk; }
        }
        /// <summary>
        /// Parsed on each read, with null passed as the fallback, so a missing key becomes Latest;
        /// for example "UPDATEREQUIRED" yields UpdateRequired.
        /// </summary>
        public NZInfodeskAppUpdateStatus appUpdateStatus
        {
            get
            {
                string appUpdateStatusStr = this.GetValueOrDefault<string, string>(keyAppUpdateStatus, null);
                return GetAppUpdateStatusFromString(appUpdateStatusStr);
            }
        }

        /// <summary>
        /// Parsed on each read; a missing key reaches the parser as null and becomes Open, not
        /// Ready.
        /// </summary>
        public NZInfodeskAppServiceStatus appServiceStatus
        {
            get
            {
                string appServiceStatusStr = this.GetValueOrDefault<string, string>(keyAppServiceStatus, null);
                return GetAppServiceStatusFromString(appServiceStatusStr);
            }
        }

        public string appLatestVersion
        {
            get { return this.GetValueOrDefault<string, string>(keyAppLatestVersion, null); }
        }

        public string marketUrl
        {
            get { return this.GetValueOrDefault<string, string>(keyMarketUrl, null); }
        }

        /// <summary>
        /// Filled only by BuildSubitems, so an instance made with the parameterless constructor
        /// keeps this null.
        /// </summary>
        public List<NZInfodeskNotice> notices
        {
            get;
            internal set;
        }

        public NZInfodeskAppOption appOption
        {
            get;
            internal set;
        }

        /// <summary>
        /// Produces JSON-shaped text, rendering both statuses through the string helpers below so
        /// they appear in the server's spelling, e.g. Latest prints as "noNeedToUpdate".
        /// </summary>
        public override string ToString()
        {
            return "{" +
                string.Format("\"appLatestVersion\":\"{0}\",\"appUpdateStatus\":\"{1}\",\"appServiceStatus\":\"{2}\",\"marketUrl\":\"{3}\",\"notices\":{4},\"appOption\":{5}",
                    appLatestVersion, GetAppUpdateStatusString(appUpdateStatus), GetAppServiceStatusString(appServiceStatus), marketUrl, NZString.GetStringFromList<NZInfodeskNotice>(notices), appOption) +
                "}";
        }
        /// <summary>
        /// Leaves notices and appOption unassigned (null), because BuildSubitems runs only in the
        /// dictionary constructor.
        /// </summary>
        internal NZInfodesk()
        {
        }

        /// <summary>
        /// The base constructor receives the dictionary first, so BuildSubitems can read the
        /// notices and option entries from it.
        /// </summary>
        internal NZInfodesk(Dictionary<string, object> dic) : base(dic)
        {
            BuildSubitems();
        }

        void BuildSubitems()
        {
            // A missing option key gives an empty dictionary, so appOption is never null after
            // this path; its properties then return null.
            appOption = new NZInfodeskAppOption(this.GetValueOrDefault<string, Dictionary<string, object>>(keyAppOption, new Dictionary<string, object>()));

            notices = new List<NZInfodeskNotice>();
            // A missing notices key gives an empty list and so an empty notices list. Each element
            // must be a Dictionary<string, object> for the cast below.
            var noticeObjList = this.GetValueOrDefault<string, List<object>>(keyNotices, new List<object>());
            foreach (var noticeObj in noticeObjList)
            {
                notices.Add(new NZInfodeskNotice((Dictionary<string, object>)noticeObj));
            }
        }

        /// <summary>
        /// Builds the request from NZCore's auth data and the given nickname; the result arrives
        /// later through the callback, not as a return value.
        /// </summary>
        public static void RegisterWhitelist(string deviceNickname, Action<NZResult> callback)
        {
            var request = NZSessionRequest.registerWhitelistRequest(NZCore.instance.authData, deviceNickname);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                // Any exception while logging replaces the server result with an InternalError
                // result carrying the exception text, so the callback still runs.
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZInfodesk::RegisterWhitelist result : " + result.ToString());
                    else
                        NZDebug.Error("NZInfodesk::RegisterWhitelist result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                // The callback is optional and is invoked at most once, after logging, with either
                // the server result or the replacement.
                if (callback != null)
                    callback(result);
            });
        }

        public enum NZInfodeskAppUpdateStatus
        {
            Latest,

            UpdateRecommended,

            UpdateRequired
        }

        public enum NZInfodeskAppServiceStatus
        {

            Ready,

            Open,

            Close
        }


        /// <summary>
        /// Inverse of GetAppUpdateStatusFromString; a value outside the three members also prints
        /// as "noNeedToUpdate".
        /// </summary>
        static string GetAppUpdateStatusString(NZInfodeskAppUpdateStatus appUpdateStatus)
        {
            if (appUpdateStatus == NZInfodeskAppUpdateStatus.Latest)
                return "noNeedToUpdate";
            else if (appUpdateStatus == NZInfodeskAppUpdateStatus.UpdateRecommended)
                return "updateRecommended";
            else if (appUpdateStatus == NZInfodeskAppUpdateStatus.UpdateRequired)
                return "updateRequired";
            return "noNeedToUpdate";
        }


        /// <summary>
        /// Comparison ignores case, and null or unrecognised text maps to Latest; for example
        /// "UpdateRecommended" becomes UpdateRecommended and "beta" becomes Latest.
        /// </summary>
        static NZInfodeskAppUpdateStatus GetAppUpdateStatusFromString(string appUpdateStatusStr)
        {
            if (appUpdateStatusStr == null)
                return NZInfodeskAppUpdateStatus.Latest;
            if (appUpdateStatusStr.Equals("noNeedToUpdate", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppUpdateStatus.Latest;
            else if (appUpdateStatusStr.Equals("updateRecommended", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppUpdateStatus.UpdateRecommended;
            else if (appUpdateStatusStr.Equals("updateRequired", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppUpdateStatus.UpdateRequired;
            return NZInfodeskAppUpdateStatus.Latest;
        }


        /// <summary>
        /// Inverse of GetAppServiceStatusFromString; a value outside the three members prints as
        /// "open".
        /// </summary>
        static string GetAppServiceStatusString(NZInfodeskAppServiceStatus appServiceStatus)
        {
            if (appServiceStatus == NZInfodeskAppServiceStatus.Ready)
                return "ready";
            else if (appServiceStatus == NZInfodeskAppServiceStatus.Open)
                return "open";
            else if (appServiceStatus == NZInfodeskAppServiceStatus.Close)
                return "close";
            return "open";
        }


        /// <summary>
        /// Comparison ignores case, and null or unrecognised text maps to Open; for example "CLOSE"
        /// becomes Close and "" becomes Open.
        /// </summary>
        static NZInfodeskAppServiceStatus GetAppServiceStatusFromString(string appServiceStatusStr)
        {
            if (appServiceStatusStr == null)
                return NZInfodeskAppServiceStatus.Open;
            if (appServiceStatusStr.Equals("ready", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppServiceStatus.Ready;
            else if (appServiceStatusStr.Equals("open", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppServiceStatus.Open;
            else if (appServiceStatusStr.Equals("close", StringComparison.OrdinalIgnoreCase))
                return NZInfodeskAppServiceStatus.Close;
            return NZInfodeskAppServiceStatus.Open;
        }

        /// <summary>
        /// The agreement properties read the terms-of-service keys; both return null when their key
        /// is absent.
        /// </summary>
        [Serializable]
        public sealed class NZInfodeskAppOption : NZObject<string, object>
        {
            static readonly string keyAgreementUrl = "termsOfServiceUrl";
            static readonly string keyAgreementVersion = "termsOfServiceVer";
            public string agreementUrl
            {
                get { return this.GetValueOrDefault<string, string>(keyAgreementUrl, null); }
            }

            public string agreementVersion
            {
                get { return this.GetValueOrDefault<string, string>(keyAgreementVersion, null); }
            }

            public override string ToString()
            {
                return "{" +
                          string.Format("\"agreementUrl\":\"{0}\",\"agreementVersion\":\"{1}\"",
                          agreementUrl, agreementVersion) +
                          "}";
            }
            internal NZInfodeskAppOption(Dictionary<string, object> dic) : base(dic)
            {
            } 
        }


        /// <summary>
        /// One notice entry from the notices list; every property reads the backing dictionary on
        /// each access.
        /// </summary>
        [Serializable]
        public sealed class NZInfodeskNotice : NZObject<string, object>
        {
            static readonly string keyNoticeId = "noticeId";
            static readonly string keyMessage = "msg";
            static readonly string keyLink = "link";
            static readonly string keyDisplayRule = "displayRule";
            static readonly string keyActionOnClose = "actionOnClose";
            public string noticeId
            {
                get { return this.GetValueOrDefault<string, string>(keyNoticeId, null); }
            }

            public string message
            {
                get { return this.GetValueOrDefault<string, string>(keyMessage, null); }
            }

            public string link
            {
                get { return this.GetValueOrDefault<string, string>(keyLink, null); }
            }

            /// <summary>
            /// Missing key falls back to None; the stored value is requested directly as the enum
            /// type.
            /// </summary>
            public NZActionOnClose actionOnClose
            {
                get { return this.GetValueOrDefault<string, NZActionOnClose>(keyActionOnClose, NZActionOnClose.None); }
            }

            /// <summary>
            /// Missing key falls back to Always.
            /// </summary>
            public NZDisplayRule displayRule
            {
                get { return this.GetValueOrDefault<string, NZDisplayRule>(keyDisplayRule, NZDisplayRule.Always); }
            }

            /// <summary>
            /// Enum properties print by member name, for example "Terminate" and "Daily".
            /// </summary>
            public override string ToString()
            {
                return "{" +
                    string.Format("\"noticeId\":\"{0}\",\"message\":\"{1}\",\"link\":\"{2}\",\"actionOnClose\":\"{3}\",\"displayRule\":\"{4}\"",
                        noticeId, message, link, actionOnClose, displayRule) +
                "}";
            }

            public enum NZDisplayRule
            {
                Once,

                Daily,

                Always
            }

            public enum NZActionOnClose
            {
                None,

                Terminate
            }

            internal NZInfodeskNotice(Dictionary<string, object> dic) : base(dic)
            {
            } 
        }
    }
}
