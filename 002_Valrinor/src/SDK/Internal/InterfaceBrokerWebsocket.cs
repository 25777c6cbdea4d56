using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using Valrinor.Base;
using WebSocketSharp;
using WebSocketSharp.Server;
using System.Diagnostics;
using UnityEngine;
using Debug = System.Diagnostics.Debug;
using Random = UnityEngine.Random;

namespace Valrinor.SDK.Internal
{
    internal class InterfaceBrokerWebsocket : IRequestable {
        /// <summary>
        /// Static, so shared by every instance: SetupServer sets these and Initialize reads them to
        /// build the URL.
        /// </summary>
        private static int websocketPort;
        private static string websocketPath;

        public bool isAsyncSupported {
            get {
                return true;
            }
        }

        public string protocolVersion {
            get {
                return ProtocolVersion.V2;
            }
        }

        public static InterfaceBrokerWebsocket Create() {
            var c = new InterfaceBrokerWebsocket();
            if( c.Initialize() ) {
                return c;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Keyed by txNo, filled by AsynchronousRequest and drained once per response by
        /// OnResponseMessage; both dictionaries are created only after the plugin has connected.
        /// </summary>
        private Dictionary<int, Action<NZRawResult>> pendingRequests { get; set; }
        private Dictionary<string, Action<NZRawResult>> notiHandlers { get; set; }
        /// <summary>
        /// Set by NZNativeSession.OnOpen, so the most recent connection is the one requests are
        /// sent to.
        /// </summary>
        private NZNativeSession client { get; set; }
        private bool initialized = false;
        /// <summary>
        /// Set by OnOpen; Initialize blocks on it until the plugin's connection arrives.
        /// </summary>
        private AutoResetEvent initializedEvent { get; set; }
        private WebSocketServer server;

        private static DynamicAndroidJavaClass unity;
        private static DynamicAndroidJavaClass plugin;
        private static object activity;
        private static readonly string targetKlassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";
        private static int retryCount = 0;

        private static string CreateSessionPath()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // BitConverter gives "0A-FF-...", so dropping dashes and lowercasing turns 16 random
            // bytes into "/" plus 32 hex digits, e.g. {0x0A, 0xFF} becomes "/0aff".
            return "/" + BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        private bool SetupServer()
        {
            WebSocketServer wssv;

            websocketPath = CreateSessionPath();
            retryCount = 0;

            while (true)
            {
               // Unity's integer Random.Range excludes the maximum, so ports fall in 10000 to
               // 41999.
               websocketPort = Random.Range(10000, 42000);
               NZDebug.Verbose("InterfaceBrokerWebSocket::SetupServer - PORT " + websocketPort + ", RETRY " + retryCount);

               wssv = new WebSocketServer(websocketPort);
               // The factory gives each incoming connection its own session bound to this broker.
               wssv.AddWebSocketService<NZNativeSession>(websocketPath, () => new NZNativeSession(this));
                try
                {
                    wssv.Start();
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    NZDebug.Warning("SocketException " + e.Message);
                    // Only a SocketException from Start is retried; the third one ends setup, so
                    // at most three ports are tried.
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        NZDebug.Warning("InterfaceBrokerWebSocket::SetupServer - Setup failed");
                        return false;
                    }
                    continue;
                }
                break;
            }

            NZDebug.Verbose("InterfaceBrokerWebSocket::SetupServer - PORT " + wssv.Port + ", LISTENEING " + wssv.IsListening);
            server = wssv;
            return true;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private bool Initialize() {
            // These asserts use System.Diagnostics.Debug, so they run only in builds with DEBUG
            // defined.
            Debug.Assert(!initialized);
            Debug.Assert(Application.platform == RuntimePlatform.Android);

            NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize");
            try {
                initializedEvent = new AutoResetEvent(false);
                unity = new DynamicAndroidJavaClass ("com.unity3d.player.UnityPlayer");
                plugin = new DynamicAndroidJavaClass (targetKlassName);
                activity = unity.GetStatic ("currentActivity", DynamicAndroidJavaClass.GetAndroidJavaObjectType());

                // The server has to be listening before the plugin is given the URL it will
                // connect to.
                if (!SetupServer()) return false;

                object[] param = {activity, "ws://localhost:" + websocketPort + websocketPath};

                NZDebug.Verbose("JNINative::Initialize - Invoke(" + param[1] + ")");
                bool rv = plugin.CallStatic<bool>("initialize", param);
                NZDebug.Verbose("JNINative::Initialize - " + rv);
                
                if(!rv) { server.Stop(); return false; }
                NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize - Begin Wait");
                // Waits up to 3000 ms for OnOpen; a plugin that returns true from initialize but
                // never connects gives false and a stopped server.
                bool result = initializedEvent.WaitOne(3000);
                if (!result)
                {
                    NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize - Wait timeout");
                    server.Stop();
                    return false;
                }

                NZDebug.Verbose("InterfaceBrokerWebSocket::Initialize - End Wait");

                pendingRequests = new Dictionary<int, Action<NZRawResult>>();
                notiHandlers = new Dictionary<string, Action<NZRawResult>>();
                initialized = true;
            }
            catch(Exception e) {
                NZDebug.Exception(e);
                // server is still null if the exception came before SetupServer finished.
                if (server != null) server.Stop();
                return false;
            }

            return true;
        }

        #region IRequestable Interface
        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback) {
            // The callback is stored before sending so a response arriving at once on the socket
            // thread still finds it; an equal txNo replaces the earlier entry.
            NZLockGuard.Lock(pendingRequests, "InterfaceBrokerWebSocket::AsynchronousRequest", () => {
                pendingRequests[req.txNo] = callback;
            });

            client.SendRequest(req);
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req) {
            // Only the asynchronous path exists, matching isAsyncSupported.
            throw new NotSupportedException();
        }

        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback) {
            NZLockGuard.Lock(notiHandlers, "InterfaceBrokerWebSocket::RegisterNotiHandler", () => {
                if (notiHandlers.ContainsKey(uri))
                    NZDebug.Warning("InterfaceBrokerWebSocket::RegisterNotiHandler - uri(" + uri + ") already registered.");
                // A repeat registration for the same uri warns and then replaces the earlier
                // handler.
                notiHandlers[uri] = callback;
            });
        }

