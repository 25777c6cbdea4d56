/*
 * Offers static methods that each send one kind of log record through NZCore. Every method follows
 * the same path: authorization check, argument checks, building a request of its own kind, sending
 * it, logging success or failure, turning any exception in that logging into an InternalError
 * result and finally calling the optional callback. The methods differ only in their request
 * builder and in which arguments they require. SendEventLog is the only one that does not reject a
 * null body.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
    /// <summary>
    /// NZLogBucket
    /// </summary>
    public sealed class NZLogBucket
    {
        /// <summary>
        /// SendLog
        /// </summary>
        public static void SendLog(string code, string tag1, string tag2, Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            // Authorization is checked first, so an unauthorized call reports UnauthorizedAccess
            // even when the arguments are also invalid.
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            // Only code is required to be non-empty; tag1 and tag2 pass through unchecked and may
            // be null.
            if (NZCore.instance.AssertCallback(!string.IsNullOrEmpty(code), new NZResult(NZStatusCode.InvalidArguments, "code is invalid"), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return;

            // Unlike RegisterWhitelist, this builder is not given NZCore's auth data.
            NZSessionRequest request = NZSessionRequest.LogRequest(code, tag1, tag2, logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::SendLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::SendLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    // The server result is replaced so that the callback sees a failure whenever
                    // the logging step threw.
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                // A null callback is allowed; the request is still sent and the result only
                // logged.
                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Only eventId is validated; eventData goes to EventLogRequest unchecked and may be null.
        /// </summary>
        public static void SendEventLog(string eventId,  Dictionary<string, object> eventData, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(!string.IsNullOrEmpty(eventId), new NZResult(NZStatusCode.InvalidArguments, "eventId is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.EventLogRequest(eventId, eventData);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::SendEventLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::SendEventLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Same sequence as SendLog with no code or tags; logBody must be non-null but may be
        /// empty.
        /// </summary>
        public static void WriteActionLog(Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.WriteActionLogRequest(logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::WriteActionLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::WriteActionLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Identical checks to WriteActionLog; only the request builder differs.
        /// </summary>
        public static void WriteNetworkLog(Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.WriteNetworkLogRequest(logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::WriteNetworkLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::WriteNetworkLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Identical checks to WriteActionLog, building a round log request.
        /// </summary>
        public static void WriteRoundLog(Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.WriteRoundLogRequest(logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::WriteRoundLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::WriteRoundLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Identical checks to WriteActionLog, building an item log request.
        /// </summary>
        public static void WriteItemLog(Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.WriteItemLogRequest(logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::WriteItemLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::WriteItemLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>
        /// Identical checks to WriteActionLog, building a resource log request.
        /// </summary>
        public static void WriteResourceLog(Dictionary<string, object> logBody, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(logBody != null, new NZResult(NZStatusCode.InvalidArguments, "body is invalid"), callback)) return
                ;
            NZSessionRequest request = NZSessionRequest.WriteResourceLogRequest(logBody);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    // As in the other methods, success is logged at debug level and failure at
                    // error level before the callback runs.
                    if (result.isSuccess)
                        NZDebug.Debug("NZLogBucket::WriteResourceLog result : " + result.ToString());
                    else
                        NZDebug.Error("NZLogBucket::WriteResourceLog result : " + result.ToString());
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }
    }
}
