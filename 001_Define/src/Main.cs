/*
 * Keeps one persistent game controller alive across scenes and sends scene changes through it.
 * Awake marks the object to survive scene loads, builds the game manager, adds the popup, notice
 * and NPC components, and starts a repeating play-time report. LoadScene checks disk space for
 * in-game scenes, then tears down the per-scene slot and UI managers and clears caches before
 * loading, so CreateSlotMachineManager has to rebuild them afterwards. Other scripts reach the
 * controller through the static instance that Attach sets, and WaitAttach holds their work back
 * until that instance exists and network authentication has finished. A restartable coroutine ends
 * the trial VIP period with a prompt that depends on whether a slot is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Define;

public partial class Main : MonoBehaviour
{
    public bool isNetwork;
    public GameManager     gameManager;
    public SlotMachineManager slotManager;
    public ServerTime serverTime = new ServerTime();
    public SlotBannerManager bannerManager = new SlotBannerManager();
    public UIManager uiManager;
    public StoreManager storeManager = new StoreManager();
    public NpcManager npcManager;
    public PopupScheduler popupScheduler;

    public ErrorHandler errorHandler = new ErrorHandler();
    public NoticePopupManager noticePopupManager;

    public bool IsBlockNetwork;
    public bool AutoHacked;
    public string PrevScene { get; private set; }

    Coroutine vipExperienceTimer;

    static Main instance = null;
    public static Main Inst
    {
        // Unity's overloaded bool test makes a destroyed component count as false, so this returns
        // null both after destruction and before Attach.
        get { return instance ? instance : null; }
    }


    public static Main GetInstance()
    {
        Main instance = Main.instance;
        if (!instance)
        {
            Debug.LogError("There needs to be one active MyClass script on a GameObject in your scene.");
            return null;
        }
        return Main.instance;
    }

    public static bool IsInstance()
    {
        if (instance == null)
            return false;
        else
            return true;
    }

    public static void Attach()
    {
        // Reuses any Main already in the scene and only creates a new GameObject when none is
        // found.
        instance = FindObjectOfType(typeof(Main)) as Main;
        if (instance == null)
        {
            GameObject instanceGo = new GameObject();
            instanceGo.name = "Main";
            instance = instanceGo.AddComponent<Main>();
        }
    }

    /// <summary>
    /// Runs the callback at once when ready; otherwise it polls every 0.05 seconds on the caller's
    /// coroutine, so the wait ends without a callback if that component's object is destroyed
    /// first.
    /// </summary>
    public static void WaitAttach(MonoBehaviour com, Action callback)
    {
        if (null != instance && NetComponent.Inst.isAuthFinished)
        {
            callback();
        }
        else
        {
            com.StartCoroutine(_WaitAttach(callback));
        }
    }

    static IEnumerator _WaitAttach(Action callback)
    {
        while (true)
        {
            if (null != instance && NetComponent.Inst.isAuthFinished)
                break;
            else
                yield return new WaitForSeconds(0.05f);
        }
        callback();
    }

    public void InitSlotMachine()
    {
        slotManager.InitSlotMachine();
    }

    void Awake()
    {
        Application.logMessageReceived += Util.ReportCrash;
        Application.targetFrameRate = 45;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        DontDestroyOnLoad(this);
        gameManager = new GameManager();
        popupScheduler = gameObject.AddComponent<PopupScheduler>();
        noticePopupManager = gameObject.AddComponent<NoticePopupManager>();
        npcManager = gameObject.AddComponent<NpcManager>();
        // Every 600 seconds of run time, PlayTimer reports play time with a value of 10, and it
        // repeats for the object's whole lifetime.
        StartCoroutine(PlayTimer(600));
    }

    IEnumerator PlayTimer(int trackLogTime)
    {
        while (true)
        {
            yield return new WaitForSeconds(trackLogTime);
            TrackLogManager.Inst.PlayTime(10);
        }

    }


    void Start()
    {
        PrevScene = string.Empty;
    }

    public void LoadScene(string sceneName, bool isForce = false)
    {
        // A request for the scene already loaded is ignored unless isForce is set, which the
        // disk-space popup uses to reload Lobby.
        if (!isForce && Application.loadedLevelName == sceneName)
            return;
        if (String.IsNullOrEmpty(sceneName))
            return;

        // The length guard stops Substring from throwing on short names such as "Lobby", which
        // have fewer than nine characters.
        if (sceneName.Length >= 9 && sceneName.Substring(0, 9) == Define.Constant.InGameScenePreFix)
        {
            int freeSpace = DiskInformation.Inst.GetFreeSpace();
            // A free space below 100 cancels the load, and confirming the popup forces a load of
            // Lobby on a zero-second delay instead.
            if (freeSpace < 100)
            {
                PopupSelect.OPEN(
                        new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                        {
                            strTitle = LanguageTable.Inst.Get("popup:err_common_title", null),
                            strDescription = LanguageTable.Inst.Get("popup:err_disk_error", null),
                            callbackConfirm = () => { Util.DelayAction(this, 0.0f, () => { Main.Inst.LoadScene("Lobby", true); }); }
                        });
                return;
            }
        }

        // With asset bundles, the slot id is stored for the loader and the generic prefix scene is
        // loaded in place of the named one, so the disk check above still sees the original name.
        if (AppConfig.useAssetBundle && sceneName.Length >= 9 && sceneName.Substring(0, 9) == Define.Constant.InGameScenePreFix)
        {
            SceneInGameLoader.SLOT = SceneInGame.SlotId;
            sceneName = Define.Constant.InGameScenePreFix;
            SceneInGame.isCanceledScene = false;
        }

        // The slot and UI managers are per-scene; they are destroyed and nulled here so
        // CreateSlotMachineManager builds fresh ones after the load.
        if (slotManager != null)
        {
            slotManager.DestroyMe();
            slotManager = null;
        }

        if (uiManager != null)
        {
            uiManager.DestroyMe();
            uiManager = null;
        }

        SceneLobby.isLoadDone = false;
        TextureCacheManager.Inst.Purge(true);
        Helper.LockExecute.CLEAR();
        instance.popupScheduler.Clear();
        // The scheduler gets the target scene name, which may be the rewritten prefix name.
        instance.popupScheduler.OnResetPopupScheduler(new GameBehaviour.Param() { sVal = sceneName });

        if (sceneName == "Login")
            NetComponent.Inst.DestroyComponent();

        AudioCommonManager.StopAllAudio();
        AssetBundleManager.CancelDownload();

        // PrevScene must be recorded before LoadLevel, while loadedLevelName still names the scene
        // being left.
        PrevScene = Application.loadedLevelName;
        Application.LoadLevel(sceneName);
    }

    public static void FadeCall(Action callback)
    {
        CameraFade.FadeOutIn(Util.Color(0, 0, 20, 255), 0.5f, 0.5f, callback);
    }

    public void CreateSlotMachineManager()
    {
        if (slotManager == null)
        {
            slotManager = new SlotMachineManager();
        }

        if (uiManager == null)
        {
            uiManager = new UIManager();
        }
    }

    public void SetVipExperienceEmpire()
    {
        // Stopping the previous coroutine ensures only one expiry timer runs, so calling this
        // again restarts the countdown from the current expiry time.
        if (vipExperienceTimer != null)
        {
            StopCoroutine(vipExperienceTimer);
        }

        vipExperienceTimer = StartCoroutine(VipExperienceTimer());
    }

    public void UpdateVipExperienceTimer()
    {

    }

    IEnumerator VipExperienceTimer()
    {
        // The time left is the VIP expiry minus the current server time, used directly as seconds;
        // for example, an expiry of 1000 at server time 940 waits 60 seconds, and a result of zero
        // or less ends the coroutine with no prompt.
        long time = gameManager.UserMgr.Get().vipExperienceTime - serverTime.GetCurrentServerTime();
        if (time <= 0L) yield break;

        yield return new WaitForSeconds((float)time);

        // After expiry the prompt waits, checking once a second, until Lobby or a scene whose name
        // starts with "SlotScene" is loaded.
        while (true)
        {
            if (string.Compare(Application.loadedLevelName, "Lobby") == 0 || (Application.loadedLevelName.Length >= 9 && string.Compare(Application.loadedLevelName.Substring (0, 9), "SlotScene") == 0))
            {
                break;
            }
            yield return new WaitForSeconds(1.0f);
        }

        // Inside a slot, auto-spin and the idle timer are stopped and every open select popup is
        // closed before the leave prompt, which triggers OnLeaveInGame when confirmed.
        if (gameManager.currentSlotID > 0)
        {
            if (slotManager != null)
            {
                slotManager.SetAuto(false);
                slotManager.StopIdleTimer();
            }

            List<GameObject> popupList = PopupBehaviour.gameObjects;

            PopupSelect pop;
            foreach(GameObject obj in popupList)
            {
                pop = obj.GetComponent<PopupSelect>();
                if(pop != null)
                {
                    pop.OnClick_Exit();
                }
            }

            PopupSelect.OPEN(
                new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                {
                    strTitle = LanguageTable.Inst.Get("vipexperience:leaveslottitle", null),
                    strDescription = LanguageTable.Inst.Get("vipexperience:leaveslotdesc", null),
                    callbackConfirm = () =>
                    {
                        GameBehaviour.Trigger("OnLeaveInGame");
                    }
                });
        }
        else
        {
            // In the lobby, the timeout is applied, any open StoreVIP popup under UI Root is
            // force-closed, and the yes/no answer is sent to the server as true or false.
            gameManager.VipExperienceTimeout();

            GameObject root = GameObject.Find("UI Root");
            if (root != null)
            {
                Transform storevipPopup = root.transform.Find("StoreVIP");
                if (storevipPopup != null)
                {
                    PopupStoreVip storeVip = storevipPopup.GetComponent<PopupStoreVip>();
                    if (storeVip != null)
                        storeVip.OnClick_Exit_Force();
                }
            }

            PopupSelect.OPEN(
                new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
                {
                    strTitle = LanguageTable.Inst.Get("vipexperience:empiretitle", null),
                    strDescription = LanguageTable.Inst.Get("vipexperience:empiredesc", null),
                    callbackConfirm = () => { NetSender.Inst.Request_VipExpeEmpire(true); },
                    callbackCancel = () => { NetSender.Inst.Request_VipExpeEmpire(false); }
                });
        }
    }
}
