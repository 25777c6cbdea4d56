/*
 * Routes each server reply to a handler chosen by its command key and applies the result to the
 * game's shared managers. Awake fills the key-to-handler table, and ExecuteCommand later receives
 * a key with its decoded JSON reply. On success it corrects the client's server clock, runs the
 * matching handler on the reply's result node, raises OnReceiveNetwork and passes the result to
 * the mission tracker. On failure it raises the same event with null data and shows an error.
 * Handlers write into the user, friend, store and slot managers reached through Main, keep login
 * credentials in encrypted preferences, and some start further requests or scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using Define;
using NetUtil;
using SimpleJSON;

public class NetReceiver : GameBehaviour
{

    /// <summary>
    /// Taken from the same GameObject in Awake; the session handlers write the access id, type,
    /// token and character id into it.
    /// </summary>
    NetComponent netCom;

    //absolute msg list
    static Dictionary<string, int> absoluteMsgList;

    //bypass msg list
    static Dictionary<string, int> bypassMsgList;

    static Action receiveCallback;

    /// <summary>
    /// Several keys share one handler: slotjoin, slotjointo and createallslottable are all read by
    /// Func_SlotJoin. Dictionary.Add throws on a duplicate key, so each key can be registered only
    /// once.
    /// </summary>
    Dictionary<string, Action<JSONNode>> FuncList = new Dictionary<string, Action<JSONNode>>();
    protected override void Awake()
    {

        base.Awake();
        // GetComponent returns null when the GameObject has no NetComponent, and the handlers that
        // write session fields would then fail.
        netCom = gameObject.GetComponent<NetComponent>();

        //version info update
        FuncList.Add("version", Func_Version);

        FuncList.Add("authguestkey", Func_Guestkey);
        FuncList.Add("authlogin", Func_Login);
        FuncList.Add("lobbyentrance", Func_LobbyEntrance);
        FuncList.Add("lobbyfreechips", Func_LobbyFreeChips);

        FuncList.Add("slotjoin", Func_SlotJoin);
        FuncList.Add("slotjointo", Func_SlotJoin);
        FuncList.Add("createallslottable", Func_SlotJoin);
        FuncList.Add("slotaddreel", Func_Reel);
        FuncList.Add("slotleave", Func_SlotLeave);

        FuncList.Add("setlike", Func_SetLike);
        FuncList.Add("getinvitelist", Func_FriendInviteList);
        FuncList.Add("getfriends", Func_FriendList);
        FuncList.Add("buygiftshop", Func_BuyGiftshop);
        FuncList.Add("startuservipexperience", Func_StartUserVipExperience);
        FuncList.Add("confirmuservipexperiencepopup", Func_ConfirmUserVipexperiencePopup);
        FuncList.Add("getstore", Func_StoreList);
        FuncList.Add("recivedcare", Func_ReceivedCare);
        FuncList.Add("inviterequest", Func_FriendRequest);
        FuncList.Add("invitetableacceptdecline", Func_InviteTableAcceptNDecline);
        FuncList.Add("removefriend", Func_FriendRemove);
        FuncList.Add("userprofile", Func_Profile);
    }
    void Start()
    {

    }

    /// <summary>
    /// Entry point for one reply: key selects the handler and N is the whole reply, whose success
    /// field is compared as the string "true".
    /// </summary>
    public void ExecuteCommand(string key, JSONNode N)
    {
        // While the network is blocked, replies are dropped entirely, with no handler, event or
        // error popup.
        if (Main.Inst.IsBlockNetwork)
            return;

        // 받은 데이터 서버 시간
        if (N["success"].Value == "true")
        {
            Action<JSONNode> ActionData;


            // 객체화를 제외 하고 서버시간 보정 처리
            if (key != "recentdata" && key != "slottableinfo")
            {
                // Every successful reply except recentdata and slottableinfo re-syncs the clock,
                // but only a positive serverTs is applied, so a missing timestamp leaves the clock
                // as it was.
                long srvTime = N["result"]["serverTs"].Value.toLong();

                if (srvTime > 0)
                    Main.GetInstance().serverTime.Init(srvTime);
            }

            // A key with no handler is not an error; its result still reaches the event and the
            // mission tracker below.
            if (FuncList.TryGetValue(key, out ActionData) == true)
                ActionData(N["result"]);

            // Raised after the handler, so listeners see manager state that already holds this
            // reply.
            Trigger("OnReceiveNetwork", new NetRecvData(key, N["result"]));

            // The mission manager can be absent, so it is checked here before use.
            if (Main.Inst.gameManager.missionAchieveMgr != null)
                Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(N["result"]);
        }
        else
        {
            Debug.LogWarning(N.ToString());

            // Listeners tell a failed reply from a successful one by the null data.
            Trigger("OnReceiveNetwork", new NetRecvData(key, null));

            // A missing or empty errorCode falls back to "Unknown", so the error controller always
            // gets a code.
            string errCode = N["result"]["errorCode"].Value;
            if (string.IsNullOrEmpty(errCode))
                errCode = "Unknown";

            ServerErrorController.SHOW(errCode, N.ToString());
        }
    }

    /// <summary>
    /// Registers each entry of the urls array as a NetCommand built from its key, method and act,
    /// sets the clock and app versions, restores the last stored session into netCom, and hands the
    /// data-download and patch settings to their managers.
    /// </summary>
    void Func_Version(JSONNode N)
    {
        var msg = N["urls"].AsArray;
        int msgCount = msg.Count;

        for (int i = 0; i < msgCount; ++i)
        {
            netCom.AddCommand(new NetCommand(msg[i]["key"].Value, msg[i]["method"].Value, msg[i]["act"].Value));
        }

        //서버 타임 셋팅
        long serverTime = N["serverTs"].Value.toLong();
        // Here the timestamp is applied without the positive check used in ExecuteCommand.
        Main.GetInstance().serverTime.Init(serverTime);

        //앱 버전 및 사이즈 체크
        ISingleton<AppVersionManager>.Inst.Init(N["appVersion"].Value, N["serverVersion"].Value);

        //이전 세션 보관
        netCom.accessId = EncryptedPlayerPrefs.GetString("AccessId");
        netCom.accessType = EncryptedPlayerPrefs.GetString("AccessType");
        netCom.accessToken = EncryptedPlayerPrefs.GetString("AccessToken");

        Debug.Log("accessId: " + netCom.accessId);
        Debug.Log("accessType: " + netCom.accessType);
        // Only whether a token exists is logged, never its value.
        Debug.Log("accessToken: " + (string.IsNullOrEmpty(netCom.accessToken) ? "(empty)" : "(set)"));

        //받아온 정보 셋팅
        ISingleton<DataDownloadManager>.Inst.Init(N["clientXMLInfo"]["crc"].AsInt, N["clientXMLInfo"]["path"].Value);

        // string.Replace swaps every "[PLATFORMCDN]" placeholder in the patch JSON for the
        // platform CDN address before it is parsed.
        string json = N["clientPatchJson"]["jsonBody"].Value.Replace("[PLATFORMCDN]", ValrinorPlatformController.Inst.GetPlatformCDN());
        PatchDataManager.Inst.Load(json);
    }

    /// <summary>
    /// Keeps the guest key and token in netCom and in encrypted prefs, then requests login at once,
    /// so a login reply normally follows this one.
    /// </summary>
    void Func_Guestkey(JSONNode N)
    {
        netCom.accessId = N["guestKey"].Value;
        netCom.accessType = "guest";
        netCom.accessToken = N["accessToken"].Value;

        EncryptedPlayerPrefs.SetString("AccessId", netCom.accessId);
        EncryptedPlayerPrefs.SetString("AccessType", netCom.accessType);
        EncryptedPlayerPrefs.SetString("AccessToken", netCom.accessToken);

        NetSender.Inst.Request_Login();
    }

    /// <summary>
    /// Credentials are read from the platform controller, not from the reply, and are stored after
    /// any wipe.
    /// </summary>
    void Func_Login(JSONNode N)
    {
        bool bNewAccount = N["characterInfo"]["isNewAccount"].AsBool;
        // For a new account every stored key is deleted first; doing this after the writes below
        // would erase the new credentials.
        if (bNewAccount)
        {
            //신규 계정이면 이전 보관값 제거
            EncryptedPlayerPrefs.DeleteAllKey();
        }

        netCom.accessId = ValrinorPlatformController.Inst.GetPlayerId();
        netCom.accessType = ValrinorPlatformController.Inst.GetAccessType();
        netCom.accessToken = ValrinorPlatformController.Inst.GetAccessToken();

        EncryptedPlayerPrefs.SetString("AccessId", netCom.accessId);
        EncryptedPlayerPrefs.SetString("AccessType", netCom.accessType);
        EncryptedPlayerPrefs.SetString("AccessToken", netCom.accessToken);

        netCom.characterID = N["characterInfo"]["characterID"].Value;
        // Marks authentication as done before the user manager is filled from characterInfo.
        NetComponent.Inst.isAuthFinished = true;

        Main.GetInstance().gameManager.UserMgr.Init(N["characterInfo"]);

        AppsFlyerController.Inst.SetUserId(netCom.characterID);

        // Registration is tracked only for new accounts, with the access type just stored.
        if (bNewAccount)
            ISingleton<TrackLogManager>.Inst.CompletedRegistration(netCom.accessType);
    }

    /// <summary>
    /// Applies lobby user info and the message and invite counts, reserves the VIP popup and starts
    /// VIP experience when the user flags say so, then may reserve the package popup.
    /// </summary>
    void Func_LobbyEntrance(JSONNode N)
    {
        Main.Inst.gameManager.UserMgr.UpdateUserInfo(N["characterInfo"]);
        Main.GetInstance().gameManager.UserMgr.Get().characterMessageBoxCount = N["characterInfo"]["characterMessageBoxCount"].AsInt;
        Main.GetInstance().gameManager.UserMgr.Get().characterInviteRequestCount = N["characterInfo"]["characterInviteRequestCount"].AsInt;


        string careON = N["care"]["display"].Value;

        // 공통 팝업 관리 //
        if (Main.Inst.gameManager.UserMgr.Get().bVipExperiencePopup == true) // vip popup
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Vip, new PopupScheduler.InitData((PopupScheduler.ShowMethod)PopupVipExpInvite.OPEN));
        if (Main.Inst.gameManager.UserMgr.Get().bVipExperience == true) // begin vip experience
            Main.Inst.SetVipExperienceEmpire();

        // The package popup is reserved only when care is not shown, Util.IsPassedDays reports a
        // day passed for "packagePopupTime", and the previous scene name contains the in-game
        // prefix.
        bool isCare = N["care"]["display"].Value == "Y";

        //1일 지났는지 체크
        //1일 1회만 보여주기 
        if (!isCare &&
            Util.IsPassedDays("packagePopupTime", 1) && 
            Main.Inst.PrevScene.Contains(Define.Constant.InGameScenePreFix) == true)
        {
            PackagePopupData.ReservePopup(null);
        }
    }

    void Func_LobbyFreeChips(JSONNode N)
    {
        Main.Inst.gameManager.UserMgr.UpdateUserInfo(N["characterInfo"]);
        // The free-chip timer restarts from the getFreeChips value, then the loading overlay is
        // removed.
        Main.Inst.gameManager.UserMgr.ResetFreeChipTime(N["characterInfo"]["getFreeChips"].Value.toLong(), true);
        Helper.LoadingAttacher.DEATTACH(null);
    }

    /// <summary>
    /// Only a profile whose characterID equals the current user's is applied and shown; other
    /// profiles are ignored.
    /// </summary>
    void Func_Profile(JSONNode N)
    {
        var charId = N["characterInfo"]["characterID"].Value;

        if (charId == Main.Inst.gameManager.UserMgr.Get().characterId)
        {
            NetUtil.JsonLoader.Update_UserInfo(N["characterInfo"]);

            Trigger("OnUpdatedUserInfo");
            ProfileController.SHOW(ProfileController.Type.MyInfoOpen, null);
        }
    }

    /// <summary>
    /// Rebuilds table state from the reply and loads the slot scene when no SceneInGame exists yet.
    /// </summary>
    void Func_SlotJoin(JSONNode N)
    {
        var tableInfo = N["tableInfo"];

        var otherplayers = tableInfo["players"].AsArray;
        int otherplayersCount = otherplayers.Count;
        // Cleared first so a rejoin does not keep players from the previous table.
        Main.Inst.gameManager.ClearOtherPlayers();
        for (int i = 0; i < otherplayersCount; i++)
        {
            if (otherplayers[i]["characterID"].Value == Main.GetInstance().gameManager.UserMgr.Get().characterId)
                continue;

            // The index is the position in the reply array, counting the skipped local player; for
            // [A, me, B], A gets 0 and B gets 2.
            Main.GetInstance().gameManager.AddOtherPlayers(otherplayers[i], i);
        }

        Main.Inst.gameManager.SetTableInfo(tableInfo);
        Main.Inst.gameManager.SetJackpotList(N["jackpot"].AsArray);
        Main.Inst.gameManager.SetSlotInfo(N["slotInfo"]);
        Main.Inst.gameManager.SetFreespinCount(N["characterInfo"]["remainFreeSpinCount"].AsInt);
        SceneInGame.SlotId = tableInfo["slotId"].AsInt;

        // When already in a slot scene, only the data above is refreshed and no scene load
        // happens.
        if (GameObject.FindObjectOfType<SceneInGame>() == null)
        {
            var theme = N["slotInfo"]["themeId"].AsInt;

            BackButtonController.Inst.Pause();//슬롯 진입에 필요한 응답이 오기전까지는 백버튼 조정 되도록
            Main.GetInstance().LoadScene(ISingleton<LobbyAllSlotManager>.Inst.GetSceneName(theme), false);
        }
    }

    /// <summary>
    /// Reads one spin result, logs spent credits, passes reels, win lines, events and winnings to
    /// the slot manager, then updates user info and level-up state.
    /// </summary>
    void Func_Reel(JSONNode N)
    {
        var spinResult = N["characterSpinResult"]["spinResult"].AsArray;
        var winlines = N["characterSpinResult"]["winningLines"].AsArray;
        var charInfo = N["characterInfo"];
        var tableInfo = N["tableInfo"];

        int eventResult = N["characterSpinResult"]["effect"].AsInt;
        bool isShareReward = N["characterSpinResult"]["share"].AsInt > 0 ? true : false;

        // Without a slot manager the spin reply is dropped and user info is not updated.
        if (Main.Inst.slotManager == null)
            return;

        // Only paid spins are logged, as bet times line count; a bet of 100 on 20 lines logs 2000.
        if (Main.Inst.slotManager.IsFreeSpin() == false)
            ISingleton<TrackLogManager>.Inst.SpentCredits(Main.Inst.slotManager.GetBetValue() * Main.Inst.slotManager.GetLineCount(), Main.Inst.gameManager.currentSlotID, 1, -2);

        Main.Inst.slotManager.SetReultAndMatch(spinResult, winlines, eventResult,  isShareReward);

        long eventRewardAmount = 0;
        int eventRewardItemType = 0;

        int eventType = 0;

        string winType = N["characterSpinResult"]["winType"].Value;
        string eventTypeString = N["characterSpinResult"]["event"]["eventType"].Value;
        if (string.Equals("event", winType))
        {
            // An eventType string outside these five leaves eventType at 0, the same as "none".
            switch (eventTypeString)
            {
                case "none": eventType = 0; break;
                case "3match": eventType = 1; break;
                case "symbol": eventType = 2; break;
                case "social": eventType = 3; break;
                case "freespins": eventType = 4; break;
            }

            var eventReward = N["characterSpinResult"]["event"]["eventReward"];
            int eventThumb = N["characterSpinResult"]["event"]["eventThumb"].AsInt;

            //초기화
            eventRewardAmount = eventReward["amount"].Value.toLong();

            var eventRewardType = eventReward["type"].Value;
            // Ticket rewards are also logged as ticket gains; unknown reward types map to 0.
            switch (eventRewardType)
            {
                case "chips": eventRewardItemType = 1; break;
                case "tickets":
                    eventRewardItemType = 2;
                    ISingleton<TrackLogManager>.Inst.TicketAcq(eventRewardAmount.ToString(), "game", string.Empty);
                    break;
                case "freespins": eventRewardItemType = 3; break;

                default: eventRewardItemType = 0; break;
            }

            Main.Inst.slotManager.SetEventResult(eventType, eventRewardItemType,eventThumb, eventRewardAmount);
        }
        else if (winType.Equals("jackpot"))
        {
            // A jackpot only arms the slot manager here; no reward values are read for it.
            Main.Inst.slotManager.SetJackpotReady(true);
        }

        Main.Inst.slotManager.SetWon(N["characterSpinResult"]["wonTotalChips"].AsInt);

        Main.Inst.gameManager.UserMgr.UpdateUserInfo(charInfo, false);
        Main.Inst.gameManager.SetFreespinCount(N["characterInfo"]["remainFreeSpinCount"].AsInt);


        // OnLevelUp is raised only when the reply flags a level-up, carrying the new level.
        if (charInfo["characterLevelUp"].AsBool == true)
        {
            int charLevel = charInfo["characterLevel"].AsInt;
            Trigger("OnLevelUp", charLevel);
        }

        Trigger("OnUpdatedUserInfo", 8);
    }

    /// <summary>
    /// Stops all audio, then after one second loads the Lobby and, when a slot is still recorded,
    /// exits it.
    /// </summary>
    void Func_SlotLeave(JSONNode N)
    {
        if (Main.Inst != null)
        {
            Trigger("OnAllAudioStop");
            // The delayed action reads Main.Inst again when it runs; the null check above covers
            // only the moment of the call.
            Util.DelayAction(this, 1.0f, () =>
            {
                Main.Inst.LoadScene("Lobby");

                if (Main.Inst.gameManager.currentSlotID > 0)
                {
                    Main.Inst.gameManager.ExitSlot();
                }
            });
        }
    }

    /// <summary>
    /// The like count and wait time are written only to a friend already held by FriendMgr; unknown
    /// ids change nothing.
    /// </summary>
    void Func_SetLike(JSONNode N)
    {
        string friendCharacterID = N["friendCharacterID"].Value;
        int friendCharacterLike = N["friendCharacterLike"].AsInt;
        long remainTime = N["remainLikeAgainTime"].Value.toLong();

        var userProfile = Main.Inst.gameManager.FriendMgr.Get(friendCharacterID);
        if (userProfile != null)
        {
            userProfile.likeCount = friendCharacterLike;
            userProfile.remainLikeAgainTime = remainTime;
            Main.Inst.gameManager.FriendMgr.Set(userProfile);
        }

        Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(N);
    }

    void Func_FriendInviteList(JSONNode N)
    {
        var charInvList = N["characterInviteList"];

        // Reset before refilling, so the reply replaces the whole request list and an empty list
        // clears it.
        Main.Inst.gameManager.FriendReqMgr.Reset();

        int iCount = charInvList.Count;
        for (int i = 0; i < iCount; i++)
        {
            var data = NetUtil.JsonLoader.UserProfile(charInvList[i]);
            Main.Inst.gameManager.FriendReqMgr.Add(data);
        }
    }

    void Func_FriendList(JSONNode N)
    {
        var charList = N["characterFriends"];

        // Same full replacement as the invite list: an empty characterFriends clears all friends.
        Main.Inst.gameManager.FriendMgr.Reset();

        int iCount = charList.Count;
        for (int i = 0; i < iCount; i++)
        {
            var data = NetUtil.JsonLoader.UserProfile(charList[i]);
            Main.Inst.gameManager.FriendMgr.Add(data);
        }
    }

    void Func_BuyGiftshop(JSONNode N)
    {
        Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(N);

        Main.Inst.gameManager.UserMgr.UpdateUserInfo(N["characterInfo"], false);
        // The chip display is refreshed only when a UI manager exists.
        if (Main.Inst.uiManager != null)
            Main.Inst.uiManager.SetChip(Main.Inst.gameManager.UserMgr.Get().chip);

        Debug.Log("{Func_BuyGiftshop}\n" + N.ToString());
    }

    /// <summary>
    /// Copies the VIP experience fields from characterInfo, where 1 means true, rechecks VIP state
    /// and reloads the Lobby.
    /// </summary>
    void Func_StartUserVipExperience(JSONNode N)
    {
        var userInfo = Main.Inst.gameManager.UserMgr.Get();

        var characterinfo = N["characterInfo"];
        userInfo.bVipExperience = characterinfo["isVipExperience"].AsInt == 1 ? true : false;
        userInfo.vipExperienceLevel = characterinfo["characterVipExperienceLevel"].AsInt;
        userInfo.vipExperienceTime = characterinfo["characterVipExperienceExpire"].Value.toLong();
        userInfo.bVipExperienceEmpirePopup = characterinfo["characterVipExperienceExpirePopup"].AsInt == 1 ? true : false;
        userInfo.bVipExperiencePopup = characterinfo["enableVipExperiencePopup"].AsInt == 1 ? true : false;

        Main.Inst.gameManager.CheckVipExperience();
        Main.Inst.LoadScene("Lobby", true);
    }

    void Func_ConfirmUserVipexperiencePopup(JSONNode N)
    {
        // The store data is loaded only when the game manager reports the VIP shop popup;
        // otherwise the reply is ignored.
        if (Main.Inst.gameManager.IsVipshopPopup() == true)
        {
            Main.Inst.storeManager.SetPopupStore(
                Define.UIRule.POPUPSTOREVIP_TYPE.STORE,
                true,
                Define.UIRule.STORE_TYPE.NONE
                );
            Main.Inst.storeManager.InitFromNetwork(N);
        }
    }

    void Func_StoreList(JSONNode N)
    {
        Main.Inst.storeManager.InitFromNetwork(N);
    }


    /// <summary>
    /// Adds each item of rewards.Items to the inventory, sets the lucky box price to zero and
    /// raises OnUpdatedUserInfo once per item, then logs chip rewards.
    /// </summary>
    void Func_ReceivedCare(JSONNode N)
    {
        JSONNode CareInfo = N["rewards"];
        var items = CareInfo["Items"].AsArray;
        int itemsCount = items.Count;
        for (int i = 0; i < itemsCount; ++i)
        {
            int itemid = items[i]["itemId"].AsInt;
            int itemcount = items[i]["itemCnt"].AsInt;

            Main.Inst.gameManager.UserMgr.Get().AddInventory(itemid, itemcount);

            //관심상품 구매 후에는 럭키 박스를 무료로 사용할 수 있도록 변경
            Main.Inst.gameManager.UserMgr.Get().luckyBoxTicketPrice = 0;

            Trigger("OnUpdatedUserInfo");
        }

        // 구매내역 로깅 처리 ///

        var rewardItems = N["rewards"].AsArray;
        // Here rewards is read as an array, and only entries whose type is "chip" are logged, with
        // their number field as the amount.
        if (rewardItems != null)
        {
            int rewardItemsCount = rewardItems.Count;
            for (int i = 0; i < rewardItemsCount; i++)
            {
                if (string.Equals(rewardItems[i]["type"].Value, "chip"))
                {
                    ISingleton<TrackLogManager>.Inst.ChipAcq(rewardItems[i]["number"].Value, "care", string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Only tracking is done; the reply content is not read.
    /// </summary>
    void Func_FriendRequest(JSONNode N)
    {
        ISingleton<TrackLogManager>.Inst.InviteFriend(string.Empty);
        ISingleton<TrackLogManager>.Inst.FriendsAction( "invite");
    }

    void Func_FriendRemove(JSONNode N)
    {
        ISingleton<TrackLogManager>.Inst.FriendsAction("unfriend");
    }

    /// <summary>
    /// Joins the table only when the request succeeded, was accepted and the table still exists; an
    /// accept for a closed table shows a confirm popup, and a decline or failure does nothing.
    /// </summary>
    void Func_InviteTableAcceptNDecline(JSONNode N)
    {
        if (N["result"].AsBool == true)
        {
            if (N["accept"].AsBool == true)
            {
                if (N["isExists"].AsBool == true)
                {
                    NetSender.Inst.Request_SlotJoinTo(N["slotId"].AsInt, N["tableId"].Value);
                }
                else
                {
                    PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                    {
                        strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm"),
                        strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_user_exit"),
                    });
                }
            }
        }
    }
}
