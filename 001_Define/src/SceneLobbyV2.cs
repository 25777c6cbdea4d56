/*
 * Drives the second lobby scene from loading to interaction. Awake locks popups and the back
 * button and sets ReadyCounter. Start downloads the common bundle or calls CallbackInit, which
 * either requests lobby entrance or replays the reply that SceneLogin stored in NetLobbyData.
 * WaitLobby first handles any daily spin window, then waits for OnReceiveNetwork to count
 * ReadyCounter down to zero. It then removes the loading panel, unlocks popups and the back
 * button, and starts timed server requests. OpenFriends and OpenMain swap pages behind a fading
 * cover.
 */
using System;
using System.Collections;

using UnityEngine;


public class SceneLobbyV2 : IBaseScene
{
    /// <summary>
    /// The number of lobbyentrance replies WaitLobby waits for; each reply decrements ReadyCounter
    /// by one.
    /// </summary>
    public const int MaxReadyCounter = 1;

    public enum LOBBYSCREEN { MAIN, FRIENDS }

	public UIPanel LoadingPanel;
	public UIPanel LobbyMain;
    public UIPanel LobbyBodyCover;
    public UISprite sprLobbyShadow;
    public LobbyMainAllSlotController lobbyMainAllSlotController;
    public LobbyMainFriendsController lobbyMainFriendsController;

    public Lobby.NoticeAndEventController noticeAndEventController = null;

    /// <summary>
    /// Static; reset to MaxReadyCounter in Awake and decremented per lobbyentrance reply. WaitLobby
    /// polls it every 0.1 s and continues only when it is exactly 0.
    /// </summary>
    public static int ReadyCounter = 0;
    /// <summary>
    /// Filled by SceneLogin with its lobbyentrance reply before this scene loads, so CallbackInit
    /// can reuse it instead of asking the server again; cleared near the end of WaitLobby.
    /// </summary>
    public static NetRecvData NetLobbyData = null;

    /// <summary>
    /// Makes OnNetworkError open its popup only once per scene instance.
    /// </summary>
    private bool isNetworkError = false;

	public static SceneLobbyV2 Inst = null;
    
    protected override void Awake()
	{
		base.Awake ();
		Inst = this;
        Helper.LockExecute.CLEAR();
        // The back button and popup scheduler stay locked until WaitLobby finishes, so neither an
        // exit prompt nor a scheduled popup opens over the loading panel.
        BackButtonController.Inst.Pause();
        PopupScheduler.LockScheduler = true;
        ReadyCounter = MaxReadyCounter;
        WinChipEffectController.INIT(CameraClearFlags.Depth, false);

        LoadingPanel.gameObject.SetActive (true);
        // The all-slot list stays inactive until the lobby data is loaded; WaitLobby activates it.
        lobbyMainAllSlotController.gameObject.SetActive(false);
        lobbyMainFriendsController.gameObject.SetActive(true);
    }

