/*
 * Keeps one process-wide core that owns the session connection, the signed-in account with its
 * auth data, and the infodesk settings, and drives login, resume, logout and token refresh over
 * that session. Start loads stored credentials and, when both exist, runs
 * ConnectAndUpdateInfodeskAndLogin, which opens the session, fetches the infodesk, logs in and
 * loads the local player, each step only after the one before it succeeds. Requests go through
 * SendRequest, which works on the async manager and, if the session is closed, hops to the main
 * thread to Resume before sending. A successful login starts heartbeat and ping timers on the
 * Unity controller, and their calls into SendHeartbeat and SendPing keep the session open and the
 * token fresh. Failures reach callers as NZResult values, and argument checks queue their error
 * callbacks to the main thread through AssertCallback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GalraLin.Common;
using GalraLin.SDK;

namespace GalraLin.Internal
{
    public sealed class NZCore
    {
        /// <summary>
        /// Backing field for the lazily created singleton; it stays null until the instance getter
        /// is first read.
        /// </summary>
        static NZCore _instance = null;

        /// <summary>
        /// Created on first read of the configuration property, so code that goes through the
        /// property never sees null, while direct reads of this field rely on the property having
        /// been read earlier.
        /// </summary>
        private NZConfiguration _configuration;

        private NZAsyncManager _asyncManager;
        private NZSessionConnection _sessionConnection;
        /// <summary>
        /// Filled only by UpdateLocalPlayer after a successful login, and cleared together with the
        /// account and auth data by RemoveAuthData.
        /// </summary>
        private NZLocalPlayer _localPlayer;
        /// <summary>
        /// Set only after the server accepts a login or connect request, so a non-null value here
        /// means the server has seen this account in the current process.
        /// </summary>
        private NZAccount _account;
        /// <summary>
        /// Holds the player id, access token and expiry time from the last login; RefreshZAT
        /// changes the token and expiry in place instead of replacing the object.
        /// </summary>
        private NZAuthData _authData;
        /// <summary>
        /// Numbered from 1 by StartHeartbeat and increased after every heartbeat sent, so each
        /// login begins a new count.
        /// </summary>
        private long _heartbeatSequence;
        /// <summary>
        /// Kept in seconds: the infodesk value arrives in milliseconds and is divided by 1000, and
        /// SendHeartbeat multiplies it back by 1000 when building the request.
        /// </summary>
        private float _heartbeatInterval;
        /// <summary>
        /// Set to a fixed value in StartPing and passed unchanged to the controller's ping timer.
        /// </summary>
        private float _pingInterval;

        /// <summary>
        /// Replaced by either infodesk update path and read by the session timeout and heartbeat
        /// interval getters, which fall back to the defaults below while it is null.
        /// </summary>
        private NZInfodesk _infodesk;

        /// <summary>
        /// Used when the infodesk is missing, has no sdk section or no sessionTimeout entry, or
        /// reading it throws.
        /// </summary>
        private static readonly float defaultSessionTimeoutSecond = 10.0f;
        /// <summary>
        /// Used when the infodesk gives no heartbeatInterval; with this value the heartbeat request
        /// reports 120000 milliseconds.
        /// </summary>
        private static readonly float defaultHeartbeatIntervalSecond = 120.0f;

        /// <summary>
        /// Creates the core on first access, which in turn runs the constructor's side effects: the
        /// system singleton and the Unity game object are made at that moment.
        /// </summary>
        public static NZCore instance
        {
            get
            {
                if (_instance == null)
                    _instance = new NZCore();
                return _instance;
            }
        }

        internal NZCore()
        {
            // The async manager must exist before anything else, because every callback path,
            // including AssertCallback, queues work through it.
            _asyncManager = new NZAsyncManager();
            // The session is only built here, not opened; ConnectAndUpdateInfodeskAndLogin opens
            // it with the configured sessionUrl.
            _sessionConnection = new NZSessionConnection(false);

            NZSystemInternal.CreateInstance();

            // The Unity game object hosts the controller that later runs the heartbeat and ping
            // timers; while that controller is null, the start and stop calls below are skipped.
            NZUnity.instance.CreateValrinorGameObject();
        }

        /// <summary>
        /// The setter accepts null, in which case the next read builds a fresh default
        /// configuration.
        /// </summary>
        public NZConfiguration configuration
        {
            get
            {
                if (_configuration == null)
                    _configuration = new NZConfiguration();
                return _configuration;
            }

            set
            {
                _configuration = value;
            }
        }

        public NZAsyncManager asyncManager
        {
            get
            {
                return _asyncManager;
            }
        }

        public NZSessionConnection sessionConnection
        {
            get
            {
                return _sessionConnection;
            }
        }

        /// <summary>
        /// Tears down in a fixed order: game server session first when enabled and asked for, then
        /// the main session, then both timers, so no timer fires against a closed session that is
        /// already gone. Passing false leaves the game server session connected.
        /// </summary>
        public void CloseSession(bool closeGameServerSession = true)
        {
            if(NZGameServerSession.isEnabled & closeGameServerSession)
            {
                NZGameServerSession.instance.Disconnect();
            }

            _sessionConnection.Close();

            StopHeartbeat();

            StopPing();
        }

        /// <summary>
        /// Sends a session request, reconnecting first when needed. A null request is rejected with
        /// code 4000 queued to the main thread. Otherwise the check runs on the async manager; if
        /// the session is open the request goes straight out, and if not the code moves to the main
        /// thread, runs Resume, and sends only when Resume succeeds, else it hands Resume's result
        /// to the callback with null content. The callback may be null, as heartbeats use.
        /// </summary>
        public void SendRequest(NZSessionRequest request, Action<NZResult, Dictionary<string, object>> callback)
        {
            NZDebug.Enter("NZCore::SendRequest");

            if (AssertCallback(request != null, new NZResult(4000, "request is null"), null, callback)) return;

            _asyncManager.RunAsync(() =>
            {
                if (_sessionConnection.IsOpen())
                {
                    _sessionConnection.Send(request, callback);
                }
                else
                {
                    // Resume touches account state and may start device login, so it is queued to
                    // the main thread instead of running on the async worker.
                    RunOnMainThread(() =>
                    {
                        Resume(result =>
                        {
                            if (result.isSuccess)
                            {
                                _sessionConnection.Send(request, callback);
                            }
                            else
                            {
                                if (callback != null)
                                    callback(result, null);
                            }
                        });
                    });
                }
            });

            NZDebug.Leave("NZCore::SendRequest");
        }

        /// <summary>
        /// Anything that changes core state from an async callback should come through here so it
        /// runs on the main thread.
        /// </summary>
        public void RunOnMainThread(Action action)
        {
            _asyncManager.QueueOnMainThread(action);
        }

        /// <summary>
        /// Returns true when the check fails, so callers write "if (AssertCallback(...)) return;".
        /// On failure the error is logged from param and the callback is queued to the main thread
        /// rather than called inline, so the caller has returned before the callback runs; a null
        /// callback is tolerated. Calling ToString on param means a null param would throw.
        /// </summary>
        public bool AssertCallback<T>(bool expression, T param, Action<T> callback)
        {
            if (!expression)
            {
                NZDebug.Error("NZCore::AssertCallback called : " + param.ToString());
                _asyncManager.QueueOnMainThread(() => {
                    if (callback != null)
                        callback(param);
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two-argument form used by SendRequest, where the second value is the response content
        /// and is passed as null on failure.
        /// </summary>
        public bool AssertCallback<T1, T2>(bool expression, T1 param1, T2 param2, Action<T1, T2> callback)
        {
            if (!expression)
            {
                NZDebug.Error("NZCore::AssertCallback called : " + param1.ToString());
                _asyncManager.QueueOnMainThread(() => {
                    if (callback != null)
                        callback(param1, param2);
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when auth data exists and reports itself valid and an account is set; the
        /// local player is not required, so this can be true before UpdateLocalPlayer finishes.
        /// </summary>
        public bool isAuthorized
        {
            get
            {
                return _authData != null && _authData.IsValid() && _account != null;
            }
        }

        /// <summary>
        /// Always clears the in-memory account, auth data and local player; stored copies are
        /// erased only when persistent is true, so a temporary failure can keep them for the next
        /// Start.
        /// </summary>
        private void RemoveAuthData(bool persistent)
        {
            _account = null;
            _authData = null;
            _localPlayer = null;

            if (persistent)
            {
                NZAccount.RemovePersistentStorage();
                NZAuthData.RemovePersistentStorage();
            }
        }

        /// <summary>
        /// Entry point for starting or restarting the core. It first closes any session and timers,
        /// then loads stored credentials. With either piece missing it only fetches the infodesk
        /// over HTTP and reports false. With both present it logs in; device accounts first redo
        /// device login to get a fresh user id and token. The callback gets the infodesk result,
        /// not the login result, plus whether the core ended up authorized, so a failed login still
        /// shows as a successful infodesk with false.
        /// </summary>
        public void Start(Action<NZResult, bool> callback)
        {
            CloseSession();

            NZDebug.Verbose("NZCore::Start()");
         
            var account = NZAccount.LoadFromPersistentStorage();
            var authData = NZAuthData.LoadFromPersistentStorage();

            if (authData == null || account == null)
            {
                NZDebug.Debug("authData or account is null");
                UpdateInfodeskViaHTTP((NZResult infodeskResult) =>
                {
                    if (callback != null) callback(infodeskResult, false);
                });                
            }
            else
            {
                // For device accounts the stored account is replaced by one built from the device
                // login result, while the stored auth data is kept and sent with it.
                if (account.idpCode.Equals(NZAccount.NZIdpCode.Device))
                {
                    NZDeviceAuth.Login((bool isLogin, string userId, string accessToken) => {
                        if (isLogin)
                        {
                            account = NZAccount.CreateDeviceAccount(userId, accessToken);
                            ConnectAndUpdateInfodeskAndLogin(account, authData, (NZResult infodeskResult, NZResult loginResult) =>
                            {
                                if (callback != null) callback(infodeskResult, NZCore.instance.isAuthorized);
                            });
                        }
                        else
                        {
                            if (callback != null)
                            {
                                // Device login failed; reported as code 1001 without touching the
                                // session or stored data.
                                NZResult result = new NZResult(1001);
                                callback(result, false);
                            }
                        }
                    });
                }
                else
                {
                    ConnectAndUpdateInfodeskAndLogin(account, authData, (NZResult infodeskResult, NZResult loginResult) =>
                    {
                        if (callback != null) callback(infodeskResult, NZCore.instance.isAuthorized);
                    });
                }
            }
        }

        public NZLocalPlayer localPlayer
        {
            get
            {
                return _localPlayer;
            }
        }

        public NZAccount account
        {
            get
            {
                return _account;
            }
        }

        public NZAuthData authData
        {
            get
            {
                return _authData;
            }
        }

        /// <summary>
        /// Runs the full chain open session, update infodesk, login, load local player, stopping at
        /// the first failure. The callback always gets two results: on open failure the open result
        /// twice; on infodesk failure the infodesk result and null; on login failure the infodesk
        /// result and the login result; on success the infodesk result and the local player result.
        /// Resume relies on that null to fall back to the first value.
        /// </summary>
        internal void ConnectAndUpdateInfodeskAndLogin(NZAccount account, NZAuthData authData, Action<NZResult, NZResult> callback)
        {
            NZDebug.Verbose("NZCore::ConnectAndUpdateInfodeskAndLogin(" + account + ", " + authData + ")");
         
            // Reads the URL through the configuration indexer under the key sessionUrl and casts
            // it to string, so a value of another type throws here.
            string url = (string)NZCore.instance.configuration["sessionUrl"];
            _sessionConnection.Open(url, (NZResult x) =>
            {
                if (!x.isSuccess)
                {
                    if (callback != null) callback(x, x);
                    return;
                }
                UpdateInfodesk((NZResult infodeskResult) =>
                {
                    if (infodeskResult.isSuccess)
                    {
                        Login(account, authData, (NZResult loginResult) =>
                        {
                            if (loginResult.isSuccess)
                            {
                                UpdateLocalPlayer((NZResult localPlayerResult) =>
                                {
                                    if (callback != null) callback(infodeskResult, localPlayerResult);
                                });
                            }
                            else
                            {
                                if (callback != null) callback(infodeskResult, loginResult);
                            }
                        });
                    }
                    else
                    {
                        if (callback != null) callback(infodeskResult, null);
                    }
                });
            });
        }

        /// <summary>
        /// Logs in with the given account and stored auth data. On success the server's player
        /// record must have a player id, else code 2003; the account takes the server's idpId as
        /// user id except for GSP accounts, then the account and a new auth data from zat and
        /// zatExpiryTime are stored in memory and on disk and the timers start. On failure codes
        /// 401 and 406 also erase stored credentials, and the session is closed in every failure
        /// case.
        /// </summary>
        private void Login(NZAccount account, NZAuthData authData, Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::Login(" + account + ", " + authData + ")");
 
            // An invalid account is reported as 4000 with the message shown, whichever check
            // failed.
            if (AssertCallback(account != null && account.IsValid(), new NZResult(4000, "account is null"), callback)) return;

            NZSessionRequest request = NZSessionRequest.LoginRequest(account, authData);
            SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                    {
                        // Casting content["player"] throws if the key is missing, which the catch
                        // below turns into code 4001.
                        NZPlayer player = new NZPlayer((Dictionary<string, object>)content["player"]);
                        if (player == null || string.IsNullOrEmpty(player.playerId))
                        {
                            // Returns here without the final callback below, so callers get
                            // exactly one call with 2003.
                            if (callback != null) callback(new NZResult(2003));
                            return;
                        }

                        string idpId = (string)((Dictionary<string, object>)content["player"])["idpId"];
                        if (!account.idpCode.Equals(NZAccount.NZIdpCode.GSP))
                        {
                            if (!string.IsNullOrEmpty(idpId))
                                account.userId = idpId;
                        }

                        // The account is kept only now, after the player record checks out, so a
                        // rejected login never changes the current account.
                        _account = account;

                        var zat = (string)content["zat"];
                        // The expiry is cast to long, matching how SendHeartbeat compares it
                        // against the current time in milliseconds.
                        var expiryTime = (long)content["zatExpiryTime"];

                        _authData = new NZAuthData(player.playerId, zat, expiryTime);

                        _account.SaveToPersistentStorage();
                        _authData.SaveToPersistentStorage();

                        // Timers start only after the new auth data is in place, since
                        // SendHeartbeat and SendPing stop themselves when isAuthorized is false.
                        StartHeartbeat();
                        StartPing();
                      
                        NZDebug.Debug("NZCore::Login result : " + result.ToString());
                    }
                    else
                    {
                        // Only codes 401 and 406 wipe stored credentials; any other failure clears
                        // memory but leaves the stored copies for a later Start.
                        RemoveAuthData(result.code == 401 ||
                                        result.code == 406);

                        CloseSession();

                        NZDebug.Error("NZCore::Login result : " + result.ToString());
                    }
                }
                catch (System.Exception e)
                {
                    NZDebug.Exception(e);
                    // Any exception, including missing keys or wrong casts in the response, is
                    // logged and replaces the result with code 4001 carrying the exception text.
                    result = new NZResult(4001, e.ToString());
                }

                if (callback != null) callback(result);
            });
        }

        /// <summary>
        /// Links the given account to the signed-in player. It needs isAuthorized, otherwise 3002,
        /// and sends a connect request with the current auth data. On success the given account
        /// replaces the current one and is stored; on failure nothing changes.
        /// </summary>
        internal void Connect(NZAccount account, Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::Connect(" + account + ")");

            if (AssertCallback(isAuthorized, new NZResult(3002), callback)) return;

            NZSessionRequest request = NZSessionRequest.FacebookConnectRequest(account, _authData);
            SendRequest(request, (result, content) =>
            {
                if (result.isSuccess)
                {
                    _account = account;
                    _account.SaveToPersistentStorage();

                    NZDebug.Debug("NZCore::Connect result : " + result.ToString());
                }
                else
                    NZDebug.Error("NZCore::Connect result : " + result.ToString());

                if (callback != null) callback(result);
            });
        }

        /// <summary>
        /// Signs out with the current token. Both an invalid account and invalid auth data give
        /// 3002 without any request. On success all credentials are erased, stored ones included,
        /// and the session and timers are closed; on failure state stays as it was. Exceptions
        /// become code 4001.
        /// </summary>
        internal void Logout(Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::Logout()");

            if (AssertCallback(_account != null && _account.IsValid(), new NZResult(3002), callback)) return;
            if (AssertCallback(_authData != null && _authData.IsValid(), new NZResult(3002), callback)) return;

            NZSessionRequest request = NZSessionRequest.ZATLogoutRequest(_authData);
            SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                    {
                        RemoveAuthData(true);

                        CloseSession();
       
                        NZDebug.Debug("NZCore::Logout result : " + result.ToString());
                    } 
                    else
                        NZDebug.Error("NZCore::Logout result : " + result.ToString());
                }
                catch (System.Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(4001, e.ToString());
                }

                if (callback != null) callback(result);
            });
        }
        
        /// <summary>
        /// Reconnects with the account and auth data already in memory. If either is missing, the
        /// callback gets code 200 with the message shown and nothing else happens. Device accounts
        /// first redo device login and replace the in-memory account. The chain's second result is
        /// reported, or the infodesk result when that second result is null. SendRequest and
        /// SendPing call this, so a closed session leads back here.
        /// </summary>
        public void Resume(Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::Resume()");

            if (AssertCallback(_account != null, new NZResult(200, "account is null (this is not an error)"), callback)) return;
            if (AssertCallback(_authData != null, new NZResult(200, "authData is null (this is not an error)"), callback)) return;

            if (account.idpCode.Equals(NZAccount.NZIdpCode.Device))
            {
                NZDeviceAuth.Login((bool isLogin, string userId, string accessToken) => {
                    if (isLogin)
                    {
                        // The new device account is assigned to the field before the chain starts,
                        // so the account property read on the next line is already the fresh one.
                        _account = NZAccount.CreateDeviceAccount(userId, accessToken);
                        ConnectAndUpdateInfodeskAndLogin(account, _authData, (NZResult infodeskRes, NZResult result) =>
                        {
                            if (result == null) result = infodeskRes;
                            if (result.isSuccess)
                                NZDebug.Debug("NZCore::Resume result : " + result.ToString());
                            else
                                NZDebug.Error("NZCore::Resume result : " + result.ToString());

                            if (callback != null) callback(result);
                        });
                    }
                    else
                    {
                        // Device login failed; code 1001 is logged and passed on without changing
                        // the session.
                        var result = new NZResult(1001);

                        if (result.isSuccess)
                            NZDebug.Debug("NZCore::Resume result : " + result.ToString());
                        else
                            NZDebug.Error("NZCore::Resume result : " + result.ToString());

                        if (callback != null) callback(result);
                    }
                });
            }
            else
            {
                ConnectAndUpdateInfodeskAndLogin(account, _authData, (NZResult infodeskRes, NZResult result) =>
                {
                    if (result == null) result = infodeskRes;
                    if (result.isSuccess)
                        NZDebug.Debug("NZCore::Resume result : " + result.ToString());
                    else
                        NZDebug.Error("NZCore::Resume result : " + result.ToString());

                    if (callback != null) callback(result);
                });
            }
        }

        /// <summary>
        /// Loads the local player after login using the current auth data, with 3002 when account
        /// or auth data is invalid. When the game server session is enabled, the result of its
        /// Connect goes to the callback instead of this request's result, so the caller's
        /// completion waits for that connection.
        /// </summary>
        private void UpdateLocalPlayer(Action<NZResult> callback)
        {
            if (AssertCallback(_account != null && _account.IsValid(), new NZResult(3002), callback)) return;
            if (AssertCallback(_authData != null && _authData.IsValid(), new NZResult(3002), callback)) return;

            NZSessionRequest request = NZSessionRequest.LocalPlayerRequest(_authData);
            SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                    {
                        // The player is stored before the game server connects, so it is set even
                        // if that connection fails.
                        _localPlayer = new NZLocalPlayer((Dictionary<string, object>)content["player"]);
                        NZDebug.Debug("NZCore::UpdateLocalPlayer result : " + result.ToString());

                        if (NZGameServerSession.isEnabled)
                        {
                            NZGameServerSession.instance.Connect(callback);
                        }
                        else
                            callback(result);
                    }
                    else
                    {
                        NZDebug.Error("NZCore::UpdateLocalPlayer result : " + result.ToString());
                        callback(result);
                    }
                }
                catch (System.Exception e)
                {
                    NZDebug.Exception(e);
                    // Exceptions, including a missing player key, are reported as 4001 with the
                    // exception text.
                    result = new NZResult(4001, e.ToString());
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Reads sdk.sessionTimeout from the infodesk, given in milliseconds, and returns seconds;
        /// for example 30000 gives 30.0. A missing section or entry gives the 10 second default,
        /// and a value that is not a long, or an sdk entry that is not a dictionary, throws inside
        /// and also falls back to the default.
        /// </summary>
        internal float sessionTimeoutFromInfodesk
        {
            get
            {
                try
                {
                    if (_infodesk != null)
                    {
                        if (_infodesk.ContainsKey("sdk"))
                        {
                            var sdk = _infodesk["sdk"] as Dictionary<string, object>;
                            if (sdk.ContainsKey("sessionTimeout"))
                            {
                                return (long)sdk["sessionTimeout"] / 1000f;
                            }
                        }
                    }

                    return defaultSessionTimeoutSecond;
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    return defaultSessionTimeoutSecond;
                }
            }
        }

        /// <summary>
        /// Same lookup for sdk.heartbeatInterval: 60000 milliseconds gives 60.0 seconds, and
        /// anything missing or of the wrong type gives 120 seconds. A value of 0 or less is
        /// returned as is, and StartHeartbeat then leaves the timer off.
        /// </summary>
        float heartbeatIntervalFromInfodesk
        {
            get
            {
                try
                {
                    if (_infodesk != null)
                    {
                        if (_infodesk.ContainsKey("sdk"))
                        {
                            var sdk = _infodesk["sdk"] as Dictionary<string, object>;
                            if (sdk.ContainsKey("heartbeatInterval"))
                            {
                                return (long)sdk["heartbeatInterval"] / 1000f;
                            }
                        }
                    }

                    return defaultHeartbeatIntervalSecond;
                }
                catch (Exception e)
                {
                    NZDebug.Exception(e);
                    return defaultHeartbeatIntervalSecond;
                }
            }
        }

        /// <summary>
        /// Stops any running timer first so a repeated login never leaves two heartbeats. The
        /// sequence is reset to 1 and the interval read from the infodesk at this moment, so later
        /// infodesk changes take effect only at the next login.
        /// </summary>
        private void StartHeartbeat()
        {
            StopHeartbeat();

            _heartbeatSequence = 1;
            _heartbeatInterval = heartbeatIntervalFromInfodesk;

            if (_heartbeatInterval > 0)
            {
                NZDebug.Debug("NZCore::StartHeartbeat heartbeatInterval(" + _heartbeatInterval + ")");

                if (NZUnity.instance.controller != null)
                    NZUnity.instance.controller.StartHeartbeat(_heartbeatInterval);
            }
        }

        private void StopHeartbeat()
        {
            NZDebug.Debug("NZCore::StopHeartbeat");
            if (NZUnity.instance.controller != null) NZUnity.instance.controller.StopHeartbeat();
        }

        /// <summary>
        /// Called by the heartbeat timer. Without authorization it stops the timer. Otherwise it
        /// sends a heartbeat with the next sequence number and the interval in milliseconds, with
        /// no callback, then refreshes the token once it expires within 20 minutes.
        /// </summary>
        internal void SendHeartbeat()
        {
            if (!isAuthorized)
            {
                StopHeartbeat();
            }
            else
            {
                NZSessionRequest request = NZSessionRequest.HeartbeatRequest(_authData, _heartbeatSequence++, (long)(_heartbeatInterval * 1000));
                SendRequest(request, null);

                // 만료 20분 전 ZAT 갱신
                long nowMilliseconds = NZDateTime.GetMilliSeconds(DateTime.UtcNow);
                // 60000 times 20 is 1,200,000 milliseconds. With expiry 15 minutes ahead, now plus
                // this is later than expiry, so a refresh is sent; with expiry an hour ahead
                // nothing happens.
                long afterTwentyMinutes = nowMilliseconds + (60000*20);

                // Since this check runs once per heartbeat, a refresh happens on the first beat
                // that falls inside the 20 minute window and again on later beats until a new
                // expiry moves it out.
                if (afterTwentyMinutes > _authData.expiryTime)
                    RefreshZAT(null);
            }
        }

        /// <summary>
        /// Restarts the ping timer with a fixed interval; the greater-than-zero check can only pass
        /// with this value.
        /// </summary>
        private void StartPing( )
        {
            StopPing();

            _pingInterval = 5;
            
            if (_pingInterval > 0)
            {
                NZDebug.Debug("NZCore::StartPing pingInterval(" + _pingInterval + ")");

                if (NZUnity.instance.controller != null)
                    NZUnity.instance.controller.StartPing(_pingInterval);
            }
        }

        private void StopPing()
        {
            NZDebug.Debug("NZCore::StopPing");
            if (NZUnity.instance.controller != null) NZUnity.instance.controller.StopPing();
        }

        /// <summary>
        /// Called by the ping timer. Without authorization it stops the timer. Otherwise it checks
        /// the session on the async manager and, if it has closed, queues a Resume on the main
        /// thread with no callback, so the outcome is only logged.
        /// </summary>
        internal void SendPing()
        {
            if (!isAuthorized)
            {
                StopPing();
            }
            else
            {
                asyncManager.RunAsync(() =>
                {
                    NZDebug.Enter("NZCore::SendPing");

                    if (!_sessionConnection.IsOpen())
                    {
                        RunOnMainThread(() =>
                        {
                            Resume(null);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Gets a new token for the current auth data, with 3002 when account or auth data is
        /// invalid. On success the token and expiry are overwritten in the existing auth data and
        /// stored. On failure memory is cleared, stored data too for 401 or 406, and the session
        /// and timers are closed. Exceptions become 4001. Called with null from SendHeartbeat.
        /// </summary>
        internal void RefreshZAT(Action<NZResult> callback)
        {
            if (AssertCallback(_account != null && _account.IsValid(), new NZResult(3002), callback)) return;
            if (AssertCallback(_authData != null && _authData.IsValid(), new NZResult(3002), callback)) return;

            NZSessionRequest request = NZSessionRequest.ZATRefreshRequest(_authData);
            SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                    {
                        _authData.valrinorAccessToken = (string)content["zat"];
                        _authData.expiryTime = (long)content["zatExpiryTime"];
                        _authData.SaveToPersistentStorage();

                        NZDebug.Debug("NZCore::RefreshZAT result : " + result.ToString());
                    }
                    else
                    {
                        RemoveAuthData( 
                            result.code == 401 ||
                            result.code == 406);

                        CloseSession();

                        NZDebug.Error("NZCore::RefreshZAT result : " + result.ToString());
                    }
                }
                catch (System.Exception e)
                {
                    NZDebug.Exception(e);
                    result = new NZResult(4001, e.ToString());
                }

                if (callback != null) callback(result);
            });
        }

        public NZInfodesk infodesk
        {
            get
            {
                return _infodesk;
            }
        }

        /// <summary>
        /// Fetches the infodesk over plain HTTP, used by Start when no session can be opened yet.
        /// Each required setting is checked in order and the first empty one gives 4000 with its
        /// name. The URL gets appId, appVer, sdkVer, os, market, lang and deviceId as query
        /// parameters. The callback gets the server's status and desc, 2003 when status is missing,
        /// or 1001 when the request fails or returns nothing.
        /// </summary>
        void UpdateInfodeskViaHTTP(Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::UpdateInfodeskViaHTTP");

            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.infodeskUrl),
                               new NZResult(4000, "invalid infodeskUrl"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.appId),
                               new NZResult(4000, "invalid appId"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.appVersion),
                               new NZResult(4000, "invalid appVersion"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZUnity.sdkVersion),
                               new NZResult(4000, "invalid sdkVersion"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.os),
                               new NZResult(4000, "invalid os"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.market),
                               new NZResult(4000, "invalid market"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.languageCode),
                               new NZResult(4000, "invalid languageCode"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.deviceId),
                               new NZResult(4000, "invalid deviceId"), 
                               callback)) return;

            StringBuilder url = new StringBuilder(NZCore.instance.configuration.infodeskUrl);
            url.Append("?appId=" + NZCore.instance.configuration.appId);
            url.Append("&appVer=" + NZCore.instance.configuration.appVersion);
            url.Append("&sdkVer=" + NZUnity.sdkVersion);
            url.Append("&os=" + NZSystemInternal.instance.os);
            url.Append("&market=" + NZCore.instance.configuration.market);
            url.Append("&lang=" + NZSystemInternal.instance.languageCode);
            url.Append("&deviceId=" + NZSystemInternal.instance.deviceId);

            // The configuration property was read in the checks above, so the field is set by now.
            // Alpha servers use a blocking request on the async manager and then return to the
            // main thread; other types use the NZWWW request.
            if (_configuration.serverType == NZConfiguration.NZServerType.Alpha)
            {
                _asyncManager.RunAsync(() =>
                {
                    string httpResponse = NZHttpRequest.GetResponse(url.ToString());
                
                    _asyncManager.QueueOnMainThread(() =>
                    {
                        NZResult infodeskResult = null;

                        if (!string.IsNullOrEmpty(httpResponse))
                        {
                            // The response must parse to a dictionary; the infodesk is replaced
                            // only when content is present and not null, so a response without it
                            // keeps the earlier infodesk.
                            var infodeskDic = NZJson.JsonToObject<Dictionary<string, object>>(httpResponse);
                          
                            if (infodeskDic.ContainsKey("content") && infodeskDic["content"] != null)
                                _infodesk = new NZInfodesk((Dictionary<string, object>)infodeskDic["content"]);

                            if (infodeskDic.ContainsKey("status"))
                            {
                                // The status is cast through long to int, so it must be parsed as
                                // a long, and desc must be a string or null, else the cast throws.
                                infodeskResult = new NZResult((int)(long)infodeskDic["status"], (string)infodeskDic["desc"]);
                                NZDebug.Debug("NZCore::UpdateInfodesk result : " + infodeskResult);
                            }
                            else
                            {
                                infodeskResult = new NZResult(2003);
                                NZDebug.Error("NZCore::UpdateInfodesk result : " + infodeskResult);
                            }
                        }
                        else
                        {
                            infodeskResult = new NZResult(1001, "Infodesk request fail");
                            NZDebug.Error("NZCore::UpdateInfodesk result : " + infodeskResult);
                        }
                        
                        if (callback != null) callback(infodeskResult);
                    });
                    
                });
            }
            else
            {
                NZWWW.Request(url.ToString(), NZWWW.NZHttpMethod.Get, null, null, (bool res, string text) =>
                {
                    NZResult infodeskResult = null;

                    // Here a false request flag counts as failure even when text came back.
                    if (res && !string.IsNullOrEmpty(text))
                    {
                        var infodeskDic = NZJson.JsonToObject<Dictionary<string, object>>(text);

                        if (infodeskDic.ContainsKey("content") && infodeskDic["content"] != null)
                            _infodesk = new NZInfodesk((Dictionary<string, object>)infodeskDic["content"]);

                        if (infodeskDic.ContainsKey("status"))
                        {
                            infodeskResult = new NZResult((int)(long)infodeskDic["status"], (string)infodeskDic["desc"]);
                            NZDebug.Debug("NZCore::UpdateInfodesk result : " + infodeskResult);
                        }
                        else
                        {
                            infodeskResult = new NZResult(2003);
                            NZDebug.Error("NZCore::UpdateInfodesk result : " + infodeskResult);
                        }
                    }
                    else
                    {
                        infodeskResult = new NZResult(1001, "Infodesk request fail");
                        NZDebug.Error("NZCore::UpdateInfodesk result : " + infodeskResult);
                    }

                    if (callback != null) callback(infodeskResult);
                });
            }
        }

        /// <summary>
        /// Fetches the infodesk over the open session instead of HTTP, as the second step of
        /// ConnectAndUpdateInfodeskAndLogin. It checks the same settings as the HTTP path except
        /// the infodesk URL, each failing with 4000 and its name. On success the whole response
        /// content becomes the new infodesk; on failure the old one stays.
        /// </summary>
        private void UpdateInfodesk(Action<NZResult> callback)
        {
            NZDebug.Verbose("NZCore::UpdateInfodesk");

            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.appId),
                               new NZResult(4000, "invalid appId"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.appVersion),
                               new NZResult(4000, "invalid appVersion"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZUnity.sdkVersion),
                               new NZResult(4000, "invalid sdkVersion"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.os),
                               new NZResult(4000, "invalid os"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZCore.instance.configuration.market),
                               new NZResult(4000, "invalid market"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.languageCode),
                               new NZResult(4000, "invalid languageCode"), 
                               callback)) return;
            if (AssertCallback(!string.IsNullOrEmpty(NZSystemInternal.instance.deviceId),
                               new NZResult(4000, "invalid deviceId"), 
                               callback)) return;

            NZSessionRequest request = NZSessionRequest.InfodeskRequest();
            SendRequest(request, (result, content) =>
            {
                if (result.isSuccess)
                {
                    _infodesk = new NZInfodesk(content);
                    NZDebug.Debug("NZCore::UpdateInfodesk result : " + result.ToString());
                }
                else
                    NZDebug.Error("NZCore::UpdateInfodesk result : " + result.ToString());

                if (callback != null) callback(result);                
            });
        }
    }
}
