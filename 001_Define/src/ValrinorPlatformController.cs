/*
 * Keeps the signed-in player's identity (player id, access type and access token) in a singleton
 * that survives scene loads, and routes login, account linking and platform services through the
 * NZ SDK. Start restores the cached identity from encrypted prefs and initializes the SDK. Init
 * then starts the SDK, copies server and CDN addresses from the infodesk app options, and either
 * resumes the existing login or raises an "OnValrinorPlatform_Login" event with "ready" or
 * "failed". Each login path copies the account fields into the shared fields on success and calls
 * onLoginDone to enable push. A switch between a device account and a Facebook account goes
 * through the game server: ExistUserInGameServer parks a one-shot callback that OnReceiveNetwork
 * answers, and the reply to ChangeUser rewrites the cached identity and reloads the Login scene.
 */
using UnityEngine;
using System;
using Helper;
using Facebook.Unity;
using Valrinor.SDK;
using static Valrinor.SDK.NZMessage;
using System.Collections.Generic;

public class ValrinorPlatformController : GameBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one used; QuitApplication falls back to a
    /// plain quit while this is still null.
    /// </summary>
    static public ValrinorPlatformController Inst = null;
	
	/// <summary>
	/// Set true when Init ends, either through _StartLogin or through the path that reports "ready"
	/// because there is no auto-login.
	/// </summary>
	bool isInitDone = false;
    /// <summary>
    /// Becomes true only after NZApplication.Initialize returns in Start. Until then the
    /// login-state checks return false, pause and resume are not forwarded, and SendLogBucket
    /// skips.
    /// </summary>
    bool isInitNZApplication = false;
    /// <summary>
    /// Once set, OnApplicationPause stops forwarding pause and resume, so shutdown does not start
    /// SDK calls.
    /// </summary>
    bool quitApplication = false;

    /// <summary>
    /// Holds the identity-provider user id; it is filled from the idp account on each successful
    /// login.
    /// </summary>
    string valrinorUserId = string.Empty;
    /// <summary>
    /// Restored from the "AccessId" pref in Start. It is replaced on each successful login and by
    /// the server's "authchangeplayer" reply, which also writes it back to prefs.
    /// </summary>
    public string valrinorPlayerId = string.Empty;
    /// <summary>
    /// Holds "facebook", "google" or "guest" after a login in this class, or whatever access type
    /// the server sends in "authchangeplayer".
    /// </summary>
    public string valrinorAccessType = string.Empty;
    /// <summary>
    /// Comes from the idp account after a login. It is persisted only by the "authchangeplayer"
    /// handler and blanked in prefs by Logout.
    /// </summary>
    string valrinorAccessToken = string.Empty;
    /// <summary>
    /// Holds "cdnAddr1" from the app options, copied during Init's successful start. While it is
    /// empty, GetPlatformCDN returns its built-in default.
    /// </summary>
    string platformCDN = string.Empty;

    // 서버와 연동할 기기 확인용 콜백
    Action<bool> callbackExistUserInGameServer = null;

    protected override void Awake()
    {
        // base.Awake runs first, before this instance is published through Inst.
        base.Awake();
        Debug.Log("### ValrinorPlatformController.Awake()");

        valrinorUserId = string.Empty;
        valrinorPlayerId = string.Empty;
        valrinorAccessType = string.Empty;

        Inst = this;
        // Keeps the controller alive across the many LoadScene("Login") calls that the login and
        // error flows make.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        // Start runs after Awake, so these cached values replace the blanks set there; a later
        // login or server swap can overwrite them again.
        valrinorPlayerId = EncryptedPlayerPrefs.GetString("AccessId");
        valrinorAccessType = EncryptedPlayerPrefs.GetString("AccessType");
        valrinorAccessToken = EncryptedPlayerPrefs.GetString("AccessToken");

        Debug.Log("### ValrinorPlatformController : NZApplication.Initialize()");
        // Must run before any other NZ call. The ready flag is set only after this returns, so
        // checks made earlier see an uninitialized SDK.
        NZApplication.Initialize();
        isInitNZApplication = true;
        Debug.Log("### ValrinorPlatformController : NZApplication.Initialize() - Done");
    }

	public void _QuitApplication()
	{
        // The flag is set before Quit so that a pause event raised during shutdown is ignored by
        // OnApplicationPause.
        quitApplication = true;

        Application.Quit();
	}

    static public void QuitApplication()
    {
        // Uses the instance when one exists, so the quit flag is set; otherwise it quits directly.
        if (Inst != null)
        {
            Inst._QuitApplication();
        }
        else
        {
            Application.Quit();
        }
    }

    // 페이스북 계정 상태 확인
    public bool IsFacebookLogin()
    {
        Debug.Log("### ValrinorPlatformController : IsFacebookLogin()");

        // Each guard returns false in turn (SDK not ready, not authorized, no idp account); only a
        // Facebook idp code returns true.
        if (!isInitNZApplication)
        {
            return false;
        }

        if (NZAuth.isAuthorized == false)
        {
            return false;
        }

        if (NZAuth.idpAccount == null)
        {
            return false;
        }

        if (NZAuth.idpAccount.idpCode == NZIdpAccount.NZIdpCode.Facebook)
        {
            return true;
        }

        return false;
    }

    // 게스트 계정 상태 확인
    public bool IsDeviceLogin()
    {
        Debug.Log("### ValrinorPlatformController : IsDeviceLogin()");

        // Same guard chain as IsFacebookLogin, but it matches the Device code, so a Google account
        // is neither a device login nor a Facebook login.
        if(!isInitNZApplication)
        {
            return false;
        }

        if (NZAuth.isAuthorized == false)
        {
            return false;
        }

        if (NZAuth.idpAccount == null)
        {
            return false;
        }

        if (NZAuth.idpAccount.idpCode == NZIdpAccount.NZIdpCode.Device)
        {
            return true;
        }

        return false;
    }

    // 인증 정보 확인
    public bool IsAuthorized()
    {
        Debug.Log("### ValrinorPlatformController : IsAuthorized()");

        if (!isInitNZApplication)
        {
            return false;
        }

        // Also requires a current player, which _StartLogin dereferences; a session that is
        // authorized but has no player counts as not authorized.
        if (NZAuth.isAuthorized == true &&
           NZAuth.idpAccount != null &&
           NZLocalPlayer.currentPlayer != null)
        {
            return true;
        }

        return false;
    }

    public string GetPlatformCDN()
    {
        // Covers both the time before Init has read the app options and an empty "cdnAddr1"
        // option; a warning is logged and the default address is returned.
        if( string.IsNullOrEmpty(platformCDN) )
        {
            string s = "http://beta-patch.example/qa/client/bundles";
            Debug.LogWarning("Platform CDN is not exist. use default url: " + s);
            return s;
        }

        return platformCDN;
    }

    public void Popup_Maintenance()
    {
        // Reveals the hidden login controller when one exists, then shows a confirm-only popup
        // whose confirm reloads the Login scene.
        if (true == (LoginHiddenController.Inst != null))
        {
            LoginHiddenController.Inst.SetActivate(true);
        }

        PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
        {
            strTitle = ISingleton<LocalLanguageTable>.Inst.Get("popup:title"),
            strDescription = ISingleton<LocalLanguageTable>.Inst.Get("popup:server_check"),
            callbackConfirm = () => { Main.Inst.LoadScene("Login", true); }
        };
        PopupSelect.OPEN(param);
    }

    void Popup_RequireUpdate(string marketUrl)
    {
        // Confirm-only popup: confirming opens the store URL and reloads Login, so the player
        // cannot dismiss it and carry on.
        PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
        {
            strTitle = ISingleton<LocalLanguageTable>.Inst.Get("popup:title"),
            strDescription = ISingleton<LocalLanguageTable>.Inst.Get("popup:necessary_update"),
            callbackConfirm = () => {
                Application.OpenURL(marketUrl);
                Main.Inst.LoadScene("Login", true);
            }
        };
        PopupSelect.OPEN(param);
    }

    void Popup_NeedUpdate(string marketUrl)
    {
        // YES_NO popup with only a confirm action. Confirming opens the store URL, and declining
        // leaves the current scene as it is.
        PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
        {
            strTitle = ISingleton<LocalLanguageTable>.Inst.Get("popup:title"),
            strDescription = ISingleton<LocalLanguageTable>.Inst.Get("popup:recommend_update"),
            callbackConfirm = () => {
                Application.OpenURL(marketUrl);
            }
        };
        PopupSelect.OPEN(param);
    }

    public void Init()
    {
        Debug.Log("### NZApplication.Start");

        // An existing session skips NZApplication.Start entirely and goes straight to reading the
        // account into the fields.
        if (IsAuthorized())
        {
            Debug.Log("### NZApplication.Start - 이미 인증되어 있는 상태임");
            _StartLogin();
            return;
        }

        NZApplication.Start((NZResult<bool> result) =>
        {
            if (result.isSuccess)
            {
                // Logs every app option. Only "facebookShareImage" is copied from the loop; the
                // addresses are read by key below.
                Dictionary<string, object> appOption = NZInfodesk.currentInfodesk.appOption.AsDictionary();
                foreach( var pair in appOption)
                {
                    Debug.Log(string.Format("#### {0}={1}", pair.Key, pair.Value.ToString()));

                    if( pair.Key == "facebookShareImage")
                    {
                        AppConfig.facebookShareImage = pair.Value.ToString();
                    }
                }

                // 주소 갱신
                AppConfig.networkUrl = NZInfodesk.currentInfodesk.appOption.Get("gameServerAddr");
                platformCDN = NZInfodesk.currentInfodesk.appOption.Get("cdnAddr1");
                AppConfig.supportUrl = NZInfodesk.currentInfodesk.appOption.Get("supportUrl");
                // Runs after networkUrl and supportUrl are assigned, so the derived URLs are built
                // from the fresh addresses.
                AppConfig.SetAllUrl();

                // A true content means the SDK restored a login. False means there was no
                // auto-login, and listeners get "ready" so the login UI can be shown.
                if (result.content)
                {
                    _StartLogin();
                }
                else
                {
                    Debug.Log("### ValrinorInit: 자동 로그인 데이터가 없거나 실패한 경우");
                    isInitDone = true;

                    Trigger("OnValrinorPlatform_Login", "ready");
                }
            }
            else
            {
                // NetworkFailure, ServerTimeout, ServerException and code 2002 raise
                // OnNetworkError with the code. Any other code sends "failed" on the login event.
                Debug.Log("### ValrinorInit: NZSdk.Start에 실패한 경우의 처리");
                Debug.Log(result.ToString());

                // 토큰 에러인 경우 (강제로 Login 상태를 해제할 필요는 없음)
                if (result.code == NZResult.NZResultCode.NetworkFailure ||
                    result.code == NZResult.NZResultCode.ServerTimeout ||
                    result.code == NZResult.NZResultCode.ServerException ||
                    result.code == 2002)    // USERTOKEN에러
                {
                    Trigger("OnNetworkError", result.code);
                }
                else
                {
                    Trigger("OnValrinorPlatform_Login", "failed");
                }
            }
        });
    }

    void _StartLogin()
    {
        // Requires NZAuth.idpAccount and NZLocalPlayer.currentPlayer to be set; Init's
        // already-authorized branch checks both through IsAuthorized.
        NZIdpAccount account = NZAuth.idpAccount;
        valrinorUserId = account.idpUserId;
        valrinorAccessToken = account.idpAccessToken;
        valrinorPlayerId = NZLocalPlayer.currentPlayer.playerId;

        // Any idp other than Facebook or Google, including Device, is recorded as "guest".
        if (account.idpCode == NZIdpAccount.NZIdpCode.Facebook)
        {
            valrinorAccessType = "facebook";
        }
        else if (account.idpCode == NZIdpAccount.NZIdpCode.Google)
        {
            valrinorAccessType = "google";
        }
        else
        {
            valrinorAccessType = "guest";
        }

        isInitDone = true;

        Debug.Log("### ValrinorInit: 자동 로그인 성공");
        Debug.Log("userId: " + valrinorUserId);
        // Only whether a token is present is logged, never its value.
        Debug.Log("accessToken: " + (string.IsNullOrEmpty(valrinorAccessToken) ? "(empty)" : "(set)"));
        Debug.Log("playerID: " + valrinorPlayerId);
        Debug.Log("accessType: " + valrinorAccessType);

        // Push is enabled before the event fires, so it is requested even if a listener changes
        // scene.
        onLoginDone();

        // Same event name as Init's no-login path; listeners tell the cases apart by the argument,
        // "facebook_done" or "ready".
        if (valrinorAccessType == "facebook")
            Trigger("OnValrinorPlatform_Login", "facebook_done");
        else
            Trigger("OnValrinorPlatform_Login", "ready");
    }

    public string GetPlayerId()
    {
        return valrinorPlayerId;
    }

    public string GetAccessToken()
    {
        return valrinorAccessToken;
    }

    public string GetAccessType()
    {
        return valrinorAccessType;
    }

    public bool IsSecondAlbumEngineModel(string deviceName)
    {
        // The option is a comma list of model names. A missing option is treated as empty.
        string s = NZInfodesk.currentInfodesk.appOption.Get("useSecondAlbumEngineModel");
        if (s == null)
        {
            s = string.Empty;
        }

        // Matching is exact and case-sensitive with no trimming. With "A,B", "B" matches but " B"
        // does not. An empty option splits into one empty entry, so an empty deviceName matches
        // it.
        string[] models = s.Split(new char[] { ',' });
        int count = models.Length;
        for (int i = 0; i < count; i++)
        {
            if (models[i] == deviceName)
                return true;
        }
        return false;
    }

    // 게스트 로그인
    public void Login_Device(Action<bool> callback)
    {
        Debug.Log("### ValrinorPlatformController.Login_Device");

        // Three cases: already a device session, reply true at once; another idp, log out first
        // and then log in as device; no session, log in directly.
        if (NZAuth.isAuthorized)
        {
            Debug.Log("### ValrinorPlatformController.Login_Device 1");

            if (NZAuth.idpAccount.idpCode == NZIdpAccount.NZIdpCode.Device)
            {
                if( callback != null )
                {
                    callback(true);
                }
                return;
            }

            Debug.Log("### ValrinorPlatformController.Login_Device 2");

            Logout(() =>
            {
                Debug.Log("### ValrinorPlatformController.Login_Device 3");
                _Login_Device(callback);
            }
            );
        }
        else
        {
            Debug.Log("### ValrinorPlatformController.Login_Device 1-1");
            _Login_Device(callback);
        }
    }

    // 페이스북 로그인. 최초설치 통합
    public void Login_Facebook(Action<bool> callback)
    {
        Debug.Log("### Login_Facebook - Facebook");

        // Goes through IsAuthorized, so a session without a current player is not logged out
        // first. Any complete session, including an existing Facebook one, is logged out before
        // logging in.
        if (IsAuthorized())
        {
            Logout(() =>
            {
                _Login_Facebook(false, string.Empty, string.Empty, callback);
            });
        }
        else
        {
            _Login_Facebook(false, string.Empty, string.Empty, callback);
        }
    }

    // 페이스북 로그인. 디바이스 로그인 중에서만 사용
    public void Connect_Facebook(Action<bool> callback)
    {
        // Proceeds only when unauthorized or signed in as Device; any other idp gets
        // callback(false). The panel shown here is hidden in the _Connect_Facebook callback.
        if (NZAuth.isAuthorized == true && NZAuth.idpAccount.idpCode != NZIdpAccount.NZIdpCode.Device)
        {
            string oldPlayerId = GetPlayerId();
            string oldAccessType = GetAccessType();

            Debug.Log("### Connect_Facebook - Not a device account");
            if (callback != null) callback(false);
            return;
        }

        Debug.Log("### Connect_Facebook - Facebook");
        PlatformLoginFramePanel.SHOW();
        _Connect_Facebook(callback);
    }

    // 게스트 로그인
    public void _Login_Device(Action<bool> callback)
    {
        Debug.Log("### DeivceLogin");

        // 기존 계정 유지
        if (NZAuth.isAuthorized && NZAuth.idpAccount.idpCode == NZIdpAccount.NZIdpCode.Device)
        {
            callback(true);
            return;
        }

        // Signs out of the Facebook SDK session first, so it does not stay logged in beside the
        // guest session.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }

        NZAuth.Login(NZIdpAccount.NZIdpCode.Device, (NZResult result) =>
        {
            Debug.Log("### DeivceLogin - Callback");

            if (!result.isSuccess)
            {
                Debug.Log("### DeivceLogin - Callback - Fail");

                Debug.Log(result.ToString());
                int i = result.code;
                Debug.Log(i.ToString());

                // 로그인 취소
                if (result.code == NZResult.NZResultCode.UserCanceled)
                {
                    callback(false);
                    return;
                }
                
                if (result.code == NZResult.NZResultCode.NetworkFailure ||
                   result.code == NZResult.NZResultCode.ServerTimeout)
                {
                    Trigger("OnNetworkError", result.code);
                }
                else
                {
                    PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                    {
                        strTitle = "Error " + result.code,
                        strDescription = result.ToString(),
                        callbackConfirm = () => { Main.Inst.LoadScene("Login", true); }
                    };
                    PopupSelect.OPEN(param);
                }
            }
            else
            {
                // On success the fields are overwritten with the device account, the access type
                // becomes "guest", push is enabled, and then the callback gets true.
                NZIdpAccount account = NZAuth.idpAccount;
                valrinorUserId = account.idpUserId;
                valrinorAccessToken = account.idpAccessToken;
                valrinorPlayerId = NZLocalPlayer.currentPlayer.playerId;
                valrinorAccessType = "guest";

                Debug.Log("### ValrinorInit: 디바이스 로그인 성공");
                Debug.Log("userId: " + valrinorUserId);
                Debug.Log("accessToken: " + (string.IsNullOrEmpty(valrinorAccessToken) ? "(empty)" : "(set)"));
                Debug.Log("playerID: " + valrinorPlayerId);

                onLoginDone();
                callback(true);
            }
        });
    }

    // 페이스북 로그인
    public void _Login_Facebook(bool isLoginFromDevice, string lastPlayerId, string lastPlayerType, Action<bool> callback)
    {
        Debug.Log("### FacebookLogin");

        NZAuth.Login(NZIdpAccount.NZIdpCode.Facebook, (NZResult result) =>
        {
            // Hides the login frame panel on every result, before the callback runs.
            PlatformLoginFramePanel.HIDE();

            if (!result.isSuccess)
            {
                Debug.Log("### FacebookLogin - Callback - Fail");
                Debug.Log("### " + result.ToString());
                Debug.Log("### " + result.code);

                callback(false);
            }
            else
            {
                Debug.Log("### ValrinorInit: 페이스북 로그인 성공");

                NZIdpAccount account = NZAuth.idpAccount;
                valrinorUserId = account.idpUserId;
                valrinorAccessToken = account.idpAccessToken;
                valrinorPlayerId = NZLocalPlayer.currentPlayer.playerId;
                valrinorAccessType = "facebook";

                Debug.Log("userId: " + valrinorUserId);
                Debug.Log("accessToken: " + (string.IsNullOrEmpty(valrinorAccessToken) ? "(empty)" : "(set)"));
                Debug.Log("playerID: " + valrinorPlayerId);

                // When true, the new Facebook player is checked against the game server before
                // anything else, and onLoginDone is not called on this branch. Login_Facebook
                // always passes false.
                if(isLoginFromDevice)
                {
                    Debug.Log("## isLoginFromDevice=" + isLoginFromDevice);
                    _CheckFacebookAccount(lastPlayerId, lastPlayerType, callback);
                }
                else
                {
                    Debug.Log("## isLoginFromDevice=" + isLoginFromDevice);
                    onLoginDone();
                    callback(true);

                    ISingleton<TrackLogManager>.Inst.FacebookConnect("connected");
                }
            }
        });
    }

    // 디바이스 -> 페이스북 로그인 연동
    public void _Connect_Facebook(Action<bool> callback)
    {
        // Links Facebook to the current session instead of replacing it. Success raises
        // OnConnectedFacebook before callback(true).
        NZAuth.Connect(NZIdpAccount.NZIdpCode.Facebook, (NZResult result) =>
        {
            PlatformLoginFramePanel.HIDE();

            if (result.isSuccess)
            {
                Trigger("OnConnectedFacebook");
                if (callback != null) callback(true);
            }
            else
            {
                // The default title is used unless the code is AlreadyUsedIDPAccount. A cancel
                // returns before any popup, and every other failure falls through to one popup and
                // then callback(false).
                string strTitle = ISingleton<LanguageTable>.Inst.Get("popup:err_common_title");
                string strDescription = string.Empty;

                if (result.code == NZResult.NZResultCode.UserCanceled)
                {
                    if (callback != null) callback(false);
                    return;
                }
                else if (result.code == NZResult.NZResultCode.InvalidParameter)
                {
                    strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_duplicate_request_id");

                    Debug.Log("### ErrorCode: NZResult.NZResultCode.InvalidParameter");
                }
                else if (result.code == NZResult.NZResultCode.NotAuthorized)
                {
                    strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_invalid_token");

                    Debug.Log("### ErrorCode: NZResult.NZResultCode.NotAuthorized");
                }
                else if (result.code == NZResult.NZResultCode.InvalidState)
                {
                    strDescription = ISingleton<LanguageTable>.Inst.Get("popup:login_overlap_desc");

                    Debug.Log("### ErrorCode: NZResult.NZResultCode.InvalidState");
                }
                else if (result.code == NZResult.NZResultCode.AlreadyUsedIDPAccount)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("login:overwrite_title");
                    strDescription = ISingleton<LanguageTable>.Inst.Get("login:overwrite_ask");

                    Debug.Log("### ErrorCode: NZResult.NZResultCode.AlreadyUsedIDPAccount");
                }
                else
                {
                    strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_duplicate_request_id");

                    Debug.Log("### ErrorCode: " + result.code + " : " + result.description);
                }

                // The loading indicator is detached before each popup. The already-used and
                // not-authorized popups reattach it and reload Login on confirm; the general popup
                // only closes.
                if (result.code == NZResult.NZResultCode.AlreadyUsedIDPAccount)
                {
                    LoadingAttacher.DEATTACH();
                    PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
                    {
                        strTitle = strTitle,
                        strDescription = strDescription,
                        callbackConfirm = () => {
                            LoadingAttacher.ATTACH();
                            Main.Inst.LoadScene("Login", true);
                        }
                    };
                    PopupSelect.OPEN(param);
                }
                else if (result.code == NZResult.NZResultCode.NotAuthorized)
                {
                    LoadingAttacher.DEATTACH();
                    PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                    {
                        strTitle = strTitle,
                        strDescription = strDescription + " (" + result.code + ")",
                        callbackConfirm = () => {
                            LoadingAttacher.ATTACH();
                            Main.Inst.LoadScene("Login", true);
                        }
                    };
                    PopupSelect.OPEN(param);
                }
                else
                {
                    LoadingAttacher.DEATTACH();
                    PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                    {
                        strTitle = strTitle,
                        strDescription = strDescription + " (" + result.code + ")",
                        callbackConfirm = () => {
                        }
                    };
                    PopupSelect.OPEN(param);
                }

                if (callback != null) callback(false);
            }
        });
    }

    // 서버에서 계정이 사용된 아이디인지 체크
    void _CheckFacebookAccount(string lastPlayerId, string lastPlayerType, Action<bool> callback)
    {
        // Asks the server whether the Facebook player id just set already exists there. If not,
        // ChangeUser moves the previous player onto it, and the reply is handled in
        // OnReceiveNetwork. If it exists, the player chooses between reloading Login or reverting
        // to a device login.
        ExistUserInGameServer(valrinorPlayerId, valrinorAccessType, (bool isExist) =>
        {
            Debug.Log(string.Format("### Exchange : {0},{1} / {2},{3}",
                lastPlayerId, lastPlayerType,
                Inst.valrinorPlayerId, Inst.valrinorAccessType
                ));

            if (isExist == false)
            {
                // Reads the fields through Inst rather than this; they are the same object while
                // this instance is the published one.
                Inst.ChangeUser(
                    lastPlayerId, lastPlayerType,
                    Inst.valrinorPlayerId, Inst.valrinorAccessType);
            }
            else
            {
                LoadingAttacher.DEATTACH();

                PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("login:overwrite_title"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get("login:overwrite_ask"),
                    callbackConfirm = () => {
                        LoadingAttacher.ATTACH();
                        Main.Inst.LoadScene("Login", true);
                    },
                    callbackCancel = () => {
                        LoadingAttacher.ATTACH();
                        _CancelFacebookLogin(callback);
                    }
                };
                PopupSelect.OPEN(param);
            }
        });
    }

    // 페이스북 로그인 실패하여, 게스트 로그인 시도
    void _CancelFacebookLogin(Action<bool> callback)
    {
        // After a 2-second delay, logs back in as a device account. On success the original
        // callback gets false, because the Facebook login was abandoned; on failure the Login
        // scene is reloaded.
        Util.DelayAction(this, 2.0f, () =>
        {
            _Login_Device((bool isSuccess) =>
            {
                if (isSuccess)
                {
                    callback(false);
                }
                else
                {
                    Main.Inst.LoadScene("Login", false);
                }
            });
        });
    }

    #region Misc.

    public void Logout(Action callback)
    {
        // The prefs are blanked and the callback runs whether or not the SDK logout succeeds. The
        // in-memory fields keep their values until the next login overwrites them.
        NZAuth.Logout((NZResult result) =>
        {
            Debug.Log("### Platform Logout");

            if (!result.isSuccess)
            {
                Debug.Log("### Platform Logout Failed. " + result.ToString());
            }

            // 로컬에 보관하고 있는 플레이어 정보 삭제
            EncryptedPlayerPrefs.SetString("AccessId", string.Empty);
            EncryptedPlayerPrefs.SetString("AccessType", string.Empty);
            EncryptedPlayerPrefs.SetString("AccessToken", string.Empty);

            if (callback != null)
            {
                callback();
            }
        });
    }

    public void onLoginDone()
    {
        Debug.Log("### onLoginDone()");

        // Night push is enabled only after player push succeeds, and its own result is not
        // observed. A failure is only logged.
        NZPush.EnablePush(NZPush.PushOptionPlayer, true, (NZResult _result) =>
        {
            if (_result.isSuccess)
            {
                Debug.Log("### EnablePush: True");

                NZPush.EnablePush(NZPush.PushOptionNight, true);
            }
            else
            {
                Debug.Log("### EnablePush: False");
                Debug.Log(_result.code);
                Debug.Log(_result.description);
            }
        });
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Skips during quit and before Initialize. Otherwise Unity's pause and resume go to the
        // SDK, and the results are only logged.
        if (quitApplication) return;
        if (!isInitNZApplication) return;

        if (true == pauseStatus)
        {
            Debug.Log("### Pause");

            NZApplication.Pause((NZResult result) =>
            {
                if (result.isSuccess)
                {
                    Debug.Log("NZApplication.Pause: Success");
                }
                else
                {
                    Debug.Log("NZApplication.Pause: Failed");
                }
            });
        }
        else
        {
            Debug.Log("### Resume");

            NZApplication.Resume((NZResult result) =>
            {
                if (result.isSuccess)
                {
                    Debug.Log("NZApplication.Resume: Success");
                }
                else
                {
                    Debug.Log("NZApplication.Resume: Failed");
                }
            });
        }
    }

    public void ExistUserInGameServer(string accessId, string accessType, Action<bool> callback)
    {
        // Only one pending callback is held. A second call before the "authexists" reply replaces
        // the first callback, which then never fires.
        callbackExistUserInGameServer = callback;
        NetSender.Inst.Request_AuthExists(accessId, accessType);
    }

    public void ChangeUser(string oldAccessId, string oldAccessType, string newAccessId, string newAccessType)
    {
        // Fire-and-forget request; the reply arrives in OnReceiveNetwork under "authchangeplayer".
        NetSender.Inst.Request_AuthChangePlayer(oldAccessId, oldAccessType, newAccessId, newAccessType);
    }

    public override void OnReceiveNetwork(Param param)
    {
        if (param.netData.key == "authchangeplayer")
        {
            // The server's AccessUser and accessType become the identity, and the token comes from
            // the current idp account. All three are saved to prefs so that Start restores them
            // after the Login reload.
            string newAccessId = param.netData.N["AccessUser"].Value;
            string newAccessType = param.netData.N["accessType"].Value;

            valrinorPlayerId = newAccessId;
            valrinorAccessType = newAccessType;
            valrinorAccessToken = NZAuth.idpAccount.idpAccessToken;

            // 로컬에 접속 정보 변경
            EncryptedPlayerPrefs.SetString("AccessId", valrinorPlayerId);
            EncryptedPlayerPrefs.SetString("AccessType", valrinorAccessType);
            EncryptedPlayerPrefs.SetString("AccessToken", valrinorAccessToken);

            Util.DelayAction(this, 0.0f, () =>
            {
                Main.Inst.LoadScene("Login", true);
            });
        }
        else if (param.netData.key == "authexists")
        {
            // Only "none" means absent; any other value, including an empty one, counts as
            // existing.
            bool isExist = param.netData.N["exists"].Value == "none" ? false : true;

            if (callbackExistUserInGameServer != null)
            {
                callbackExistUserInGameServer(isExist);
                // The callback is cleared after one use, so a duplicate reply finds nothing to
                // call.
                callbackExistUserInGameServer = null;
            }
        }
    }

    void OnOnlinePush(Dictionary<string, object> message)
    {
        // Logs only; the message contents are not read.
        Debug.Log("I Got Online PUSH MESSAGE");
    }

    // 쿠폰 사용
    public void UseCoupon(string code)
    {
        // Both outcomes detach the loading indicator and show a confirm popup. A success also
        // calls RequestMailboxCount.
        NZCoupon.UseCoupon(code, (NZResult result) =>
        {
            if (result.isSuccess)
            {
                Debug.Log("Success Coupon");

                LoadingAttacher.DEATTACH();

                RequestMailboxCount();

                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get( "option:success_coupon")
                });
            }
            else
            {
                Debug.Log("Fail Coupon");

                LoadingAttacher.DEATTACH();

                PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get( "option:fail_coupon")
                });
            }
        });
    }

    

    // 우편함 아이템 목록 얻어오려고. 전체 카운트만 얻을 수 있다. 상세 내용을 얻을 수 없다.
    public void RequestMailboxCount()
    {
        // Reads the first Inbox page of up to 10 messages and adds one PostBox per attached item,
        // keyed by the message body. For example, messages with 3 items and 0 items give 3
        // entries. A failure sends nothing.
        NZMessage.LoadMessages("Inbox", NZMessage.NZMessageState.All, NZMessage.PageKeyInit, 10, (NZResult<NZMessageResponse> result) =>
        {
            Debug.Log(result);

            if (result.isSuccess)
            {
                var mailItems = new List<Define.PostBox> ();

                foreach (var m in result.content.messages)
                {
                    if (null != m.items)
                    {
                        var items = m.items;
                        var cnt = items.Count;
                        for (int i = 0; i < cnt; i++)
                        {
                            mailItems.Add( new Define.PostBox(m.body, items[i].itemId));
                            Debug.Log("### " + items[i].itemId);
                        }
                    }
                }

                NetSender.Inst.Request_MessageCount(mailItems.ToArray());
            }
        });
    }

    // 우편함 아이템 목록 얻어오려고
    public void RequestMailboxItems()
    {
        // Same flattening, but keyed by the message title. A failure still sends the list request,
        // with null.
        NZMessage.LoadMessages("Inbox", NZMessage.NZMessageState.All, NZMessage.PageKeyInit, 10, (NZResult<NZMessageResponse> result) =>
        {
            Debug.Log(result);

            if (result.isSuccess)
            {
                var mailItems = new List<Define.PostBox>();

                foreach (var m in result.content.messages)
                {
                    Debug.Log("### Message : " + m.title);

                    if (null != m.items)
                    {
                        var items = m.items;
                        var cnt = items.Count;
                        for (int i = 0; i < cnt; i++)
                        {
                            mailItems.Add( new Define.PostBox(m.title, items[i].itemId));
                            Debug.Log("### " + items[i].itemId);
                        }
                    }
                }

                Debug.Log("### RequestMailboxItems");

                NetSender.Inst.Request_MessageList(mailItems.ToArray());
            }
            else
            {
                NetSender.Inst.Request_MessageList(null);
            }
        });
    }

    public void Unregister()
    {
        // The result is only logged, and no local identity or prefs are cleared here.
        NZAuth.Unregister((NZResult result) =>
        {
            Debug.Log(result);

            if (result.isSuccess)
            {
                Debug.Log("### 탈퇴 성공");
            }
            else
            {
                Debug.Log("### 탈퇴 실패");
            }

        });
    }
    #endregion

    /// <summary>
    /// Set before the SDK call, so repeat calls return while the popups are open and for the rest
    /// of this object's life; nothing resets it.
    /// </summary>
    bool _startPromotion = false;
    public void StartPromotion()
    {
        // Does nothing when the platform is disabled in AppConfig.
        if ( ! AppConfig.useValrinorPlatform)
        {
            return;
        }

        if (_startPromotion)
        {
            return;
        }

        _startPromotion = true;

        // 시작 프로모션 처리
        NZPromotionUI.ShowStartingPromotionPopups((NZResult<string> result) =>
        {
            // DeepLink 처리
            if (result.isSuccess && !string.IsNullOrEmpty(result.content))
            {
                string path = result.content;
                Debug.Log("### Deep Link Url: " + path);
            }
        });
    }

    public void ExitApplication(Action callbackCancel)
    {
        // When the platform is disabled, this returns without calling callbackCancel. Otherwise
        // callbackCancel runs once the ending popups finish, whatever their result.
        if (!AppConfig.useValrinorPlatform)
        {
            return;
        }

        // 프로모션 처리 이후에 종료 처리 하시기 바랍니다.
        NZPromotionUI.ShowEndingPromotionPopups((NZResult<string> result) =>
        {
            if (callbackCancel != null)
            {
                callbackCancel();
            }
        });
    }

    public void WebView(string url)
    {
        if (!AppConfig.useValrinorPlatform)
        {
            return;
        }

        // Returns early when the platform is disabled; otherwise the SDK shows the URL in its
        // in-app web view.
        NZUtility.ShowInAppWebView(url);
    }

    public void RequestAndroidPermission(string permission, System.Action<bool> callback)
    {
        // The disabled path null-checks the callback, but the SDK path calls it directly. The
        // result is true only when the call succeeds with content true.
        if (!AppConfig.useValrinorPlatform)
        {
            if (callback != null) callback(false);
            return;
        }

        NZApplication.RequestPermission(permission, (NZResult<bool> NZResult) =>
        {
            if (NZResult.isSuccess && NZResult.content == true)
            {
                callback(true);
            }
            else
            {
                callback(false);
            }
        });
    }

    // 액션로그 전송
    public void SendLogBucket(Define.InfoRule.ZINNYLOG_MODECODE modecode)
    {
        // Skips before the SDK is initialized, so events logged early are dropped with a debug
        // line.
        if (!isInitNZApplication)
        {
            Debug.Log("### Skipped SendLogBucket: " + modecode);
            return;
        }

        Debug.Log("SendLogBucket: " + modecode);

        // Each entry records the user's original VIP grade and level with a fixed category and
        // action; the mode code is the label.
        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("grade", Main.Inst.gameManager.UserMgr.Get().vipOrigin);
        body.Add("category", "mode"); // graph elements
        body.Add("action", "enter"); // graph elements
        body.Add("label", modecode.ToString()); // unique kind key
        body.Add("playerLv", Main.Inst.gameManager.UserMgr.Get().level);

        // The write result is ignored.
        NZLogBucket.WriteActionLog(body, (NZResult result) =>
        {
        });
    }

    void LoadPromotions()
    {
        NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.STARTING, (NZResult<List<NZPromotion>> result) =>
        {
            if (result.isSuccess)
            {
                foreach (NZPromotion promotion in result.content)
                {
                }
            }
        });
    }

    void ApplyPromotions()
    {
        // Loads the starting promotions and applies each one in the order returned. A failed load
        // applies none.
        NZPromotion.LoadPromotions(NZPromotion.NZPromotionType.STARTING, (NZResult<List<NZPromotion>> result) =>
        {
            if (result.isSuccess)
            {
                foreach (NZPromotion promotion in result.content)
                {
                    promotion.Apply();
                }
            }
        });
    }
}
