/*
 * Runs the in-game slot scene once the loader has created its objects, and handles its server
 * traffic. Awake clears execution locks and creates the slot machine manager. Start registers the
 * back button and starts a polling coroutine that sends one table-info request at a time.
 * OnReceiveNetwork spreads the "slottableinfo" and "slotaddreel" replies across the game, slot and
 * others managers. Leaving the table goes from the back-button popup through the OnLeaveInGame
 * trigger to _LeaveGame, which shows the lobby loading panel before asking the server to leave the
 * room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Helper;

using SimpleJSON;
using Define;

public class SceneInGame : IBaseScene
{
    /// <summary>
    /// Set to true by SceneInGameLoader.OnClick_Cancel; while it is true, Start skips resuming and
    /// registering the back button.
    /// </summary>
    public static bool isCanceledScene = false;

    public static int SlotId = -1;
    public int slotIndex = 1;

    public bool useUpdateTableInfo = true;
    /// <summary>
    /// Guards the poll so only one table-info request is outstanding. UpdateTableInfo clears it
    /// before sending, and only the "slottableinfo" reply sets it again.
    /// </summary>
    public bool bUpdateTableInfo = true;

    /// <summary>
    /// While true, UpdateTableInfo waits in one-second steps and sends nothing; Start resets it to
    /// false.
    /// </summary>
    public static bool pauseUpdateInfo;

    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Forced on here, so whatever value the inspector holds, Start always starts the poll.
        this.useUpdateTableInfo = true;

        Debug.Log("SceneInGame::Awake");
        // Clears the locks, including the "cancel_loading" lock that
        // SceneInGameLoader.OnClick_Cancel may have taken.
        LockExecute.CLEAR();

        Main.Attach();
        Main.GetInstance().CreateSlotMachineManager();

        WinChipEffectController.INIT();
    }

    void Start()
    {
        SceneInGame.pauseUpdateInfo = false;

        COM_LobbyAudio.DEATTACH();

        TouchPointer.INIT();

        if (SceneInGame.isCanceledScene == false)
        {
            BackButtonController.Inst.Resume();
            BackButtonController.Inst.Register(this, OnClick_Lobby);
        }


        if (useUpdateTableInfo)
            StartCoroutine(UpdateTableInfo());

        // The pause controller is added at runtime, after the poll has started.
        gameObject.AddComponent<GamePauseController>();
    }


    private void Init()
    {

    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // These are the two bundles SceneInGameLoader loaded this scene's objects from; true also
        // unloads the objects already loaded from them.
        AssetBundleManager.Unload("InGame_Common", true);
        AssetBundleManager.Unload("InGame_Slot", true);

        BackButtonController.Inst.Unregister(this);
    }




    public override void OnUseChip(Param param)
    {
        int nums = param.iVal;
        Debug.Log("Used Chip: " + nums);
    }

    public void OnClick_Lobby()
    {
        // 뒤로가기 버튼을 팝업으로 대체하도록 다시 등록
        BackButtonController.Inst.Register(this, OnClick_Lobby);

        // The popup only asks the player; leaving starts in CallbackLeave, and only if the player
        // confirms.
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("ingame:leave_title"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("ingame:leave_ask"),
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn1"),
            strBtnCancel = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn2"),
            callbackConfirm = CallbackLeave
        });
    }

    private void CallbackLeave()
    {
        // Fires the event named "OnLeaveInGame", the same name as this class's OnLeaveInGame
        // override.
        GameBehaviour.Trigger("OnLeaveInGame");
    }

    public override void OnLoadScene(Param param)
    {
    }

    public override void OnReceiveNetwork(Param param)
    {
        var result = param.netData.N;

        // "slottableinfo" is the reply to the poll in UpdateTableInfo. Besides hints, jackpots and
        // other players, it refreshes the local user, the table gifts and the player's items. It
        // also re-arms the poll as its last step.
        if(param != null && param.netData.key == "slottableinfo")
        {
            // With no slot manager, the reply is dropped before bUpdateTableInfo is set again, so
            // polling sends nothing more until a later reply sets it.
            if (Main.Inst.slotManager == null) return;

            Main.Inst.slotManager.PlayForecast(result["tableInfo"]["hint"].AsArray);
            JSONArray player = result["tableInfo"]["players"].AsArray;
            JSONArray viewEffect = result["tableInfo"]["viewEffect"].AsArray;

            Main.Inst.gameManager.UpdateJackpotList(result["jackpot"].AsArray);

            Main.Inst.gameManager.UpdateSocialPoint(result["tableInfo"]["tableSocialPoint"].AsInt, false);

            JSONNode characterInfo = result["characterInfo"];
            Main.Inst.gameManager.UserMgr.UpdateUserInfo(characterInfo);

            Main.Inst.slotManager.GiftInfoUpdate(result["tableInfo"]["tableGiftInfo"].AsArray);

            Main.Inst.gameManager.SetReceivedSocialPoint(result["receivedSocialPoint"].AsBool);

            Main.Inst.slotManager.UpdateSlotBannerEvent(result["slotInfo"]["bannerEvent"]);
            Main.Inst.slotManager.CheckMyItem();
            UpdateOhterUsersData(player);
            UpdateOthersEffect(viewEffect);
            this.bUpdateTableInfo = true;
        }
        else if(param != null && param.netData.key == "slotaddreel")
        {
            if (Main.Inst.slotManager == null) return;

            Main.Inst.slotManager.PlayForecast(result["tableInfo"]["hint"].AsArray);

            JSONArray player = result["tableInfo"]["players"].AsArray;
            JSONArray viewEffect = result["tableInfo"]["viewEffect"].AsArray;

            Main.Inst.gameManager.UpdateJackpotList(result["jackpot"].AsArray);

            int chip = result["tableInfo"]["characterSocialChips"].AsInt;
            Main.Inst.gameManager.UpdateSocialChip(chip);
            Main.Inst.gameManager.UpdateSocialPoint(result["tableInfo"]["tableSocialPoint"].AsInt, true);
            Main.Inst.gameManager.SetReceivedSocialPoint(result["receivedSocialPoint"].AsBool);
            

            UpdateOhterUsersData(player);
            UpdateOthersEffect(viewEffect);

            JSONNode characterInfo = result["characterInfo"];

            if(characterInfo["characterLevelUp"].AsBool)
            {
                int viptier = characterInfo["characterVipTier"].AsInt;
                int vipExpLevel = characterInfo["characterVipExperienceLevel"].AsInt;
                // When the VIP experience level is exactly 99, that number replaces the tier
                // passed to the level-up popup.
                if(vipExpLevel == 99)
                {
                    viptier = vipExpLevel;
                }

                Define.UIRule.LEVELUP_REWARD_TYPE rewardType = Define.UIRule.LEVELUP_REWARD_TYPE.TICKET;

                // The reward is a ticket unless the gift item's type string is exactly "chip".
                if(string.Equals(characterInfo["characterLevelUpGiftItem"]["type"].Value, "chip"))
                {
                    rewardType = Define.UIRule.LEVELUP_REWARD_TYPE.CHIP;
                }

                // The popup is reserved with the scheduler rather than opened directly, and
                // RequestShow then asks the scheduler to display what is queued.
                Main.Inst.popupScheduler.Reserve(
                    PopupScheduler.PopupType.LevelUp,
                    new PopupScheduler.InitData(
                        PopupLevelUpController.OPEN,
                        new PopupLevelUpController.InitData(
                            characterInfo["characterLevel"].AsInt,
                            rewardType,
                            characterInfo["characterLevelUpGiftItem"]["typeCnt"].AsInt,
                            characterInfo["characterLevelUpGiftItem"]["itemId"].AsInt,
                            characterInfo["characterLevelUpGiftItem"]["itemCnt"].AsInt,
                            viptier,
                            5.0f)
                    )
                );
                Main.Inst.popupScheduler.RequestShow();
            }
                Main.Inst.slotManager.UpdateSlotBannerEvent(result["slotInfo"]["bannerEvent"]);

            // 미션 갱신 처리
            Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(result);
        }
    }

    /// <summary>
    /// Builds two parallel lists in the same order, one of IDs and one of profiles, from the
    /// players array. The entry whose characterID matches the local user is skipped. Example: three
    /// entries, one of them the local user, give two IDs and two profiles.
    /// </summary>
    void UpdateOhterUsersData(JSONArray NArray)
    {
        if(NArray == null)
        {
            Debug.LogError("UpdateUserData is null.");
            return;
        }

        int usercount = NArray.Count;
        // With an empty array the others manager is not called at all, so it keeps its previous
        // list.
        if(usercount < 1)
        {
            return;
        }

        List<string> usersID = new List<string>();
        List<Define.InfoRule.UserProfile> usersInfo = new List<Define.InfoRule.UserProfile>();

        for(int i = 0; i < usercount; ++i)
        {
            if(NArray[i]["characterID"].Value == Main.GetInstance().gameManager.UserMgr.Get().characterId)
            {
                continue;
            }

            Define.InfoRule.UserProfile userinfo = new Define.InfoRule.UserProfile();

            userinfo.characterId = NArray[i]["characterID"].Value;
            userinfo.name = NArray[i]["characterName"].Value;
            userinfo.level = NArray[i]["characterLevel"].AsInt;
            userinfo.vip = NArray[i]["characterVipTier"].AsInt;
            userinfo.vipExperienceLevel = NArray[i]["characterVipExperienceLevel"].AsInt;
            userinfo.photo = NArray[i]["characterThumb"].Value;

            usersID.Add(userinfo.characterId);
            usersInfo.Add(userinfo);
        }

        Main.Inst.gameManager.OthersMgr.UpdateOtherUsers(usersID, usersInfo);
    }

    void UpdateOthersEffect(JSONArray NArray)
    {
        if (NArray == null)
        {
            Debug.LogError("UpdateUserData is null.");
            return;
        }

        int usercount = NArray.Count;
        if (usercount < 1)
        {
            return;
        }

        // The effects go through gameManager, but the call waits until the UI manager exists.
        if (Main.Inst.uiManager == null) return;

        Main.Inst.gameManager.OthersMgr.UpdateOthersEffect(NArray);

    }

    /// <summary>
    /// Each pass waits 2 seconds, then waits further while paused, then sends only if the last
    /// reply has arrived. Example: a reply that takes 3 seconds means the next request goes out on
    /// the first 2-second tick after it arrives.
    /// </summary>
    IEnumerator UpdateTableInfo()
    {
        while(true)
        {
            yield return new WaitForSeconds(2);

            while (pauseUpdateInfo)
            {
                yield return new WaitForSeconds(1.0f);
            }

            if (bUpdateTableInfo == false)
            {
                continue;
            }
            this.bUpdateTableInfo = false;

            NetSender.Inst.Request_SlotTableInfo();
        }
    }

    /// <summary>
    /// Removes every loading overlay and attaches a fresh one, then stops all audio before the
    /// lobby loading panel is built.
    /// </summary>
    public override void OnLeaveInGame(Param param)
    {
        // 로딩처리
        LoadingAttacher.DEATTACH_ALL();
        LoadingAttacher.ATTACH(null);

        GameBehaviour.Trigger("OnAllAudioStop");
        StartCoroutine(_LeaveGame());
    }

    IEnumerator _LeaveGame()
    {
        // 로딩중 뒤로가기 버튼 안되도록 등록 해제
        BackButtonController.Inst.Pause();

        // Loads the panel asynchronously and checks at the end of each frame until it is done,
        // then places it under the scene's UIRoot.
        ResourceRequest request = Resources.LoadAsync("Prefab/PanelLoadingLobby");
        while (!request.isDone)
            yield return new WaitForEndOfFrame();

        Util.Instantiate(request.asset as GameObject, FindObjectOfType<UIRoot>().gameObject);
        LoadingAttacher.DEATTACH(null);

        // 로딩중 뒤로가기 버튼 안되도록 등록 해제
        BackButtonController.Inst.Pause();

        // The leave-room request goes out only after the lobby loading panel is on screen.
        NetSender.Inst.Request_LeaveRoom();
    }

    void OnApplicationQuit()
    {
        try
        {
            // Only a player seated at a slot (currentSlotID not 0) triggers the leave. Any
            // exception is logged as a warning so that quitting carries on.
            if (Main.Inst.gameManager != null)
            {
                if (Main.Inst.gameManager.currentSlotID != 0)
                {
                    GameBehaviour.Trigger("OnLeaveInGame");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);
        }
    }

    public override void OnButtonClickSound(Param param)
    {
        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.BTN);
    }

    private bool isNetworkError = false;
    public override void OnNetworkError(Param param)
    {
        // The popup needs the "UI Root" object that SceneInGameLoader instantiates under that
        // name; before it exists, the error is ignored.
        if (GameObject.Find("UI Root") == null)
        {
            return;
        }

        if (this.isNetworkError == true)
        {
            return;
        }
        // Never reset here, so each scene instance shows the error popup at most once.
        this.isNetworkError = true;

        // A positive error number is appended to the fallback text only. Example: iVal 500 adds "
        // (CODE: 500)", and 0 or below adds nothing.
        string code = param.iVal > 0 ? " (CODE: " + param.iVal + ")" : string.Empty;

        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM_IMPORTANT, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("popup:error_title", "Network Error"),
            strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_network_error", "Connection to the server has failed. Please check to see if your internet connection is stable." + code),
            strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:confirm", "Confirm"),
            callbackConfirm = delegate
            {
                // Uses Main's scene loading when Main exists. Otherwise it clears the lobby's
                // loaded flag and loads the Login level directly.
                if (Main.Inst != null)
                {
                    Main.Inst.LoadScene("Login");
                }
                else
                {
                    SceneLobby.isLoadDone = false;
                    Application.LoadLevel("Login");
                }
            }
        });
    }
}
