/*
 * Runs the login scene as a chain of callbacks. Start attaches Main and, half a second later,
 * initializes the platform controller. Its ready or facebook_done event requests the version,
 * whose reply starts a data download, then the asset bundles, then Init, which checks free disk
 * space and calls StartGame. StartGame either logs in at once for an existing Facebook login or
 * shows the login buttons. The login reply leads to a lobby entrance request, and that reply is
 * stored in SceneLobbyV2.NetLobbyData before LoadingLobby loads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SceneLogin : IBaseScene
{
    public UIWidget containerButtons;
    public UILabel labelGuestLogin;

    private bool isNetworkError = false;

    protected override void Awake()
    {
        base.Awake();

        // A value of -1 means no saved choice, so AppConfig keeps its current value; 0 turns the
        // debug console off and any other value turns it on.
        int useDebugConsole = EncryptedPlayerPrefs.GetInt("UseDebugConsole", -1);
        if (useDebugConsole != -1)
        {
            AppConfig.useDebugConsole = (useDebugConsole == 0) ? false : true;
        }

        AppsFlyerController.Inst.Init();
        NetComponent.Inst.Init();
        Helper.LockExecute.CLEAR();
        
        // Paused here; Init later registers CallbackBackButton.
        BackButtonController.Inst.Pause();
    }
    

    // Use this for initialization
    void Start()
    {
		Helper.LoadingAttacher.ATTACH(null);

		AttachAudio();

		// The buttons stay hidden until StartGame finds no existing login.
		containerButtons.gameObject.SetActive(false);
		Main.Attach();
		Util.DelayAction (this, 0.5f, ValrinorPlatformController.Inst.Init);
     }

    private void InitGame()
    {
        DownloadBaseData();
    }

    private void StartGame()
    {
		if (ValrinorPlatformController.Inst.IsFacebookLogin() == true)
		{
			Debug.Log ("### facebook_done - AutoLogin");
			containerButtons.gameObject.SetActive(false);
			NetSender.Inst.Request_Login();
		}
		else
		{
			if (ValrinorPlatformController.Inst.IsFacebookLogin() == true)
			{
				Debug.Log ("### device_done");
			}
			else
			{
				Debug.Log ("### no loged on");
			}
			Helper.LoadingAttacher.DEATTACH (null);
			containerButtons.gameObject.SetActive (true);
		}
		// Reported on both paths, after the login decision.
		ISingleton<TrackLogManager>.Inst.ActivatedApp();
    }

    void DownloadBaseData()
    {
		if (AppConfig.useAssetBundle == true)
		{
			// With the new table system, only Game_Common is added and Init runs at once;
			// otherwise the Table bundle is downloaded first, with Init as its completion
			// callback.
			if (AppConfig.useNewTableSystem == true)
			{
				AssetBundleManager.AddStaticBundleName("Game_Common");
				Init();
			}
			else
			{
				AssetBundleManager.AddStaticBundleName("Table");
				AssetBundleManager.AddStaticBundleName("Game_Common");
				AssetBundleManager.DOWNLOAD_DATA[] datas = new AssetBundleManager.DOWNLOAD_DATA[1];
				datas[0] = PatchDataManager.Inst.BuildDownloadData("Table");

				AssetBundleManager.downloadAssetBundles(this, datas, true, Init);
			}
		}
		else
		{
			Init();
		}
    }

    void Init()
    {
		ISingleton<LanguageTable>.Destroy();
		ServerErrorController.INIT();
		
		int freeSpace = ISingleton<DiskInformation>.Inst.GetFreeSpace();
		// Below 100, the disk error popup opens and Init stops. Confirming reloads Login, so the
		// whole chain and this check run again.
		if (freeSpace < 100)
		{
			Debug.Log(string.Format("### Free Space Limit ({0},{1})", freeSpace, 100));

			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
			{
				strTitle = ISingleton<LanguageTable>.Inst.Get("popup:err_common_title"),
				strDescription =  ISingleton<LanguageTable>.Inst.Get("popup:err_disk_error"),
				callbackConfirm = new EventDelegate.Callback( ()=>
				{
					Application.LoadLevel("Login");
				})
			});
			return;
		}

		labelGuestLogin.text = ISingleton<LanguageTable>.Inst.Get ("login:guest");
        Main.Inst.gameManager.Reset ();
		BackButtonController.Inst.Register (this, CallbackBackButton, true);
		StartGame ();
	}

    IEnumerator EnterLobby()
    {
        // Waits one frame before loading LoadingLobby.
        yield return null;

        Application.LoadLevel("LoadingLobby");
    }


	void OnApplicationPause(bool pauseStatus)
	{
		// Resuming releases the buttons lock, so the login buttons accept clicks again after the
		// app returns even if no login callback has run.
		if (pauseStatus == false)
		{
			Helper.LockExecute.UNLOCK ("buttons");
		}
	}

	public void OnClick_FacebookLogin()
	{
		// A click is dropped when LOCK returns false. If the Facebook-only lock fails, the shared
		// buttons lock is released again so the other button still works.
		if (Helper.LockExecute.LOCK ("buttons", -1) == false)
		{
			return;
		}
		if (Helper.LockExecute.LOCK ("facebookbutton", -1) == false)
		{
			Helper.LockExecute.UNLOCK ("buttons");
			return;
		}

		Helper.LoadingAttacher.ATTACH(null);

        BackButtonController.Inst.Pause();
        // Both locks are released and the back button resumed before the result is checked.
        // Success sends the login request; failure only removes the loading overlay.
        ValrinorPlatformController.Inst.Login_Facebook(isSuccess => {

			Helper.LockExecute.UNLOCK ("buttons");
			Helper.LockExecute.UNLOCK ("facebookbutton");
            BackButtonController.Inst.Resume();
            if (isSuccess == true)
			{
				NetSender.Inst.Request_Login();
			}
			else
			{
				Helper.LoadingAttacher.DEATTACH (null);
			}

		});

	}

	public void OnClick_GuestLogin()
	{
		if (Helper.LockExecute.LOCK ("buttons", -1) == false)
		{
			return;
		}
        
		Helper.LoadingAttacher.ATTACH(null);

		labelGuestLogin.color = Util.Color (160,160,160);
		// Greys the guest label and its Line child to 160,160,160 while device login runs; a
		// failed authlogin reply turns the label white again.
		labelGuestLogin.transform.FindChild ("Line").GetComponent<UISprite>().color = Util.Color (160,160,160);


		Debug.Log ("### OnClick_GuestLogin");
		ValrinorPlatformController.Inst.Login_Device(isSuccess => {

			Helper.LockExecute.UNLOCK ("buttons");
			if (isSuccess == true)
			{
				NetSender.Inst.Request_Login();

			}
			else
			{
				Helper.LoadingAttacher.DEATTACH (null);
			}

		});
	}

	public override void OnValrinorPlatform_Login (Param param)
	{
		// ready and facebook_done both request the version for this platform's directory; failed
		// only logs a warning.
		if (param.sVal == "ready" || param.sVal == "facebook_done")
		{
            NetSender.Inst.Request_Version(PatchDataManager.PlatformDirectory());
        }
        else if (param.sVal == "failed")
        {
            Debug.LogWarning("### Failed to start Valrinor Platform");
        }
    }

    public override void OnReceiveNetwork(Param param)
    {
        if (param.netData.key == "version")
		{
            ISingleton<DataDownloadManager>.Inst.Download(this, (bool result) =>
            {
                if (result == true)
                {
                    InitGame();
                }
                else
                {
                    // On failure, a popup appears only if the local language table has the
                    // message; otherwise Login reloads after three seconds without a prompt.
                    string unityDescription = ISingleton<LocalLanguageTable>.Inst.Get("popup:faildownloadtbl");
                    if (string.IsNullOrEmpty(unityDescription) == false)
                    {
                        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                        {
                            strTitle = ISingleton<LocalLanguageTable>.Inst.Get("popup:title"),
                            strDescription = ISingleton<LocalLanguageTable>.Inst.Get("popup:faildownloadtbl"),
                            callbackConfirm = new EventDelegate.Callback(() =>
                            {
                                Main.Inst.LoadScene("Login", true);
                            })
                        });
                    }
                    else
                    {
                        Util.DelayAction(this, 3.0f, () => {
                            Main.Inst.LoadScene("Login", true);
                        });
                    }
                }
            });
		}
		else if (param.netData.key == "authlogin")
		{
			// A null N is treated as a failed login: the label colour is reset and Login reloads
			// after one second.
			if (param.netData.N != null)
			{
				NetSender.Inst.Request_LobbyEntrance();
			}
			else
			{
				Debug.LogWarning ("failed Login");

                labelGuestLogin.color = Util.Color(255, 255, 255);

				Util.DelayAction (this, 1.0f, () => {
					Main.Inst.LoadScene("Login", true);
				});
            }
		}
        else if (param.netData.key == "lobbyentrance")
        {
            // The reply is kept in a static field so SceneLobbyV2 can use it instead of requesting
            // lobby entrance again.
            SceneLobbyV2.NetLobbyData = param.netData;
            StartCoroutine(EnterLobby());
        }
    }

    public override void OnNetworkError(Param param)
    {
        if (isNetworkError == true)
        {
            return;
        }

        isNetworkError = true;

        Debug.Log("### SceneLogin.OnNetworkError");
        // An open PopupSelect suppresses this popup, and because isNetworkError is already set,
        // later errors in this scene are ignored as well.
        if (FindObjectOfType<PopupSelect>() != null)
        {
            Debug.Log("### Skip PopupSelect");
            return;
        }

        string errorCode = (param.iVal > 0 ? " (CODE: " + param.iVal + ")" : string.Empty);
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:error_title", "Network Error"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_network_error", "Connection to the server has failed. Please check to see if your internet connection is stable.") + errorCode,
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:confirm", "Confirm"),
            callbackConfirm = () =>
            {
                if(Main.Inst != null)
                {
                    Main.Inst.LoadScene("Login", true);
                }
                else
                {
                    SceneLobby.isLoadDone = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
                }
            }
        });
    }

    
    public void OnClick_Credit()
    {
	    // Each tap counts up. On the 20th, the debug console flag flips and is saved as 1 or 0 for
	    // Awake to read on the next launch, and the count restarts at 0.
	    creditCount ++;

		if (creditCount == 20)
		{
			creditCount = 0;

            Debug.Log("Use Debug Console: " + !AppConfig.useDebugConsole);

            AppConfig.useDebugConsole = !AppConfig.useDebugConsole;

            EncryptedPlayerPrefs.SetInt("UseDebugConsole", (AppConfig.useDebugConsole ? 1 : 0));
            
            Debug.Log("Use Debug Console: " + AppConfig.useDebugConsole);
        }

	}

	private int creditCount = 0;


	public void AttachAudio()
	{
		COM_LobbyAudio.ATTACH ();
	}

	public void CallbackBackButton()
	{
		MonoBehaviour _this = this;

        ValrinorPlatformController.Inst.ExitApplication(() =>
        {
            BackButtonController.Inst.Register(_this, CallbackBackButton, true);
        });
    }
}
