/*
 * Parses incoming JSON packets into one shape: code, description, content and, for V2, scheme and
 * transaction number. Each Create method records which protocol built the result, and a parse
 * error becomes a ClientException result instead of an exception.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal {
    internal class NZRawResult
    {
        #region Properties
        public string rawstring { get; private set; }
        public int txNo { get; private set; }
        public int code { get; private set; }
        public string scheme { get; private set; }
        public string description { get; private set; }
        public Dictionary<string, object> content { get; private set; }
        public string protocolVersion { get; private set; }
        #endregion

        #region Queries
        public bool isNotiMessage { get { return scheme != null && scheme.StartsWith("Noti://"); } }
        #endregion

        #region Static
        public static NZRawResult CreateFromProtocolCompact(string json) {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolCompact : " + json);
            var rv = new NZRawResult(ProtocolVersion.Compact);
            rv.rawstring = json;

            try {
                var obj = NZJson.JsonToObject<List<object>>(json);
                // Compact packets are [scheme, content] with no status, so the code is fixed at
                // 200.
                rv.scheme = (string)obj[0];
                rv.content = (Dictionary<string, object>)obj[1];
                rv.code = 200;
                rv.description = "No description provided";
            }
            catch (Exception e) {
                rv = CreateFromException(e);
            }

            return rv;
        }

        public static NZRawResult CreateFromProtocolV1(string json) {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV1 : " + json);
            var rv = new NZRawResult(ProtocolVersion.V1);
            rv.rawstring = json;

            try {
                var obj = NZJson.JsonToObject<List<object>>(json);
                rv.code = (int)obj[0];
                rv.description = (string)obj[1];
                // V1 packets are [code, desc] or [code, desc, content]; a two-item packet gets an
                // empty content dictionary.
                if (obj.Count < 3) {
                    rv.content = new Dictionary<string, object>();
                } else {
                    rv.content = (Dictionary<string, object>)obj[2];
                }
            }
            catch (Exception e) {
                rv = CreateFromException(e);
            }

            return rv;
        }

        public static NZRawResult CreateFromProtocolV2(string json) {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV2 : " + json);
            var rv = new NZRawResult(ProtocolVersion.V2);
            rv.rawstring = json;

            try {
                var obj = NZJson.JsonToObject<List<object>>(json);

                rv.scheme = (string)obj[0];
                var txno = (Dictionary<string, object>)obj[1];
                rv.txNo = (int)txno["txNo"];
                var result = (Dictionary<string, object>)obj[2];

                rv.code = (int)result["status"];
                rv.description = (string)result["desc"];
                rv.content = (Dictionary<string, object>)result["content"];
            }
            catch (Exception e) {
                // Fields read before the failure are carried over, so the error can still be
                // matched to a pending request by txNo or to a noti handler by scheme; unread
                // fields stay null or 0.
                var scheme = rv.scheme;
                var txNo = rv.txNo;
                rv = CreateFromException(e);
                rv.scheme = scheme;
                rv.txNo = txNo;
            }

            return rv;
        }

        public static NZRawResult CreateFromException(Exception e)
        {
            // Tagged V1 whichever parser failed; content is an empty dictionary, so callers can
            // read it without a null check.
            var rv = new NZRawResult(ProtocolVersion.V1);
            rv.code = NZResult.NZResultCode.ClientException;
            rv.description = e.Message;
            rv.content = new Dictionary<string, object>();

            UnityEngine.Debug.LogException(e);

            return rv;
        }

        public static NZRawResult CreateFromRawData(int code, string description, Dictionary<string, object> content) {
            var rv = new NZRawResult(ProtocolVersion.V1);
            rv.code = code;
            rv.description = description;
            rv.content = content;
            return rv;
        }
        #endregion

        /// <summary>
        /// Private, so instances come only from the factory methods above.
        /// </summary>
        private NZRawResult(string protocolVersion) {
            this.protocolVersion = protocolVersion;
        }
    }
}
