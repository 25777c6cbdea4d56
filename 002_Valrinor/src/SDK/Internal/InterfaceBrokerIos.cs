/*
 * Sends each request in protocol V1 form to a function linked into the app and parses the string
 * it returns. It also implements INotifiable: the broker forwards pushed messages to OnResponse,
 * which parses them and publishes them through a NotificationHandler that holds the handlers
 * registered by uri. Instances must come from Create, which sets up notiHandler.
 */
using System;
using System.Runtime.InteropServices;
using Valrinor.SDK.Internal.Broker;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal sealed class InterfaceBrokerIos : IRequestable, INotifiable
    {
        private NotificationHandler notiHandler { get; set; }

        public static InterfaceBrokerIos Create()
        {
            var instance = new InterfaceBrokerIos();
            instance.notiHandler = new NotificationHandler();

            return instance;
        }

        #region IGalraLin Implementation

        public bool isAsyncSupported
        {
            get { return false; }
        }

        public string protocolVersion
        {
            get { return ProtocolVersion.V1; }
        }

        #region Wrapper for framework

        /// <summary>
        /// __Internal binds to a symbol linked into the app binary itself, which is how native
        /// plugins are bound on iOS.
        /// </summary>
        [DllImport("__Internal")]
        private static extern string NZSynchronousRequest(string request);

        #endregion

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request)
        {
            NZDebug.Verbose("REQ : " + request.BuildForProtocolV1());
            // The call blocks until the native side returns. isAsyncSupported is false, so the
            // broker runs it through Async.RunAsync.
            string response = NZSynchronousRequest(request.BuildForProtocolV1());
            NZDebug.Verbose("RESP : " + response);
            return NZRawResult.CreateFromProtocolV1(response);
        }

        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback)
        {
            NZDebug.Error("InterfaceBroker::AsynchronousRequest not implemented");
            callback(null);
        }

        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            notiHandler.RegisterNotificationHandler(uri, callback);
        }

        public void UnregisterNotiHandler(string uri)
        {
            notiHandler.UnregisterNotificationHandler(uri);
        }

        public void OnResponse(string message)
        {
            NZDebug.Verbose("InterfaceBrokerIos::OnResponse : " + message);

            // Pushed messages are parsed in the compact protocol form, unlike request replies,
            // which use V1.
            var result = NZRawResult.CreateFromProtocolCompact(message);
            notiHandler.PublishMessage(result);
        }

        #endregion
    }
}
