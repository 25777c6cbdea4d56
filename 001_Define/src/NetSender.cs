/*
 * Builds client requests and sends each one as a NetPacketData keyed by a command string such as
 * "slotjoin" or "googlepurchase". Most methods fill a NetPacket_Json with named fields, pass its
 * GetNetworkData() as the body, and hand the packet to SendPacket, which forwards it to
 * NetComponent.Inst.Send. Several requests read shared state from Main.Inst.gameManager and
 * Main.Inst.slotManager, such as the current slot id, table id, bet and line count. The like,
 * friend-request, accept/ignore and friend-removal calls also remove the affected characters from
 * UserProfileCacheManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetSender : MonoBehaviour
{
    NetComponent netCom;

    static NetSender _Inst = null;
    /// <summary>
    /// On first access, looks up the NetSender component on the NetComponent singleton's GameObject
    /// and caches it. NetComponent.Inst must therefore exist and carry a NetSender. The cached
    /// reference is not reassigned anywhere here.
    /// </summary>
    public static NetSender Inst { get { if (_Inst == null) _Inst = NetComponent.Inst.GetComponent<NetSender>(); return _Inst; } }

    void Awake()
    {
        netCom = gameObject.GetComponent<NetComponent>();
    }

    /// <summary>
    /// Sends the OS name under "os". DevelopInit answers the "version" reply by starting the data
    /// download and then the guest-key or login request.
    /// </summary>
    public void Request_Version(string osname)
    {
        NetPacket_Json p = new NetPacket_Json();
        p.Add("os", osname);

        var packetData = new NetPacketData("version", null, p.GetNetworkData(), null);
        SendPacket(packetData);
    }
    /// <summary>
    /// Has no body. DevelopInit sends it after the download when either the stored access id or the
    /// access token is an empty string.
    /// </summary>
    public void Request_Guestkey()
    {
        var packetData = new NetPacketData("authguestkey", null, null, null);
        SendPacket(packetData);
    }

    public void Request_AuthExists(string accessUser, string accessType)
    {
        NetPacket_Json p = new NetPacket_Json();
        p.Add("accessUser", accessUser);
        p.Add("accessType", accessType);

        var packetData = new NetPacketData("authexists", null, p.GetNetworkData(), null);
        SendPacket(packetData);
    }

    bool bPause;

    public void PauseNetwork(bool v)
    {
        bPause = v;
    }

    /// <summary>
    /// Every request built in this class that reaches the server goes through this single call.
    /// Changing how dispatch works here therefore changes it for all of them.
    /// </summary>
    public void SendPacket(NetPacketData packetData)
    {
        NetComponent.Inst.Send(packetData);
    }

    /// <summary>
    /// The current account goes under the plain accessUser/accessType keys, and the account to
    /// switch to goes under the change-prefixed keys.
    /// </summary>
    public void Request_AuthChangePlayer(string sourceAccessUser, string sourceAccessType, string targetAccessUser, string targetAccessType)
    {
        NetPacket_Json p = new NetPacket_Json();
        p.Add("accessUser", sourceAccessUser);
        p.Add("accessType", sourceAccessType);
        p.Add("changeAccessUser", targetAccessUser);
        p.Add("changeAccessType", targetAccessType);
        var packetData = new NetPacketData("authchangeplayer", null, p.GetNetworkData(), null);
        SendPacket(packetData);
    }

    #region Lobby
    
    //[ Login ]
    public void Request_Login()
    {
        // Login takes two steps. This method passes _Request_Login as the callback to
        // GetFriendMemberList, and the authlogin packet is built in that callback rather than
        // here.
        SocialFacebook.Inst.GetFriendMemberList(_Request_Login);
    }
    void _Request_Login()
    {
        // Gathers the platform account id, access type and token, the social user id, device and
        // locale details, the language code, the platform and the build version. The player id is
        // sent twice: once as accessUser and once as udid.
        NetPacket_Json packet = new NetPacket_Json();
        string id = ValrinorPlatformController.Inst.GetPlayerId();
        string type = ValrinorPlatformController.Inst.GetAccessType();
        string token = ValrinorPlatformController.Inst.GetAccessToken();
        packet.Add("accessToken", token);
        packet.Add("accessUser", id);
        packet.Add("accessType", type);
        packet.Add("accessFBUserId", SocialFacebook.Inst.GetUserId());
        packet.Add("udid", id);
        packet.Add("device", SystemInfo.deviceName);
        packet.Add("locale", Application.systemLanguage.ToString());
        packet.Add("model", SystemInfo.deviceModel);
        packet.Add("osVersion", SystemInfo.operatingSystem);
        packet.Add("language", ISingleton<LanguageTable>.Inst.GetLanguageCode());
        packet.Add("platform", Application.platform.ToString());
        packet.Add("appVersion", AppConfig.buildVersion);
        packet.Add("isNotification", "1");

        var packetData = new NetPacketData("authlogin", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    

    // [ Lobby Entrance ]
    public void Request_LobbyEntrance()
    {
        var packetData = new NetPacketData("lobbyentrance", null, null, null);
        SendPacket(packetData);
    }
    
    public void Request_ConfirmMissionAndAchievementPopup(MissionAchievementManager.Category category, int id)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("id", id);

        // The category chooses the command. Achievement sends confirmachievementpopup, and any
        // other category sends confirmmissionpopup with the same id body.
        string key = category == MissionAchievementManager.Category.Achievement ? "confirmachievementpopup" : "confirmmissionpopup";
        var packetData = new NetPacketData(key, null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    public void Request_LobbyFreeChips()
    {
        var packetData = new NetPacketData("lobbyfreechips", null, null, null);
        SendPacket(packetData);
    }
    public void Request_RecentData()
    {
        var packetData = new NetPacketData("recentdata", null, null, null);
        SendPacket(packetData);
    }


    // [ Lobby Daily ]
    public void Request_LobbyDailySpin()
    {
        var packetData = new NetPacketData("lobbydailyspin", null, null, null);
        SendPacket(packetData);
    }
    public void Request_LobbyDailySpinRetry()
    {
        var packetData = new NetPacketData("lobbydailyspinretry", null, null, null);
        SendPacket(packetData);
    }

    // [ Slot ]
    public void Request_SlotJoin(int slotId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // slotId is sent as a string here. Request_LeaveRoom, Request_SlotTableInfo and
        // Request_BuyGiftshopItem add it as an int instead.
        packet.Add("slotId", ((int)slotId).ToString());

        var packetData = new NetPacketData("slotjoin", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_SlotJoinTo(int slotId, string tableId)
    {
        NetPacket_Json packet = new NetPacket_Json();

        packet.Add("slotId", slotId.ToString());
        packet.Add("tableId", tableId);
        var packetData = new NetPacketData("slotjointo", null, packet.GetNetworkData(), null);

        SendPacket(packetData);
    }

    public void Request_CreateSlot(int slotId, Define.GameRule.SLOTTABLE_TYPE type)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("slotId", ((int)slotId).ToString());
            // Maps the table type to the server's string: INVITE_ONLY becomes "inviteOnly" and
            // FRIEND_ONLY becomes "friendOnly". Any other value keeps the "public" default.
            string tableType = "public";
            if (type == Define.GameRule.SLOTTABLE_TYPE.INVITE_ONLY)
                tableType = "inviteOnly";
            else if (type == Define.GameRule.SLOTTABLE_TYPE.FRIEND_ONLY)
                tableType = "friendOnly";
            packet.Add("tableType", tableType);
        }
        var packetData = new NetPacketData("createallslottable", null, packet.GetNetworkData(), null);

        SendPacket(packetData);
    }

    public void Request_InviteTable(long[] friendsIDs, int slotId, string tableId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            // Friend ids go out as a long array, beside the slot id as a string and the table id.
            packet.Add("friendCharacterIDs", friendsIDs);
            packet.Add("slotId", ((int)slotId).ToString());
            packet.Add("tableId", tableId);
        }
        var packetData = new NetPacketData("invitetable", null, packet.GetNetworkData(), null);

        SendPacket(packetData);
    }
    #endregion
    
    public void Request_Roll()
    {
        // Builds a spin from current shared state. Slot and table ids come from gameManager, and
        // bet and line count come from slotManager. freespin is 1 when UseFreeSpin() returns true
        // and 0 otherwise. Both managers must exist before a roll is requested.
        GameManager game = Main.Inst.gameManager;
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("slotId", game.currentSlotID.ToString());
            packet.Add("tableId", game.tableID);
            packet.Add("bet", Main.Inst.slotManager.GetBetValueForServer());
            packet.Add("line", Main.Inst.slotManager.GetLineCount());
            packet.Add("freespin", game.UseFreeSpin() ? 1 : 0);
        }
        // Logs the assembled body before it is sent.
        Debug.Log(packet.toString());
        var packetData = new NetPacketData("slotaddreel", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_Profile(string characterId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("characterID", characterId);
        }
        var packetData = new NetPacketData("userprofile", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_SetProfile(Define.InfoRule.UserInfo userInfo)
    {
        // The text fields come from the userInfo argument, but characterThumb is taken from the
        // user currently held by UserMgr. A photo value on the argument is therefore not sent;
        // image bytes go through Request_SetProfileImage.
        Define.InfoRule.UserInfo userInfo2 = Main.GetInstance().gameManager.UserMgr.Get();
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("characterID", userInfo.characterId);
            packet.Add("characterName", userInfo.name);
            packet.Add("characterMessage", userInfo.message);
            packet.Add("characterAge", userInfo.age);
            packet.Add("characterSex", userInfo.sexType.ToString());
            packet.Add("characterLocation", userInfo.location);
            packet.Add("characterThumb", userInfo2.photo);
        }
        var packetData = new NetPacketData("setuserprofile", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    public void Request_SetProfileImage(byte[] bytes)
    {
        Debug.Log("### Request_SetProfileImage: " + bytes.Length);
        // Sends the raw image bytes as the body, with "characterThumb" as the fourth NetPacketData
        // argument in place of a JSON body. bytes must not be null, because its Length is read for
        // the log line above.
        var packetData = new NetPacketData("setuserprofileimage", null, bytes, "characterThumb");
        SendPacket(packetData);
    }

    public void Request_LeaveRoom()
    {
        // SceneInGame.pauseUpdateInfo is set before the leave request is built, so the pause is
        // already in place when slotleave is sent.
        SceneInGame.pauseUpdateInfo = true;
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("slotId", Main.Inst.gameManager.currentSlotID);
            packet.Add("tableId", Main.Inst.gameManager.tableID);
        }
        var packetData = new NetPacketData("slotleave", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_SlotTableInfo()
    {
        NetPacket_Json packet = new NetPacket_Json();
        if(Main.Inst.gameManager != null)
        {
            // Sends nothing when currentSlotID is 0 or tableID is null or empty. Nothing is sent
            // either when gameManager is null. Outside a table, the call simply returns.
            if(Main.Inst.gameManager.currentSlotID == 0 || string.IsNullOrEmpty(Main.Inst.gameManager.tableID)) {
                return;
            }
            packet.Add("slotId", Main.Inst.gameManager.currentSlotID);
            packet.Add("tableId", Main.Inst.gameManager.tableID);
            var packetData = new NetPacketData("slottableinfo", null, packet.GetNetworkData(), null);
            SendPacket(packetData);
        }
    }

    public void Request_SetLike(string characterId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("friendCharacterID", characterId);
        }
        var packetData = new NetPacketData("setlike", null, packet.GetNetworkData(), null);
        SendPacket(packetData);

        // The cache entry for the liked character is dropped after the request is queued.
        UserProfileCacheManager.Inst.Remove(characterId);
    }
    public void Request_GetLuckySpinResult(int tableId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("rewardTableID", tableId);
        }
        var packetData = new NetPacketData("getluckyspinresult", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    #region Friend

    public void Request_FriendRequest(string inviteCode, string characterId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            // The body carries only the invite code. characterId is used only to drop that
            // character from the profile cache.
            packet.Add("inviteCode", inviteCode);
        }
        var packetData = new NetPacketData("inviterequest", null, packet.GetNetworkData(), null);
        SendPacket(packetData);

        UserProfileCacheManager.Inst.Remove(characterId);
    }
    public void Request_FriendAcceptIgnore(string[] acceptCharacterId, string[] ignoreCharacterId)
    {
        // Despite its name, acceptCnt totals both lists. For example, accept [a, b] and ignore [c]
        // gives a three-slot array filled a/accept, b/accept, c/ignore. Either list may be null;
        // with both null, an empty array is sent.
        int acceptCnt = 0;
        if(acceptCharacterId != null) acceptCnt += acceptCharacterId.Length;
        if(ignoreCharacterId != null) acceptCnt += ignoreCharacterId.Length;

        Dictionary<string, string>[] array = new Dictionary<string, string>[ acceptCnt ];
        int index = 0;

        if(acceptCharacterId != null) {
            foreach(string id in acceptCharacterId) {
                Dictionary<string, string> dic = new Dictionary<string,string>();
                dic.Add("characterID", id);
                dic.Add("choice", "accept");
                array[index++] = dic;

                // Each answered character is removed from the profile cache as its entry is built.
                UserProfileCacheManager.Inst.Remove(id);
            }
        }
        if(ignoreCharacterId != null) {
            foreach(string id in ignoreCharacterId) {
                Dictionary<string, string> dic = new Dictionary<string,string>();
                dic.Add("characterID", id);
                dic.Add("choice", "ignore");
                array[index++] = dic;

                UserProfileCacheManager.Inst.Remove(id);
            }
        }
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("acceptIgnore", array);
        }
        var packetData = new NetPacketData("inviteacceptignore", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_FriendInviteList()
    {
        var packetData = new NetPacketData("getinvitelist", null, null, null);
        SendPacket(packetData);
    }

    public void Request_FriendList()
    {
        var packetData = new NetPacketData("getfriends", null, null, null);
        SendPacket(packetData);
    }
    public void Request_FriendRemove(string characterId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("friendCharacterID", characterId);
        }
        var packetData = new NetPacketData("removefriend", null, packet.GetNetworkData(), null);
        SendPacket(packetData);

        UserProfileCacheManager.Inst.Remove(characterId);
    }
    #endregion

    #region Message
    public void Request_MessageCount(Define.PostBox[] itemList)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // A null itemList is replaced by an empty string array, so the postBox key is always
        // present in the body.
        if(itemList == null)
            packet.Add("postBox", new string[0]);
        else
            packet.Add("postBox", itemList);

        var packetData = new NetPacketData("getmessagecount", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_MessageList(Define.PostBox[] itemList)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // Uses the same null-to-empty postBox handling as Request_MessageCount.
        if(itemList == null)
            packet.Add("postBox", new string[0]);
        else
            packet.Add("postBox", itemList);

        packet.Add("itemIds", itemList);
        var packetData = new NetPacketData("getmessage", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_ReceiveMessage(long[] ids)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("msgIds", ids);
        var packetData = new NetPacketData("receivemessages", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
        
    #endregion

    #region store

    public void Request_StoreList()
    {
        var packetData = new NetPacketData("getstore", null, null, null);
        SendPacket(packetData);
    }

    public void Request_BuyGiftshopItem(int id, int slotId, List<string> characterIds)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("id", id);
        packet.Add("slotId", slotId);
        // The table id comes from the current game state rather than from a parameter, while
        // slotId is taken from the argument.
        packet.Add("tableId", Main.Inst.gameManager.tableID);
        packet.Add("characterIds", characterIds);

        var packetData = new NetPacketData("buygiftshop", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    /// <summary>
    /// Sends applepurchase with only the product id, receipt and transaction id.
    /// Request_ApplePurchase sends the same command with more fields.
    /// </summary>
    public void Request_iOSPurchase(string id, string receiptData, string tranId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("productId", id);
        packet.Add("receiptData", receiptData);
        packet.Add("tranId", tranId);

        var packetData = new NetPacketData("applepurchase", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }



    public void Request_GooglePurchasePrepare(int id)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("productId", id);

        var packetData = new NetPacketData("googlepurchaseprepare", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_GooglePurchase(PurchaseAndroidController.GoogleRecept info)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // The Google receipt fields are copied one-to-one. isVipExperiencePopup is converted to 1
        // or 0, and the consuming result goes under the capitalised key "ConsumingResult".
        packet.Add("orderId", info.orderId);
        packet.Add("purchaseState", info.purchaseState);
        packet.Add("productId", info.productId);
        packet.Add("purchaseTime", info.purchaseTime);
        packet.Add("purchaseToken", info.purchaseToken);
        packet.Add("ConsumingResult", info.consumingResult);
        packet.Add("email", info.email);
        packet.Add("transactionId", info.transactionId);
        packet.Add("developerPayload", info.developerPayload);
        packet.Add("isVipExperiencePopup", info.isVipExperiencePopup ? 1 : 0);
        packet.Add("currency", info.currency);

        var packetData = new NetPacketData("googlepurchase", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_GooglePurchaseBackground(PurchaseAndroidController.GoogleRecept info)
    {
        // Builds a body identical to Request_GooglePurchase; only the command differs
        // (googlepurchasebackground). Keep the two field lists in step when either one changes.
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("orderId", info.orderId);
        packet.Add("purchaseState", info.purchaseState);
        packet.Add("productId", info.productId);
        packet.Add("purchaseTime", info.purchaseTime);
        packet.Add("purchaseToken", info.purchaseToken);
        packet.Add("ConsumingResult", info.consumingResult);
        packet.Add("email", info.email);
        packet.Add("transactionId", info.transactionId);
        packet.Add("developerPayload", info.developerPayload);
        packet.Add("isVipExperiencePopup", info.isVipExperiencePopup ? 1 : 0);
        packet.Add("currency", info.currency);

        var packetData = new NetPacketData("googlepurchasebackground", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_GooglePurchaseCancel(string transactionId)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("transactionId", transactionId);

        var packetData = new NetPacketData("googlepurchasecancel", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_ApplePurchase(PurchaseIOSController.AppleReceipt info)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // Sends the same applepurchase command as Request_iOSPurchase. The fields are read from an
        // AppleReceipt, with isVipExperiencePopup as 1 or 0 and currency added.
        packet.Add("productId", info.productId);
        packet.Add("receiptData", info.receiptData);
        packet.Add("tranId", info.transactionId);
        packet.Add("isVipExperiencePopup", info.isVipExperiencePopup ? 1 : 0);
        packet.Add("currency", info.currency);

        var packetData = new NetPacketData("applepurchase", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    #endregion
    
    #region lobby

    public void Request_InviteTableAcceptNDecline(long friendId, int slotId, string tableId, bool accept)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("friendCharacterID", friendId);
        packet.Add("slotId", slotId);
        packet.Add("tableId", tableId);
        // accept is added as a bool, unlike the daily free-spin flag, which is sent as "Y" or "N".
        packet.Add("accept", accept);

        var packetData = new NetPacketData("invitetableacceptdecline", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    
    public void Request_SetDailyFreeSpin(bool bFreespin)
    {
        NetPacket_Json packet = new NetPacket_Json();
        // The flag is sent as the string "Y" or "N".
        packet.Add("flag", bFreespin ? "Y":"N");

        var packetData = new NetPacketData("setdailyfreespin", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
    #endregion

    public void Request_Leaderboard()
    {
        var packetData = new NetPacketData("leaderboards", null, null, null);
        SendPacket(packetData);
    }

    #region MissionAchievement

    public void Request_MissionList()
    {
        var packetData = new NetPacketData("getmissionlist", null, null, null);
        SendPacket(packetData);
    }
    public void Request_GetAchivementList()
    {
        var packetData = new NetPacketData("getachivementlist", null, null, null);
        SendPacket(packetData);
    }

    #endregion

    public void Request_ChatMessage(string tableId, string characterName, string message)
    {
        NetPacket_Json packet = new NetPacket_Json();
        {
            packet.Add("tableId", tableId);
            packet.Add("characterName", characterName);
            // msgType is fixed at "P" for every chat message sent from here.
            packet.Add("msgType", "P");
            packet.Add("msg", message);
        }
        var packetData = new NetPacketData("setchatmessage", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    #region Spin

    public void Request_OpenLuckyBox()
    {
        var packetData = new NetPacketData("openluckybox", null, null, null);
        SendPacket(packetData);
    }
    public void Request_OpenLuckyBoxWithTicket()
    {
        var packetData = new NetPacketData("openluckyboxbyticket", null, null, null);
        SendPacket(packetData);
    }

    #endregion

    #region Care

    public void Request_Care(string careType)
    {
        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("careType", careType);
        var packetData = new NetPacketData("recivedcare", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }

    public void Request_VipExpeEmpire(bool bVipShop)
    {
        // Stores bVipShop on gameManager.vipshopPopup before the request goes out. The flag is
        // already set by the time any reply arrives.
        Main.Inst.gameManager.vipshopPopup = bVipShop;
        var packetData = new NetPacketData("confirmuservipexperiencepopup", null, null, null);
        SendPacket(packetData);
    }

    public void Request_StartUserVipExperience()
    {
        var packetData = new NetPacketData("startuservipexperience", null, null, null);
        SendPacket(packetData);
    }
    #endregion

    public void Request_ErrorReport(string logdata)
    {
        // Drops the log without sending anything until NetComponent reports isAuthFinished. Errors
        // raised before login finishes are therefore never reported.
        if (false == NetComponent.Inst.isAuthFinished)
        {
            return;
        }

        NetPacket_Json packet = new NetPacket_Json();
        packet.Add("errorLog", logdata);
        var packetData = new NetPacketData("saveerrorlog", null, packet.GetNetworkData(), null);
        SendPacket(packetData);
    }
}
