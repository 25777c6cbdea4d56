/*
 * Wraps one WebSocketSharp socket as a request/response channel with server push. Open closes any
 * previous socket, then connects on a thread-pool task. The open, error and close events report
 * the outcome through a stored open callback queued to the main thread. Send registers each
 * request that has a callback under its transaction number, with a timeout timer. OnMessage parses
 * each frame as a JSON array of uri, header and body, routing push URIs to the listener list and
 * txNo replies to the matching transaction. A pending transaction ends through its reply, its
 * timeout or ResetTransactions, whichever removes it from the map first.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using GalraLin.Common;
using GalraLin.SDK;
using GalraLin.SDK.Internal;
using WebSocketSharp;

namespace GalraLin.Internal
{
    public sealed class NZSessionConnection
    {
        /// <summary>
        /// Push URIs are matched case-insensitively in OnMessage; both versions go to the same
        /// listeners.
        /// </summary>
        private readonly static string keyOnlinePushMessageUri_v1 = "push://v1/online/onMessage";
        private readonly static string keyOnlinePushMessageUri_v2 = "push://v2/online/onMessage";

        /// <summary>
        /// Guarded by locking the list itself; listeners are invoked on the main thread.
        /// </summary>
        private List<Action<string, Dictionary<string, object>>> onlinePushListenerList;

        /// <summary>
        /// Pending requests keyed by transaction number, guarded by lock(this). ResetTransactions
        /// swaps in a new map instead of clearing this one.
        /// </summary>
        private Dictionary<int, NZTransaction> transactions;

        /// <summary>
        /// 웹 소켓 연결 객체
        /// </summary>
        private WebSocket ws;
        public bool isGameSession { get; private set; }
        public bool isAuthorized { get; set; }

        /// <summary>
        /// 세션 오픈 완료 시 호출될 코백
        /// </summary>
        private Action<NZResult> openCallback;

        internal NZSessionConnection(bool isGameSession = false)
        {
            transactions = new Dictionary<int, NZTransaction>();
            onlinePushListenerList = new List<Action<string, Dictionary<string, object>>>();
            this.isGameSession = isGameSession;
        }

        public bool IsOpen()
        {
            if (ws == null || !ws.IsAlive) return false;
            // For a game session, a live socket still counts as closed until the login reply
            // authorizes it.
            if (isGameSession && !isAuthorized) return false;
            return true;
        }

        public void Open(string serverAddress, Action<NZResult> callback)
        {
            // Logs only the part before '?', so the prereq query with its credentials stays out of
            // the log.
            int queryIndex = serverAddress == null ? -1 : serverAddress.IndexOf('?');
            NZDebug.Verbose("NZSessionConnection::Open : " + (queryIndex < 0 ? serverAddress : serverAddress.Substring(0, queryIndex)));
            // Closing first fails the previous socket's pending transactions with Timeout and
            // detaches the field from the old socket.
            Close();

            ws = new WebSocket(serverAddress);
            ws.OnOpen += OnOpen;
            ws.OnMessage += OnMessage;
            ws.OnError += OnError;
            ws.OnClose += OnClose;

            // The socket event handlers, which run on other threads, read openCallback under the
            // same lock.
            lock (this)
            {
                openCallback = callback;
            }

            NZDebug.Verbose("WebSocket::ConnectAsync : begin");
            // Accepts the server certificate only when the platform's validation reports no policy
            // errors.
            if (ws.IsSecure) ws.SslConfiguration.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            // Trace-level socket logging is routed into NZDebug.Verbose.
            ws.Log.Level = LogLevel.Trace;
            ws.Log.Output = (data, message) =>
            {
                NZDebug.Verbose(data.Message);
            };
            // The method group binds to this socket instance, so a later Open or Close that
            // replaces ws does not change which socket connects.
            System.Threading.Tasks.Task.Run(ws.Connect); // the package's ConnectAsync needs Delegate.BeginInvoke, which .NET lacks
        }

        private void OnClose(object sender, CloseEventArgs e)
        {
            NZDebug.Verbose("WebSocket::OnClose - " + e.WasClean + " / " + e.Reason);
            // 연결 실패는 OnError 없이 OnClose 로만 온다
            lock (this) {
                // sender == ws ignores close events from a socket already replaced by a newer Open
                // or cleared by Close. Only a close that arrives while an open callback is still
                // waiting reports NetworkError with the close reason.
                if (openCallback != null && sender == ws)
                {
                    NZCore.instance.asyncManager.QueueOnMainThread(() =>
                    {
                        // Checked again because OnOpen or OnError may have used the callback
                        // before this queued action runs.
                        if (openCallback != null) openCallback(new NZResult((int)NZPlatformErrorCode.NetworkError, e.Reason));
                        openCallback = null;
                    });
                }
            }
        }

        public void Close()
        {
            ResetTransactions();
            if (ws != null)
            {
                NZDebug.Debug("WebSocket::CloseSessionAsync : " + ws.Url);
                // ws.Close is bound to the current socket before the field is cleared below, so
                // the close still reaches that socket.
                System.Threading.Tasks.Task.Run(ws.Close);
            }

            ws = null;
        }

        /// <summary>
        /// transaction 개체 목록을 정리 한다.
        /// </summary>
        public void ResetTransactions()
        {
            // Because of the swap under the lock, sends made during the reset register in the new
            // map and are not failed here.
            Dictionary<int, NZTransaction> oldTransactions;
            lock (this)
            {
                oldTransactions = transactions;
                transactions = new Dictionary<int, NZTransaction>();
            }

            foreach (var kvp in oldTransactions)
            {
                var transaction = kvp.Value;
                transaction.StopTimeoutTimer();
            }

            // Callbacks run on the main thread with Timeout and null content. An exception from
            // one is logged so the remaining callbacks still run.
            NZCore.instance.RunOnMainThread(() =>
            {
                foreach (var kvp in oldTransactions)
                {
                    var transaction = kvp.Value;
                    var callback = transaction.callback;
                    if (callback != null)
                    {
                        try
                        {
                            callback(new NZResult((int)NZPlatformErrorCode.Timeout), null);
                        }
                        catch (Exception e)
                        {
                            NZDebug.Exception(e);
                        }
                    }
                    transaction.StopTimeoutTimer();
                }

            });
        }

        private void OnOpen(object sender, EventArgs eventArgs) {
            NZDebug.Debug("NZSessionConnection::OnOpen : " + eventArgs.ToString());
            lock (this) {
                if (openCallback != null)
                {
                    NZCore.instance.asyncManager.QueueOnMainThread(() =>
                    {
                        openCallback(new NZResult(200, ""));
                        openCallback = null;
                    });
                }
                else NZDebug.Warning("NZSessionConnection::OpenCallback -> null");
            }
        }

        private void OnMessage(object sender, WebSocketSharp.MessageEventArgs messageEventArgs)
        {
            NZDebug.Debug("NZSessionConnection::OnMessage : " + messageEventArgs.Data);
            string message = messageEventArgs.Data;

            try
            {
                // Expected frame: a JSON array [uri, header, body] whose header and body are
                // objects. Any other shape throws, and the catch at the end logs it.
                List<object> parsedMessage = NZJson.JsonToObject<List<object>>(message);
                string uri = (string)parsedMessage[0];
                Dictionary<string, object> header = (Dictionary<string, object>)parsedMessage[1];
                Dictionary<string, object> body = (Dictionary<string, object>)parsedMessage[2];

                if (uri.Equals(keyOnlinePushMessageUri_v1, StringComparison.OrdinalIgnoreCase) ||
                    uri.Equals(keyOnlinePushMessageUri_v2, StringComparison.OrdinalIgnoreCase))
                {
                    Action<string, Dictionary<string, object>>[] listeners;
                    // The snapshot lets listeners be added or removed while this frame is being
                    // dispatched.
                    lock (onlinePushListenerList)
                    {
                        listeners = onlinePushListenerList.ToArray();
                    }
                    foreach (var listener in listeners)
                    {
                        // Each listener gets its own main-thread action, and its exceptions are
                        // caught, so one failing listener does not stop the others.
                        NZCore.instance.RunOnMainThread(() =>
                        {
                            if (listener != null)
                            {
                                try
                                {
                                    listener(uri, body);
                                }
                                catch (Exception e)
                                {
                                    NZDebug.Exception(e);
                                }
                            }
                        });
                    }
                }
                else
                {
                    NZCore.instance.RunOnMainThread(() =>
                    {
                        if (uri == "session://v2/app/login")
                        {
                            if (body.ContainsKey("status"))
                            {
                                // The unboxing cast requires the parser to yield status as a long.
                                // Any status other than 200 only logs an error and leaves the
                                // session unauthorized.
                                if ((long)body["status"] == 200)
                                {
                                    isAuthorized = true;
                                    NZDebug.Debug("NZGameSession::Authorized");
                                }
                                else
                                {
                                    NZDebug.Error("NZGameSession::Authorization failed : " + body["status"].ToString());
                                }
                            }
                        }

                        // Frames without txNo are dropped here, apart from the login check above.
                        if (header.ContainsKey("txNo"))
                        {
                            int transactionNo = (int)(long)header["txNo"];
                            // The number is copied into the body, so the push listeners below also
                            // receive it.
                            body.Add("txNo", transactionNo);

                            NZTransaction transaction;
                            bool pending;
                            lock (this)
                            {
                                // TryGetValue and Remove under one lock claim the transaction, so
                                // OnTimeout and ResetTransactions cannot also invoke its callback.
                                pending = transactions.TryGetValue(transactionNo, out transaction);
                                transactions.Remove(transactionNo);
                            }
                            if (pending)
                            {
                              
                                    
                                if (transaction != null)
                                {
                                    var callback = transaction.callback;
                                    transaction.StopTimeoutTimer();
                                    if (callback != null) {
                                        // A body lacking status or desc is consumed silently: the
                                        // transaction is removed and its timer stopped, but the
                                        // callback never runs.
                                        if (body.ContainsKey("status") && body.ContainsKey("desc")) {
                                            int status = (int)(long)body["status"];
                                            string description = (string)body["desc"];
                                            Dictionary<string, object> content = null;
                                            if (body.ContainsKey("content")) content = (Dictionary<string, object>)body["content"];
                                            try {
                                                callback(new NZResult(status, description), content);
                                            } catch (Exception e) {
                                                NZDebug.Exception(e);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (isGameSession) {
                                // On a game session, a txNo frame with no pending transaction goes
                                // to the push listeners. The list is iterated directly rather than
                                // through a snapshot.
                                NZDebug.Debug("GameServerMessage : " + uri);
                                foreach (var listener in onlinePushListenerList)
                                {
                                    listener(uri, body);
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception e) {
                NZDebug.Exception(e);
            }
        }

        private void OnError(object sender, ErrorEventArgs errorEventArgs)
        {
            NZDebug.Error("NZSessionConnection::OnError : " + errorEventArgs.Message);
            lock (this) {
                // Reports NetworkError with the error message only while an Open is still waiting
                // for its result.
                if (openCallback != null)
                {
                    NZCore.instance.asyncManager.QueueOnMainThread(() =>
                    {
                        openCallback(new NZResult((int)NZPlatformErrorCode.NetworkError, errorEventArgs.Message));
                        openCallback = null;
                    });
                }
            }
        }

        public void SendPing()
        {
            try
            {
                NZDebug.Debug("NZSessionConnection::SendPing()");
                bool rtn = true;
                NZDebug.Debug("NZSessionConnection::SendPing() result : " + (rtn ? "true": "false"));
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }

        /// <summary>
        /// 메시지 전송
        /// </summary>
        /// <param name="request">요청 방식</param>
        /// <param name="callback">응답 콜백</param>
        public void Send(NZSessionRequest request, Action<NZResult, Dictionary<string, object>> callback)
        {
            try
            {
                NZTransaction transaction = new NZTransaction(request, callback);
                // Requests without a callback are sent with no registration or timer. A duplicate
                // transaction number replaces the earlier entry.
                if (callback != null)
                {
                    lock (this)
                    {
                        transactions[transaction.transactionNo] = transaction;
                    }
                    NZDebug.Verbose("transaction registered : " + transaction.ToString());
                }

                var message = transaction.request.RequestString();
                NZDebug.Debug("NZSessionConnection::Send(" + message + ")");
                if (callback != null) { 
                    // The timer starts before ws.Send. If the send throws, the exception is only
                    // logged, and the registered transaction still ends through OnTimeout.
                    transaction.StartTimeoutTimer((v) => OnTimeout(v)); 
                }   
                ws.Send(message);
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }

        private void OnTimeout(NZTransaction transaction)
        {
            try
            {
                NZDebug.Error("NZSessionConnection::OnTimeout(" + transaction.ToString() + ")");
                // Removal happens on the main thread under the lock. If a reply or reset has
                // already removed the entry, the timeout does nothing, so each callback fires at
                // most once.
                NZCore.instance.RunOnMainThread(() =>
                {
                    var transactionNo = transaction.transactionNo;
                    bool pending;
                    lock (this)
                    {
                        pending = transactions.Remove(transactionNo);
                    }
                    if (pending)
                    {
                        var callback = transaction.callback;
                        if (callback != null)
                        {
                            try
                            {
                                callback(new NZResult((int)NZPlatformErrorCode.Timeout), null);
                            }
                            catch(Exception e)
                            {
                                NZDebug.Exception(e);
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }

        public void AddOnlinePushListener(Action<string, Dictionary<string, object>> listener)
        {
            try
            {
                lock (onlinePushListenerList)
                {
                    // Duplicates are allowed; a delegate added twice is called twice for each
                    // push.
                    onlinePushListenerList.Add(listener);
                }
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }

        public void RemoveOnlinePushListener(Action<string, Dictionary<string, object>> listener)
        {
            try
            {
                lock (onlinePushListenerList)
                {
                    // List.Remove drops only the first matching delegate.
                    onlinePushListenerList.Remove(listener);
                }
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }


    }
} // namespace GalraLin.Internal
