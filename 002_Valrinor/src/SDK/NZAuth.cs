using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Internal.IDP;

using Valrinor.Base;
using Valrinor.Internal;

namespace Valrinor.SDK
{

    public sealed class NZAuth
    {
        /// <summary>
        /// Provider from the last kept integrated sign-in, or null when there is none. _Login and
        /// _Connect set it, ResetUnityAccount and _Unregister clear it, and whether it is null
        /// decides which path _Logout and _Unregister take.
        /// </summary>
        internal static IntegratedIDProvider unityAccount { get; set; }

        /// <summary>
        /// The IdpAccount.
        /// </summary>
        public static NZIdpAccount idpAccount
        {
            get 
            {
                // No parameters are sent (the first delegate returns null), and the second
                // delegate turns the response contents into the value read from .content.
                return InterfaceBroker.Request<NZIdpAccount>(
                "Valrinor://Auth.getIdpAccount",
                    delegate ()
                    {
                        return null;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        try
                        {
                            // Any failure here, whether a missing key, a null entry or a failed
                            // cast, lands in the catch and yields null, so callers see null
                            // instead of an exception.
                            if (contents["idpAccount"] == null) throw new Exception();
                            return new NZIdpAccount((Dictionary<string, object>)contents["idpAccount"]);
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    },
                    null
                    ).Acquire(false).content;
            }
        }

        /// <summary>
        /// The account.
        /// </summary>
        [Obsolete]
        public static NZIdpAccount account
        {
            // Forwards to idpAccount, so it issues the same request and gives the same
            // null-on-failure result.
            get { return idpAccount; }
        }

        /// <summary>
        /// Check if user has been authorized.
        /// </summary>
        /// <returns>True if the user is authorized, False otherwise.</returns>
        public static bool isAuthorized
        {
            get
            {
                return InterfaceBroker.Request<bool>(
                "Valrinor://Auth.isAuthorized",
                    delegate ()
                    {
                        return null;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        // A missing key throws KeyNotFoundException and a non-bool value throws
                        // InvalidCastException; neither is caught in this handler.
                        return (bool)contents["isAuthorized"];
                    },
                    null
                    ).Acquire(false).content;
            }
        }
        /// <summary>
        /// The Valrinor access token.
        /// </summary>
        /// <returns>Valrinor access token.</returns>
        [Obsolete("This API is deprecated since 2.8.0, use NZAuth::valrinorAccessToken instead.")]
        public static string accessToken
        {
            get
            {
                return InterfaceBroker.Request<string>(
                "Valrinor://Auth.getValrinorAccessToken",
                    delegate ()
                    {
                        return null;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        return (string)contents["valrinorAccessToken"]; // the same answer as valrinorAccessToken's
                    },
                    null
                    ).Acquire(false).content;
            }
        }

        /// <summary>
        /// The Valrinor access token.
        /// </summary>
        /// <returns>Valrinor access token.</returns>
        public static string valrinorAccessToken
        {
            get
            {
                // Uses the same route and contents key as accessToken, so both properties return
                // the same token.
                return InterfaceBroker.Request<string>(
                "Valrinor://Auth.getValrinorAccessToken",
                    delegate ()
                    {
                        return null;
                    },
                    delegate (int code, string description, Dictionary<string, object> contents)
                    {
                        return (string)contents["valrinorAccessToken"];
                    },
                    null
                    ).Acquire(false).content;
            }
        }

        /// <summary>
        /// Has two paths. For an integrated IdP it logs in through the local provider and then
        /// authorizes the resulting account. For any other code it sends a single "Auth.login"
        /// request carrying only idpCode. Either way it returns a Future that the public overloads
        /// consume.
        /// </summary>
        static Future<NZResult> _Login(string idpCode, Action<NZResult> callback)
        {
            using (new Logger())
            {
                if (IntegratedIDProvider.IsIntegrated(idpCode))
                {
                    // The nested callbacks below complete this Future by hand, so the method
                    // returns before the login has finished.
                    var result = new Future<NZResult>();
                    var accountCandidate = IntegratedIDProvider.Create(idpCode);

                    accountCandidate.Login(delegate (bool loginResult){
                        // A false login result is reported as UserCanceled whatever its cause, and
                        // Authorize is not attempted.
                        if (!loginResult){
                            var resultCode = NZResult.Create(NZResult.NZResultCode.UserCanceled);
                            if (callback != null) callback.Invoke(resultCode);
                            result.Produce(resultCode);
                            return;
                        }

                        // Only idpCode, accessToken and userId are filled. _Authorize reads
                        // further fields from the account (nonce, uuid, clientId and others) that
                        // this dictionary does not set.
                        var account = new NZIdpAccount(new Dictionary<string, object>{
                            { "idpCode", accountCandidate.idpCode },
                            { "accessToken", accountCandidate.accessToken },
                            { "userId", accountCandidate.userId },
                        });


                        Authorize(account, delegate (NZResult authorization){
                            // For local state, NetworkFailure is handled like success: the
                            // provider is kept in unityAccount. Only other failures log the
                            // provider out and leave unityAccount unchanged.
                            if (!authorization.isSuccess && authorization.code != NZResult.NZResultCode.NetworkFailure)
                            {
                                // 네트워크 문제 제외한 인증 실패시 IdP 로부터 로그아웃
                                accountCandidate.Logout(delegate (bool _)
                                {
                                });
                            }
                            else
                            {
                                unityAccount = accountCandidate;
                            }

                            // The caller's callback runs before the Future is produced here;
                            // _Connect uses the opposite order.
                            if (callback != null) callback.Invoke(authorization);
                            result.Produce(authorization);
                        });
                    });

                    return result;
                }

                // Non-integrated IdPs are handled entirely by the broker request, and unityAccount
                // is left untouched.
                return InterfaceBroker.RequestAsync("Valrinor://Auth.login", delegate ()
                {

                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    _params.Add("idpCode", idpCode);
                    return _params;
                }, null, callback);
            }            
        }

        /// <summary>
        /// Authenticate user with IdP, and get access token for Valrinor API server.
        /// 
        /// NZResult.NZError.NZErrorCode.IdpLoginFailure: if login process is failed.
        /// NZResult.NZError.NZErrorCode.AuthorizationFailure: if login is success, but authorization is failed.
        /// </summary>
        /// <param name="idpCode">IdP 코드.</param>
        public static NZResult Login(string idpCode)
        {
            // The synchronous form passes no callback and takes its result from the Future.
            return _Login(idpCode, null).Acquire(true);
        }

        public static void Login(string idpCode, System.Action<NZResult> callback)
        {
            _Login(idpCode, callback);
        }

        static Future<NZResult> _Authorize(NZIdpAccount account, Action<NZResult> callback)
        {
            using (new Logger())
            {
                // Sends the account as a nested "account" map of ten fields, renaming idpUserId to
                // userId and idpAccessToken to accessToken.
                return InterfaceBroker.RequestAsync("Valrinor://Auth.authorize",delegate()
                {
                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    _params.Add("account", new Dictionary<string, object>{
                        { "idpCode", account.idpCode },
                        { "userId", account.idpUserId },
                        { "accessToken", account.idpAccessToken },
                        { "nonce", account.nonce},
                        { "oculusAppId", account.oculusAppId},
                        { "oculusAppSecret", account.oculusAppSecret},
                        { "uuid", account.uuid },
                        { "serviceUserId", account.serviceUserId },
                        { "sdkVer", account.sdkVer },
                        { "clientId", account.clientId },
                    });
                    return _params;
                }, null, callback);
            }            
        }

        public static NZResult Authorize(NZIdpAccount account)
        {
            NZDebug.Verbose("Authorize Sync");
            // Unlike the synchronous Login, Connect, Unauthorize, Logout and Unregister, this call
            // passes false to Acquire.
            return _Authorize(account,null).Acquire(false);
        }

        public static void Authorize(NZIdpAccount account, System.Action<NZResult> callback)
        {
            _Authorize(account,callback);
        }

        // Do not use. Internal Only
        static Future<NZResult> _ConnectWithAccount(NZIdpAccount account, Action<NZResult> callback)
        {
            using (new Logger())
            {
                // Sends the whole account through AsDictionary, not the selected fields that
                // _Authorize picks out.
                return InterfaceBroker.RequestAsync("Valrinor://Auth.connectWithAccount", delegate ()
                {

                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    _params.Add("account", account.AsDictionary());
                    return _params;
                }, null, callback);
            }            
        }

        /// <summary>
        /// Private wrapper; in this class only _Connect calls it.
        /// </summary>
        static void ConnectWithAccount(NZIdpAccount account, Action<NZResult> callback)
        {
            _ConnectWithAccount(account, callback);
        }

        static Future<NZResult> _Connect(string idpCode, Action<NZResult> callback)
        {
            using (new Logger())
            {
                // Same integrated-provider flow as _Login, except that the final server step is
                // connectWithAccount instead of authorize.
                if (IntegratedIDProvider.IsIntegrated(idpCode))
                {
                    var result = new Future<NZResult>();

                    var accountCandidate = IntegratedIDProvider.Create(idpCode);
                    
                    accountCandidate.Login(delegate (bool loginResult){
                        if (!loginResult){
                            var resultCode = NZResult.Create(NZResult.NZResultCode.UserCanceled);
                            if (callback != null) callback.Invoke(resultCode);
                            result.Produce(resultCode);
                            return;
                        }

                        // Unlike in _Login, the provider is stored before the server answers, so a
                        // failed connection has to undo this through ResetUnityAccount.
                        unityAccount = accountCandidate;

                        var account = new NZIdpAccount(new Dictionary<string, object>{
                            { "idpCode", unityAccount.idpCode },
                            { "accessToken", unityAccount.accessToken },
                            { "userId", unityAccount.userId }
                        });

                        ConnectWithAccount(account, delegate (NZResult connection){
                            // 인증 실패시 IdP 로부터 로그아웃
                            if(!connection.isSuccess)
                            {
                                // Network failures get no exemption here, unlike in _Login. Any
                                // unsuccessful connection resets the provider, and that also
                                // deletes the NZ_LastIdpCode preference.
                                NZAuth.ResetUnityAccount();
                            }

                            // The Future is produced before the callback runs, which is the
                            // reverse of _Login.
                            result.Produce(connection);
                            if (callback != null) callback.Invoke(connection);
                        });
                    });

                    return result;
                }

                // For non-integrated IdPs, only idpCode is forwarded to the "Auth.connect" route.
                return InterfaceBroker.RequestAsync("Valrinor://Auth.connect",delegate()
                {
                    Dictionary<string, object> _params = new Dictionary<string, object>();
                    _params.Add("idpCode", idpCode);
                    return _params;
                }, null, callback);
            }            
        }

        /// <summary>
        /// Authenticate IdP accesstoken, and get access token for Valrinor API server.
        /// </summary>
        /// <returns>NZResult.NZError.NZErrorCode.AuthorizationFailure: if authorization is failed.</returns>
        public static NZResult Connect(string idpCode)
        {
            return _Connect(idpCode, null).Acquire(true);
        }


        public static void Connect(string idpCode, System.Action<NZResult> callback)
        {
            _Connect(idpCode, callback);
        }

        static Future<NZResult> _Unauthorize(Action<NZResult> callback)
        {
            using (new Logger())
            {
                // Sends an empty parameter map; only the Valrinor token is targeted and the IdP
                // session is left alone.
                return InterfaceBroker.RequestAsync("Valrinor://Auth.unauthorize", delegate ()
                {
                    return new Dictionary<string, object>();
                }, null, callback);
            }            
        }

        /// <summary>
        /// Invalidates Valrinor access token.
        /// </summary>
        public static NZResult Unauthorize()
        {
            return _Unauthorize(null).Acquire(true);
        }

        public static void Unauthorize(System.Action<NZResult> callback)
        {
            _Unauthorize(callback);
        }

        static Future<NZResult> _Logout(Action<NZResult> callback)
        {
            using (new Logger())
            { 
                // With an integrated provider, the provider is signed out locally and then only
                // the Valrinor token is invalidated through Unauthorize. Otherwise the whole
                // logout is a single "Auth.logout" request.
                if (unityAccount != null)
                {
                    var result = new Future<NZResult>();

                    // Cleared before Unauthorize is sent, so unityAccount is already null while
                    // that request runs, and it stays null even if unauthorization fails.
                    NZAuth.ResetUnityAccount();

                    Unauthorize(delegate (NZResult unauthorization){
                        result.Produce(unauthorization); if (callback != null) callback.Invoke(unauthorization);
                    });
                    return result;
                }
                return InterfaceBroker.RequestAsync("Valrinor://Auth.logout", delegate ()
                {
                    return new Dictionary<string, object>();
                }, null, callback);
            }            
        }

        /// <summary>
        /// Logs out from the IdP and invalidates Valrinor access token.
        /// </summary>
        public static NZResult Logout()
        {
            return _Logout(null).Acquire(true);
        }

        public static void Logout(System.Action<NZResult> callback)
        {
            _Logout(callback);
        }

        static Future<NZResult> _Unregister(Action<NZResult> callback)
        {
            using (new Logger())
            {
                if (unityAccount != null)
                {
                    var result = new Future<NZResult>();
                    
                    // The provider-side unregister runs only after the unauthorize response
                    // arrives, whether or not it succeeded. Its own result is ignored, and the
                    // caller receives the unauthorization result.
                    Unauthorize(delegate (NZResult unauthorization){
                        unityAccount.Unregister(delegate (bool _) { });
                        // The field is cleared directly rather than through ResetUnityAccount, so
                        // no IdP logout is issued and the NZ_LastIdpCode preference is not deleted
                        // here.
                        unityAccount = null;
                        if (callback != null) callback.Invoke(unauthorization);
                        result.Produce(unauthorization);
                    });
                    return result;
                }
                return InterfaceBroker.RequestAsync("Valrinor://Auth.unregister", delegate ()
                {
                    return new Dictionary<string, object>();
                }, null, callback);
            }            
        }

        /// <summary>
        /// Unregisters Valrinor user.
        /// </summary>
        public static NZResult Unregister()
        {
            return _Unregister(null).Acquire(true);
        }

        public static void Unregister(System.Action<NZResult> callback)
        {
            _Unregister(callback);
        }

        /// <summary>
        /// Calling this twice is harmless: the second call finds null, logs a warning and returns.
        /// </summary>
        internal static void ResetUnityAccount()
        {
            if (NZAuth.unityAccount == null)
            {
                NZDebug.Warning("NZAuth::ResetUnityAccount : account already null");
                return;
            }

            NZDebug.Verbose("NZAuth::ResetUnityAccount");
            // The logout result is ignored, and the field is cleared straight away without waiting
            // for the logout to finish.
            NZAuth.unityAccount.Logout(delegate (bool _) { });
            NZAuth.unityAccount = null;

            // Removes the stored last IdP code from Unity PlayerPrefs along with the in-memory
            // provider.
            UnityEngine.PlayerPrefs.DeleteKey("NZ_LastIdpCode");
        }
    }
}