        public void UnregisterNotiHandler(string uri) {
            NZLockGuard.Lock(notiHandlers, "InterfaceBrokerWebSocket::UnregisterNotiHandler", () => {
                if (!notiHandlers.ContainsKey(uri))
                    NZDebug.Warning("InterfaceBrokerWebSocket::RegisterNotiHandler - uri(" + uri + ") not registered.");
                notiHandlers.Remove(uri);
            });
        }

        /// <summary>
        /// UnregisterNotiHandlers
        /// </summary>
        public void UnregisterNotiHandlers() {
            NZLockGuard.Lock(notiHandlers, "InterfaceBrokerWebSocket::UnregisterNotiHandler", () => {
                notiHandlers.Clear();
            });
        }
        #endregion

        internal void OnNotiMessage(NZRawResult result) {
            // Lookup and handler call both happen on the main thread, and the handler runs while
            // the dictionary lock is held.
            NZApplication.asyncManager.QueueOnMainThread(() => {
                NZLockGuard.Lock(notiHandlers, "InterfaceBrokerWebSocket::OnNotiMessage", () => {
                    if (notiHandlers.ContainsKey(result.scheme))
                        notiHandlers[result.scheme](result);
                    else
                        NZDebug.Warning("InterfaceBrokerWebSocket::OnNotiMessage - Unregistered uri " + result.scheme);
                });
            });
        }

        internal void OnResponseMessage(NZRawResult result) {
            Action<NZRawResult> callback = null;

            NZLockGuard.Lock(pendingRequests, "InterfaceBrokerWebSocket::OnResponseMessage", () => {
                if (!pendingRequests.ContainsKey(result.txNo)) {
                    NZDebug.Error("InterfaceBrokerWebSocket::OnResponseMessage - invalid txNo");
                }
                else {
                    callback = pendingRequests[result.txNo];
                    // Removing the entry means each txNo is answered once; a repeat finds nothing
                    // and is logged as invalid.
                    pendingRequests.Remove(result.txNo);
                }
            });

            if (callback == null) {
                NZDebug.Error("InterfaceBrokerWebSocket::OnResponseMessage - callback -> null!");
                return;
            }

            // The callback runs on the main thread, outside the lock.
            NZApplication.asyncManager.QueueOnMainThread(() => {
                callback(result);
            });
        }

        /// <summary>
        /// One plugin connection: it sends requests on its socket and forwards each text frame it
        /// receives to the broker.
        /// </summary>
        public class NZNativeSession : WebSocketBehavior
        {
            private InterfaceBrokerWebsocket parent { get; set; }
            private bool isAuthorized { get; set; }

            public NZNativeSession(InterfaceBrokerWebsocket parent) {
                this.parent = parent;
            }

            public void SendRequest(NZRawRequest request) {
                var requestStr = request.BuildForProtocolV2();
                NZDebug.Verbose(requestStr);
                Send(requestStr);
            }

            #region Handler
            protected override void OnOpen()
            {
                NZDebug.Verbose("InterfaceBrokerWebsocket::OnOpen");
                // client is set before the event, so Initialize sees it once its wait returns.
                parent.client = this;
                parent.initializedEvent.Set();
                isAuthorized = false;
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                NZDebug.Verbose("InterfaceBrokerWebsocket::OnMessage - " + e.Data);
                try
                {
                    // Parse errors come back as a ClientException result instead of throwing, so a
                    // malformed frame still reaches a callback through whatever scheme and txNo
                    // were read.
                    var result = NZRawResult.CreateFromProtocolV2(e.Data);
                    if (result.isNotiMessage)
                        parent.OnNotiMessage(result);
                    else
                        parent.OnResponseMessage(result);
                }
                catch (Exception ex)
                {
                    NZDebug.Error("Failed to create NZRawResult from response");
                    NZDebug.Error(e.Data);
                    NZDebug.Exception(ex);
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
            }
            #endregion           
        }
    }
}
