/*
 * Answers every request in the editor without leaving the process. It parses the V1 request back
 * into a JSON list and takes its first element as the scheme. It returns the string registered for
 * that scheme in predefinedResponses, or dummyResponse when none is registered. Both fields are
 * public statics shared process-wide, so callers can set them before making requests.
 */
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal sealed class InterfaceBrokerDummy : IRequestable
    {
        /// <summary>
        /// Default reply in protocol V1 form: a code, a description and an empty content object.
        /// </summary>
        public static string dummyResponse = "[200, \"Success\", {}]";
        public static Dictionary<string, string> predefinedResponses = new Dictionary<string, string>();

        #region IGalraLin Implementation

        public bool isAsyncSupported
        {
            get { return false; }
        }

        public string protocolVersion
        {
            get { return ProtocolVersion.V1; }
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request)
        {
            TestEnv.safeRelease();

            // The V1 form must be a JSON array whose first element is the scheme string; otherwise
            // the cast below throws.
            var splitted = Base.NZJson.JsonToObject<List<object>>(request.BuildForProtocolV1());
            string scheme = (string)splitted[0];

            if (predefinedResponses.ContainsKey(scheme))
            {
                NZDebug.Verbose("request : " + request);
                NZDebug.Verbose("response : " + predefinedResponses[scheme]);
                // A registered response takes precedence over dummyResponse, and each one is
                // parsed again on every request.
                return NZRawResult.CreateFromProtocolV1(predefinedResponses[scheme]);
            }

            NZDebug.Verbose(request.BuildForProtocolV1());
            NZDebug.Verbose(dummyResponse);

            return NZRawResult.CreateFromProtocolV1(dummyResponse);
        }

        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, System.Action<NZRawResult> callback)
        {
            /*
             * not implemented
             */

            callback(null);
        }

        public void RegisterNotiHandler(string uri, System.Action<NZRawResult> callback)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        public void UnregisterNotiHandler(string uri)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        #endregion
    }
}
