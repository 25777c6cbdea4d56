/*
 * Manages one process-wide game server connection. Connect builds a login request from the app
 * credentials, player id and access token, encodes it into the socket URL's prereq query and opens
 * an NZSessionConnection. SendRequest forwards requests on a background task. While the connection
 * is not yet open and authorized, it re-queues itself on the main thread for up to five seconds.
 * Message listeners are attached to the connection object, which is created early if needed so
 * they are still there when Connect opens it. A single connection-state listener is kept here and
 * told about connect, failure and Disconnect.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.SDK;
using GalraLin.SDK.Internal;
using static GalraLin.SDK.NZGameServer;

namespace GalraLin.Internal
{
    /// <summary>
    /// GameServer 세션 클래스
    /// </summary>
    internal class NZGameServerSession
    {
        /// <summary>
        /// GameServerSession 싱글톤 객체
        /// </summary>
        /// <returns>GameServerSession 싱글톤 객체</returns>
        public static NZGameServerSession instance
        {
            get
            {
                // Created on first access and reused afterwards, so every caller shares the same
                // connection and listener state.
                if (_instance == null) _instance = new NZGameServerSession();
                return _instance;
            }
        }

        private static NZGameServerSession _instance = null;

        /// <summary>
        /// GameServer 사용 가능 여부
        /// </summary>
        /// <returns>사용 가능 여부</returns>
        public static bool isEnabled
        {
            get
            {
                // Enabled only when the game framework is turned on in the core configuration, the
                // current infodesk exists and it has a gameServerAddr app option. The option's
                // value is not checked here; Connect rejects a null or empty one by throwing.
                if (!NZCore.instance.configuration.useGameFramework) return false;
                NZInfodesk infodesk = NZInfodesk.currentInfodesk;
                if (infodesk == null)
                {
                    NZDebug.Warning("NZGameServer::isEnabled - infodesk is null");
                    return false;
                }
                if (!infodesk.appOption.ContainsKey("gameServerAddr")) return false;
                return true;
            }
        }

        /// <summary>
        /// GameServer 세션 연결 객체
        /// </summary>
        /// <returns>GameServer 세션 연결 객체</returns>
        internal NZSessionConnection session { get; private set; }

        /// <summary>
        /// GameServer 연결 상태 콜백
        /// </summary>
        private Action<NZGameServerConnectionState, NZResult> connectionListener { get; set; }

        /// <summary>
        /// GameServer 연결
        /// </summary>
        /// <param name="callback">연결 시도 결과</param>
        public void Connect(Action<NZResult> callback)
        {
            // Call only after isEnabled is true; a null or empty address throws
            // InvalidOperationException instead of reaching the callback.
            string serverAddress = (string)NZInfodesk.currentInfodesk.appOption["gameServerAddr"];
            if (string.IsNullOrEmpty(serverAddress)) { throw new System.InvalidOperationException("InfodeskAppOption::gameServerAddr is null or empty."); }
            NZDebug.Verbose("NZGameServer::Connect : " + serverAddress);

            NZSessionRequest req = new NZSessionRequest("session://v2/app/login", new Dictionary<string, object>()
            {
                {"appId", NZApplication.configuration.appId},
                {"appSecret", NZApplication.configuration.appSecret},
                {"playerId", NZLocalPlayer.currentPlayer.playerId},
                {"zat", NZAuth.accessToken}
            });
            req.transactionNo = 12345678;
            // The login request travels in the connection URL itself. For this game session, the
            // connection's IsOpen stays false until a login reply with status 200 sets its
            // isAuthorized flag.
            string reqString = req.EncodedRequestString();
            if (session == null) session = new NZSessionConnection(true); // keeps the listeners registered before
            // The caller's callback runs first, then the state listener gets Connected or
            // ConnectionFailed with the same result. Both are driven by the connection's open,
            // error or close handling through the main-thread queue.
            session.Open(serverAddress + "?prereq=" + reqString, (NZResult result) => { 
                callback(result);
                if (connectionListener != null) {
                    connectionListener(result.isSuccess ? NZGameServerConnectionState.Connected : NZGameServerConnectionState.ConnectionFailed, result);
                } 
            });
        }

        /// <summary>
        /// Disconnect GameServer Socket
        /// </summary>
        public void Disconnect()
        {
            NZDebug.Verbose("NZGameServer::Close");
            if (session != null)
            {
                // Close fails every pending request with Timeout before the connection object is
                // dropped. Because the object is discarded, message listeners added to it must be
                // registered again before a later Connect.
                session.Close();
                session = null;
                // The Disconnected notice, with a 200 result, is sent only when a connection
                // existed.
                if (connectionListener != null) connectionListener(NZGameServerConnectionState.Disconnected, new NZResult(200, ""));
            }
        }

        /// <summary>
        /// Send Request to GameServer
        /// </summary>
        /// <param name="request">Session Request object</param>
        /// <param name="callback">응답 콜백</param>
        public void SendRequest(NZSessionRequest request, Action<NZResult, Dictionary<string, object>> callback)
        {
            // Start time for the five-second wait below; TickCount counts milliseconds.
            int startTick = Environment.TickCount;
            NZDebug.Verbose("NZGameServer::Request : " + request.RequestString());
            // Reported through the callback rather than thrown, unlike Connect.
            if (!isEnabled)
            {
                callback(new NZResult((int)NZPlatformErrorCode.GameServerNotEnabled, "GameServer not enabled"), new Dictionary<string, object>());
                return;
            }

            // Requires core-level authorization; the connection's own login authorization is
            // checked separately through IsOpen.
            if (NZCore.instance.isAuthorized)
            {
                NZCore.instance.asyncManager.RunAsync(() =>
                {
                    if (session != null && session.IsOpen())
                    {
                        session.Send(request, callback);
                    }
                    else
                    {
                        // isEnabled is checked again on the background task; if it has turned
                        // false by then, the callback is never invoked.
                        if (isEnabled)
                        {
                            Action runOnMainThread = null;
                            runOnMainThread = () =>
                            {
                                // Polls by re-queuing itself on each main-thread pass until the
                                // connection is open and authorized. For example, a request
                                // started at tick 1000 keeps retrying until tick 6000 and then
                                // reports Timeout.
                                if (Environment.TickCount - startTick < 5000)
                                {
                                    if (session == null || !session.IsOpen()) NZCore.instance.RunOnMainThread(runOnMainThread);
                                    else session.Send(request, callback);
                                }
                                else
                                {
                                    callback(new NZResult((int)NZPlatformErrorCode.Timeout, "GameServer::Timeout"), new Dictionary<string, object>());
                                }

                            };
                            NZCore.instance.RunOnMainThread(runOnMainThread);
                        }
                    }
                });
            }
            else
            {
                callback(new NZResult(NZResult.Code.Unauthorized), new Dictionary<string, object>());
            }
        }

        public void RegisterGameServerMessageListener(Action<string, Dictionary<string, object>> listener)
        {
            NZDebug.Verbose("NZGameServerSession::RegisterGameServerMessageListener");
            // Connect reuses this object rather than replacing it, so a listener added below is
            // still attached once the socket opens.
            if (session == null) session = new NZSessionConnection(true); // the connection's listeners, before it connects
            session.AddOnlinePushListener(listener);
        }
        public void UnregisterGameServerMessageListener(Action<string, Dictionary<string, object>> listener)
        {
            NZDebug.Verbose("NZGameServerSession::UnregisterGameServerMessageListener");
            // Without a connection there is nothing to remove.
            if (session != null) session.RemoveOnlinePushListener(listener);
        }

        public void RegisterGameServerConnectionListener(Action<NZGameServerConnectionState, NZResult> listener)
        {
            NZDebug.Verbose("NZGameServerSession::RegisterGameServerConnectionListener");
            // Only one connection listener is kept; registering replaces any earlier one.
            connectionListener = listener;
        }
        public void UnregisterGameServerConnectionListener(Action<NZGameServerConnectionState, NZResult> listener)
        {
            NZDebug.Verbose("NZGameServerSession::UnregisterGameServerConnectionListener");
            // Clears only when the same delegate is passed, so unregistering an old listener
            // cannot remove a newer one.
            if (connectionListener == listener) connectionListener = null;
        }


        public void SendPing()
        {
            NZCore.instance.asyncManager.RunAsync(new Action(() =>
            {
                NZDebug.Verbose("NZGameServerSession::SendPing");
                // Skipped silently when the connection is missing, closed or not yet authorized.
                if (session != null && session.IsOpen()) session.SendPing();
            }));
        }
    }
} // namespace GalraLin.Internal