    // Use this for initialization
    void Start ()
	{
		COM_LobbyAudio.ATTACH();

		if (AppConfig.useAssetBundle == true)
		{
			this.InitBundle();
		}
		else
		{
			CallbackInit();
		}
		Application.targetFrameRate = 45;
	}

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.A))
        {
        }
    }

    private void InitBundle ()
	{
		AssetBundleManager.DOWNLOAD_DATA[] datas = new AssetBundleManager.DOWNLOAD_DATA[1];
		datas[0] = PatchDataManager.Inst.BuildDownloadData("Game_Common");
		AssetBundleManager.downloadAssetBundles(this, datas, true, CallbackInit);
	}

	private void CallbackInit()
	{
        Main.Attach();
        Main.WaitAttach(this, () =>
        {
            TouchPointer.INIT();
            PreloadResourceManager.SceneLobby();

            PurchaseAndroidController.Inst.Init();

            if (NetLobbyData == null)
            {
                NetSender.Inst.Request_LobbyEntrance();
            }
            else
            {
                // Replays the stored reply as an OnReceiveNetwork event instead of sending a new
                // request.
                Trigger("OnReceiveNetwork", NetLobbyData);
            }

            // The coroutine is started only once the entrance request or replay is under way, so
            // its counter check has something to wait on.
            StartCoroutine(WaitLobby());
        });
	}

    IEnumerator WaitLobby()
    {
        // If the user has daily chips, the daily spin window opens after one second, and the
        // coroutine checks every 0.1 s until the window is closed.
        if(Main.Inst.gameManager.UserMgr.Get().isDailyChips == 1)
        {
            yield return new WaitForSeconds(1.0f);
            LobbyWindowController.OPEN(LOBBY_WINDOW.DailySpin);

            while(true)
            {
                yield return new WaitForSeconds(0.1f);
                if(LobbyWindowController.IS_OPEN() == false)
                {
                    break;
                }
            }
        }

        // Polls every 0.1 s until the lobbyentrance reply has brought ReadyCounter to 0.
        while (true)
        {
            if(ReadyCounter == 0)
            {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        // AllSlotList 생성 (SceneLobby에서 넘어온 이후)
        lobbyMainAllSlotController.gameObject.SetActive(true);

        Main.Inst.gameManager.CheckVipExperience();

        Destroy(this.LoadingPanel.gameObject);
        this.LoadingPanel = null;
        BackButtonController.Inst.Register(this, CallbackBackButton, true);

        // A one-frame wait separates the panel removal from the OnLoadScene event and the popup
        // unlock.
        yield return new WaitForEndOfFrame();
        
        Trigger("OnLoadScene", "SceneLobby");
        PopupScheduler.LockScheduler = false;
        // Clearing the stored reply makes a later load of this scene request lobby entrance from
        // the server again.
        NetLobbyData = null;

        ZendeskController.Inst.Init();
        // Follow-up requests are staggered at 1, 2 and 5 seconds; the recent-data request then
        // reschedules itself from OnReceiveNetwork.
        Util.DelayAction(this, 1.0f, ValrinorPlatformController.Inst.RequestMailboxCount);
        Util.DelayAction(this, 2.0f, NetSender.Inst.Request_FriendInviteList);
        Util.DelayAction(this, 5.0f, NetSender.Inst.Request_RecentData);

        Main.Inst.popupScheduler.SetReady(true);

        BackButtonController.Inst.Resume();
        this.gameObject.AddComponent<GamePauseController>();

        PurchaseAndroidController.Inst.InitNative();

        ValrinorPlatformController.Inst.StartPromotion();
    }
    
	public override void OnReceiveNetwork (Param param)
	{
		if (param.netData.key == "lobbyentrance")
		{
			LobbyUserManager.Inst.Load(param.netData.N["lobbyPlayers"]);
            ISingleton<LobbyAllSlotManager>.Inst.Load(param.netData.N["lobbyLayout"]);

            if (param.netData.N != null)
            {
                SimpleJSON.JSONNode node = param.netData.N["dailyFreespin"];

                bool getInfoPopup = (node["isPopup"].AsInt == 1) ? true : false;
                Main.Inst.gameManager.SetFreespinPopup(getInfoPopup, node["freespinSlotId"].AsInt, node["freespinCount"].AsInt);   

                if (param.netData.N["care"]["display"].Value == "Y" && param.netData.N["care"]["type"].Value == "S")
                {
                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.LowestPriority, new PopupScheduler.InitData(LobbyWindowController.OPEN, LOBBY_WINDOW.LuckySlot));
                }

                Main.Inst.storeManager.InitFromNetwork(param.netData.N);
            }

            // Each lobbyentrance reply lowers the counter, releasing WaitLobby once it reaches 0.
            ReadyCounter--;
		}
		else if (param.netData.key == "version")
		{
            ISingleton<DataDownloadManager>.Inst.Download(this, (bool result) =>
            {
                // Runs after the data download, whatever its result: a guest key request if either
                // credential is empty, otherwise a login request.
                if (NetComponent.Inst.accessId == string.Empty || NetComponent.Inst.accessToken == string.Empty)
                {
                    NetSender.Inst.Request_Guestkey();
                }
                else
                {
                    NetSender.Inst.Request_Login();
                }
            });            
		}
        else if (param.netData.key == "recentdata")
        {
            // 초대장 갱신은 초대장 팝업 보고있으면 갱신 안됨(팝업 겹침 방지)
            bool foundPopupInvitation = (Main.Inst.popupScheduler.CurrentOpenedType == PopupScheduler.PopupType.Invitation);

            // Scheduled before the invitation checks, so recent data keeps being requested every
            // five seconds whether or not an invitation popup is shown.
            Util.DelayAction (this, 5.0f, NetSender.Inst.Request_RecentData);

            if (foundPopupInvitation == false && param.netData.N["tableInvite"].AsArray.Count > 0)
            {
                SimpleJSON.JSONArray array = param.netData.N["tableInvite"].AsArray;

                // Every invitation except the last is answered with false. With 3 entries, indices
                // 0 and 1 are sent and entry 2 goes to the popup.
                for (int i = 0; i < array.Count - 1; i++)
                {
                    //  초대내역을 받았으나, 팝업을 보지 않았을 때 보내는 api
                    NetSender.Inst.Request_InviteTableAcceptNDecline(Convert.ToInt64(array[i]["friendCharacterID"].Value), array[i]["slotId"].AsInt, array[i]["tableId"].Value, false);
                }

                // Shows or queues the newest invitation through the scheduler, then asks it to
                // show the Invitation type.
                Main.Inst.popupScheduler.ReserveOrShowNowIfPossible(PopupScheduler.PopupType.Invitation, new PopupScheduler.InitData(PopupInvitation.Show, array[array.Count - 1]), PopupScheduler.PopupType.OtherPopup);
                Main.Inst.popupScheduler.RequestShow(PopupScheduler.PopupType.Invitation);
            }
        }
	}

    public override void OnNetworkError(Param param)
    {
        if (isNetworkError == true)
        {
            return;
        }

        isNetworkError = true;
        
        // A positive code is appended to the message: iVal 503 adds " (CODE: 503)", while zero or
        // a negative value adds nothing.
        string errorCode = (param.iVal > 0 ? " (CODE: " + param.iVal + ")" : string.Empty);
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:error_title", "Network Error"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_network_error", "Connection to the server has failed. Please check to see if your internet connection is stable.") + errorCode,
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:confirm", "Confirm"),
            callbackConfirm = () =>
            {
                // Without Main.Inst, SceneLobby.isLoadDone is cleared and Login is loaded
                // directly.
                if (Main.Inst != null)
                {
                    Main.Inst.LoadScene("Login", true);
                }
                else
                {
                    SceneLobby.isLoadDone = false;
                    Application.LoadLevel("Login");
                }
            }
        });
    }

    public void Show(LOBBYSCREEN screen)
    {
        // MAIN shows the slot list, friends panel and shadow, and FRIENDS hides all three.
        if (screen == LOBBYSCREEN.MAIN)
        {
            lobbyMainAllSlotController.gameObject.SetActive(true);
            lobbyMainFriendsController.gameObject.SetActive(true);
            sprLobbyShadow.gameObject.SetActive(true);
        }
        else if (screen == LOBBYSCREEN.FRIENDS)
        {
            lobbyMainAllSlotController.gameObject.SetActive(false);
            lobbyMainFriendsController.gameObject.SetActive(false);
            sprLobbyShadow.gameObject.SetActive(false);
        }
    }
    
    public void CallbackBackButton()
	{
		MonoBehaviour _this = this;

        // The callback passed to ExitApplication registers this handler again with
        // BackButtonController.
        ValrinorPlatformController.Inst.ExitApplication(() =>
        {
            BackButtonController.Inst.Register(_this, CallbackBackButton, true);
        });
    }

    private void SetCoverAlpha(float alpha)
    {
        LobbyBodyCover.alpha = alpha;
    }

    public void OpenFriends()
    {
        StartCoroutine(FadeToFriendPage(0.5f));
    }

    public void OpenMain()
    {
        StartCoroutine(FadeToMain(0.5f));
    }

    /// <summary>
    /// Fades the cover in over sec seconds, opens the friends window and polls every 0.1 s until
    /// LobbyFriendsController reports it open, then fades the cover out over sec again.
    /// </summary>
    private IEnumerator FadeToFriendPage(float sec)
    {
        yield return null;
        // Real time is used, so the fade does not depend on Time.timeScale.
        float stime = Time.realtimeSinceStartup;
        float alpha;
        while (true)
        {
            // Elapsed time over sec, clamped to [0.01, 1]: with sec 0.5, 0.25 s in gives 0.5, and
            // 0.6 s in clamps to exactly 1, which ends the loop.
            alpha = Mathf.Max(0.01f, Mathf.Min(1f, (Time.realtimeSinceStartup - stime) / sec));
            SetCoverAlpha(alpha);
            if (alpha == 1f) break;
            yield return null;
        }

        LobbyWindowController.OPEN(LOBBY_WINDOW.Friends);

        while (true)
        {
            if (LobbyFriendsController.isOpened) break;
            yield return new WaitForSeconds(0.1f);
        }

        stime = Time.realtimeSinceStartup;
        while (true)
        {
            // Counts down from 1; the Min clamp makes it reach exactly 0, so the equality test
            // ends the loop.
            alpha = 1f - Mathf.Min(1f, (Time.realtimeSinceStartup - stime) / sec);
            SetCoverAlpha(alpha);
            if (alpha == 0f) break;
            yield return null;
        }
        
    }

    /// <summary>
    /// Same fade in and out as FadeToFriendPage, but it closes the lobby window at full cover and
    /// fades back out without waiting on anything.
    /// </summary>
    private IEnumerator FadeToMain(float sec)
    {
        yield return null;
        float stime = Time.realtimeSinceStartup;
        float alpha;
        while (true)
        {
            alpha = Mathf.Max(0.01f, Mathf.Min(1f, (Time.realtimeSinceStartup - stime) / sec));
            SetCoverAlpha(alpha);
            if (alpha == 1f) break;
            yield return null;
        }
        
        LobbyWindowController.CLOSE();

        stime = Time.realtimeSinceStartup;
        while (true)
        {
            alpha = 1f - Mathf.Min(1f, (Time.realtimeSinceStartup - stime) / sec);
            SetCoverAlpha(alpha);
            if (alpha == 0f) break;
            yield return null;
        }
    }

    public override void OnButtonClickSound(Param param)
	{
		GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BTN);
	}
}
