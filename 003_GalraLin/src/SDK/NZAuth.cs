using System;
using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
    public sealed class NZAuth
    {
        public static NZAccount account
        {
            get
            {
                return NZCore.instance.account;
            }
        }

        public static NZAccount idpAccount
        {
            get
            {
                return NZCore.instance.account;
            }
        }

        public static String accessToken
        {
            get
            {
                if (NZCore.instance.authData != null)
                    return NZCore.instance.authData.valrinorAccessToken;

                return null;
            }
        }

        public static String valrinorAccessToken
        {
            get
            {
                if (NZCore.instance.authData != null)
                    return NZCore.instance.authData.valrinorAccessToken;

                return null;
            }
        }

        [ResponseId("isAuthorized")]
        public static Boolean isAuthorized
        {
            get
            {
                return NZCore.instance.isAuthorized;
            }
        }

        /// <summary>
        /// login for device.
        /// this function should be called when Authorization is failed because of not having own IDP account.
        /// </summary>
        /// <param name="idpCode">should be NZAccount.NZIdpCode.Device</param>
        /// <param name="callback"></param>
        public static void Login(String idpCode, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(idpCode.Equals(NZAccount.NZIdpCode.Device), new NZResult(9999, "Not supported idp code"), callback))
                return;

            if (idpCode.Equals(NZAccount.NZIdpCode.Device))
            {
                NZDeviceAuth.Login((bool isLogin, string userId, string accessToken) =>
                {
                    if (isLogin)
                    {
                        var account = NZAccount.CreateDeviceAccount(userId, accessToken);
                        Authorize(account, callback);
                    }
                    else
                    {
                        NZDebug.Error("Device Login Fail.");
                        if (callback != null)
                            callback(new NZResult(4010, "Device login fail"));
                    }
                });
            }
        }

        /// <summary>
        /// logout for device.
        /// </summary>
        /// <param name="callback"></param>
        public static void Logout(Action<NZResult> callback)
        {
            NZCore.instance.Logout(callback);
        }

        #region Request Authorization

        /// <summary>
        /// finalize authorization after calling the NZAuth.Login function
        /// </summary>
        /// <param name="account">account containing idpcode, userID and access token</param>
        /// <param name="callback"></param>
        public static void Authorize(NZAccount account, Action<NZResult> callback)
        {
            NZDebug.Verbose("NZAuth::Authorize : " + account.idpCode);

            NZCore.instance.ConnectAndUpdateInfodeskAndLogin(account, null, (NZResult infodeskResult, NZResult loginResult) => {
                if (callback != null)
                    callback(infodeskResult.isSuccess ? loginResult : infodeskResult);
            });
        }

        /// <summary>
        /// connect the IDP account to the authorized player; afterwards the player logs in with that IDP account.
        /// answers 406 when the IDP account already has its own player.
        /// </summary>
        /// <param name="account">should be a facebook account containing userID and access token</param>
        /// <param name="callback"></param>
        public static void ConnectWithAccount(NZAccount account, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(account.idpCode.Equals(NZAccount.NZIdpCode.Facebook), new NZResult(9999, "Not supported idp code"), callback))
                return;

            NZDebug.Verbose("NZAuth::ConnectWithAccount : " + account.idpCode);
            NZCore.instance.Connect(account, callback);
        }
        #endregion
        #region Request Unauthorization

        /// <summary>
        /// Unauthorize ... deprecated function - for test experiment
        /// </summary>
        /// <param name="callback"></param>
        public static void Unauthorize(Action<NZResult> callback)
        {
            NZCore.instance.Logout(callback);
        }

        /// <summary>
        /// Unregister ... deprecated function - for test experiment
        /// </summary>
        /// <param name="callback"></param>
        public static void Unregister(Action<NZResult> callback)
        {
            NZCore.instance.Logout(callback);
        }
        #endregion
    }
}
