/*
 * Holds the current player's per-session slot state: the active slot's pay lines, minimum bet,
 * jackpot amounts, free-spin counters and table social points. It also creates the user, friend,
 * other-player and mission managers. Slot setup comes from server JSON (SetSlotInfo) or from the
 * local slot table (SetSlotData). Both paths feed SetPayLine, which fills the payLine grid and
 * colour list read later by GetPayLinePosition and GetPaylineColor. SetJackpotList must size the
 * jackpot array before UpdateJackpotList refreshes it. Several setters push changes to the UI, the
 * popup scheduler or an OnUpdatedUserInfo trigger.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Define.GameRule;



public class GameManager
{
    public int currentSlotID;
    /// <summary>
    /// One row per pay line of the current slot and five columns. Each cell holds 1, 2 or 3 from
    /// GetPayLineValue, or 0 for an unmapped value.
    /// </summary>
    private int[,] payLine;
    private int minBet;
    /// <summary>
    /// SetJackpotList sizes this to the server array's length, and UpdateJackpotList and both
    /// UpdateJackpot overloads rely on that length.
    /// </summary>
    public long[] jackpotMoneyList;
    /// <summary>
    /// Remaining free spins, counted down by UseFreeSpin and cleared by ExitSlot.
    /// </summary>
    public int freeSpinCount;
    /// <summary>
    /// Spins granted in the current run. The first SetFreespinCount sets it while it is zero and
    /// AddFreeSpinTotal grows it. It is cleared when spins run out, on ExitSlot or by
    /// ReleaseFreespin.
    /// </summary>
    public int freeSpinTotalCount;
    public int freeSpinSlotID;
    public bool freeSpinPopup;

    public string tableID = "";    // 테이블 id
    public int tableSocialMaxPoint;
    public int tableSocialPoint = 0;
    public int tableSocialRewardChips = 0;
    public int characterSocialChips;
    public SLOTTABLE_TYPE tableType;
    public bool receivedSocialPoint;
    public int freespinNum = 0;


    public UserManager UserMgr = new UserManager();
    public FriendManager FriendMgr = new FriendManager();
    public FriendRequestManager FriendReqMgr = new FriendRequestManager();
    public OthersManager OthersMgr = new OthersManager();
    public MissionAchievementManager missionAchieveMgr = new MissionAchievementManager();

    /// <summary>
    /// Colour strings prefixed with '#', one per payLine row in the same order, read by
    /// GetPaylineColor with a 1-based index.
    /// </summary>
    List<string> payLineColor;


    public bool vipshopPopup;

    public GameManager()
    {
        Init();
    }

    public void Init()
    {
        FriendMgr.Init();
        FriendReqMgr.Init();
        OthersMgr.Init();

    }

    public void Reset()
    {
        // Only the mission manager is replaced with a fresh instance; the other managers keep
        // their state.
        missionAchieveMgr = new MissionAchievementManager();
    }

    private void SetInfo(string name)
    {


    }

    /// <summary>
    /// Sets up the current slot from a server node, and an id of 0 leaves all slot state unchanged.
    /// Unlike SetSlotData, it also reads the free-spin number and social reward chips.
    /// </summary>
    public void SetSlotInfo(SimpleJSON.JSONNode NMySlot)
    {
        int slotIDIdx = NMySlot["id"].AsInt;
        if (slotIDIdx == 0)
            return;

        Debug.Log(slotIDIdx);


        currentSlotID = slotIDIdx;

        SetEventData(NMySlot["isEvent"].AsInt);
        minBet = NMySlot["minBet"].AsInt;
        SetPayLine(NMySlot["lineType"].AsInt);
        freespinNum = NMySlot["freespinNum"].AsInt;
        tableSocialRewardChips = NMySlot["socialRewardChip"].AsInt;
    }

    public void SetSlotData(int slotidx)
    {
        if (slotidx == 0)
            return;

        Debug.Log(slotidx);


        currentSlotID = slotidx;

        // Same setup as SetSlotInfo, but read from the local slot table row with this id.
        DB_Slot row = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>(slotidx);
        SetEventData(row.event_type);
        minBet = row.min_bet;
        SetPayLine(row.line_type);
    }

    /// <summary>
    /// Refreshes jackpot amounts in place, so SetJackpotList must have created an array of the same
    /// length first. A length mismatch logs an error and changes nothing.
    /// </summary>
    public void UpdateJackpotList(SimpleJSON.JSONArray NAJackpot)
    {
        int listCount = NAJackpot.Count;
        if (listCount != jackpotMoneyList.Length)
        {
            Debug.LogError("Miss Match Jackpot Data!");
            return;
        }

        long jackpotValue = 0;
        for (int i = 0; i < listCount; ++i)
        {
            // Values arrive as strings. An entry that doesn't parse as long keeps its previous
            // amount.
            if (!long.TryParse(NAJackpot[i].Value, out jackpotValue))
            {
                Debug.LogWarning("Jackpot Value Error!");
                continue;
            }

            jackpotMoneyList[i] = jackpotValue;
        }
    }

    /// <summary>
    /// Scans every payline table row and keeps those whose type matches. Each kept row is mapped
    /// again by its id, and rows that map to null are skipped. The result keeps table order.
    /// </summary>
    void SetPayLine(int lineType)
    {
        List<DB_PayLineTable> payList = new List<DB_PayLineTable>();
        DBTable table = ISingleton<DBManager>.Inst.GetTable("payline");
        int mRow = table.Count;
        for (int i = 0; i < mRow; i++)
        {
            int type = table.GetFromIdx<int>(i, "type");
            if (type == lineType)
            {
                int id = table.GetFromIdx<int>(i, "id");

                DB_PayLineTable row = table.Mapping<DB_PayLineTable>(id);

                if (row != null)
                    payList.Add(row);

            }
        }

        int rowNum = payList.Count;
        payLine = new int[rowNum, 5];
        payLineColor = new List<string>();

        for (int i = 0; i < rowNum; i++)
        {
            payLine[i, 0] = GetPayLineValue(payList[i].slot_1);
            payLine[i, 1] = GetPayLineValue(payList[i].slot_2);
            payLine[i, 2] = GetPayLineValue(payList[i].slot_3);
            payLine[i, 3] = GetPayLineValue(payList[i].slot_4);
            payLine[i, 4] = GetPayLineValue(payList[i].slot_5);
            payLineColor.Add(string.Format("#{0}", payList[i].color));
        }
    }

    /// <summary>
    /// Cumulative points to reach a tier: the sum of require_point for tiers 0 through vipTier, so
    /// tier 2 adds the rows for 0, 1 and 2. Tiers above 10 return 0.
    /// </summary>
    public long GetRequirePoint(int vipTier)
    {
        //초과 방지
        if (vipTier > 10)
            return 0;

        long multiValue = 0;
        for (int i = 0; i < vipTier + 1; ++i)
        {
            DB_VipTier vip_tier_row = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(i));
            multiValue += vip_tier_row.require_point;
        }

        return multiValue;
    }

    /// <summary>
    /// Points still needed for the next tier: the cumulative requirement of tier + 1 minus the
    /// user's current point. At tier 10 or above it returns 0.
    /// </summary>
    public long GetRequireNextPoint()
    {
        int currentTier = UserMgr.Get().vip;
        long currentPoint = UserMgr.Get().point;

        if (currentTier < 10)
        {
            long returnvalue = GetRequirePoint(currentTier + 1);
            return returnvalue - currentPoint;
        }
        else
            return 0;

    }

    /// <summary>
    /// Takes a 1-based line number, so i = 1 reads payLineColor[0]. Zero, negative or past-the-end
    /// values, and strings Unity cannot parse as an HTML colour, log an error and return white.
    /// </summary>
    public Color GetPaylineColor(int i)
    {
        Color color;
        if (i <= 0 || payLineColor.Count <= i - 1)
        {
            Debug.LogError("Error PaylineColor Data. index : " + i);
            return Color.white;
        }
        if (ColorUtility.TryParseHtmlString(payLineColor[i - 1], out color))
            return color;
        else
        {
            Debug.LogError("Error PaylineColor Data. index : " + i);
            return Color.white;
        }

    }

    /// <summary>
    /// Maps 0..14 to 1, 2 or 3 in bands of five, so 7 gives 2. Any other value logs an error and
    /// gives 0.
    /// </summary>
    int GetPayLineValue(int x)
    {
        switch (x)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                return 1;
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                return 2;
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
                return 3;
            default:
                Debug.LogError("Payline Value Error!!!!!!");
                return 0;
        }
    }

    void SetEventData(int p)
    {
    }

    /// <summary>
    /// Shifts the stored 1..3 to 0..2, so a stored 3 gives 2 and an unmapped 0 gives -1.
    /// </summary>
    public int GetPayLinePosition(int i, int j)
    {
        return payLine[i, j] - 1;
    }

    public int GetMinBet()
    {
        return minBet;
    }

    public void SetUserData(string userName, long userChip)
    {
        UserMgr.Get().chip = userChip;
        UserMgr.Get().name = userName;
    }

    /// <summary>
    /// Returns an amount only when there is exactly one jackpot. With several jackpots it returns
    /// 0, and the indexed overload must be used.
    /// </summary>
    public long UpdateJackpot()
    {
        if (jackpotMoneyList.Length == 1)
            return jackpotMoneyList[0];
        else
            return 0;

    }

    public long UpdateJackpot(int idx)
    {
        // Indices at or past the array length give 0.
        if (jackpotMoneyList.Length > idx)
            return jackpotMoneyList[idx];
        else
            return 0;

    }

    /// <summary>
    /// Free-spin counters and the slot id go back to 0, and the other-player list is reset. Pay
    /// lines, jackpots and table info are kept.
    /// </summary>
    public void ExitSlot()
    {
        freeSpinCount = 0;
        freeSpinTotalCount = 0;
        currentSlotID = 0;
        OthersMgr.Init();
    }

    /// <summary>
    /// Consumes one spin and returns true. When none remain, it clears the run total and returns
    /// false.
    /// </summary>
    public bool UseFreeSpin()
    {
        if (freeSpinCount > 0)
        {
            freeSpinCount--;
            return true;
        }
        else
        {
            freeSpinTotalCount = 0;
            return false;
        }
    }

    public bool HasFreeSpin()
    {
        if (freeSpinCount > 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Copies one player's profile fields from JSON into the other-players manager.
    /// </summary>
    public void AddOtherPlayers(SimpleJSON.JSONNode NData, int i)
    {
        Define.InfoRule.UserProfile userProfile = new Define.InfoRule.UserProfile();

        userProfile.characterId = NData["characterID"].Value;
        userProfile.name = NData["characterName"].Value;
        userProfile.level = NData["characterLevel"].AsInt;
        userProfile.vip = NData["characterVipTier"].AsInt;
        userProfile.photo = NData["characterThumb"].Value;

        OthersMgr.AddOtherUser(userProfile);

    }

    internal void ClearOtherPlayers()
    {
        OthersMgr.Init();
    }

    /// <summary>
    /// Allocates one entry per server element and fills them through UpdateJackpotList, so the
    /// lengths match. A null array logs an error and keeps the old list.
    /// </summary>
    public void SetJackpotList(SimpleJSON.JSONArray NAJackpot)
    {
        if (NAJackpot == null)
        {
            Debug.LogError("Error!!");
            return;
        }

        if(jackpotMoneyList != null)
        {
            jackpotMoneyList = null;
        }

        jackpotMoneyList = new long[NAJackpot.Count];

        UpdateJackpotList(NAJackpot);
    }

    public void SetTableInfo(SimpleJSON.JSONNode NTableInfo)
    {
        tableID = NTableInfo["tableId"].Value;
        tableSocialMaxPoint = NTableInfo["tableSocialMaxPoint"].AsInt;
        tableSocialPoint = NTableInfo["tableSocialPoint"].AsInt;

        tableType = GetTableType(NTableInfo["tableType"].Value);
    }

    /// <summary>
    /// 'inviteOnly' and 'friendOnly' map to their types. Any other string, including empty, becomes
    /// PUBLIC.
    /// </summary>
    public SLOTTABLE_TYPE GetTableType(string type)
    {
        SLOTTABLE_TYPE returnValue;

        switch (type)
        {
            case "inviteOnly":
                returnValue = SLOTTABLE_TYPE.INVITE_ONLY;
                break;
            case "friendOnly":
                returnValue = SLOTTABLE_TYPE.FRIEND_ONLY;
                break;
            default:
                returnValue = SLOTTABLE_TYPE.PUBLIC;
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Only a changed value is stored. The UI shows the point and the combined reward only when
    /// MyPoint is false and a UI manager exists.
    /// </summary>
    public void UpdateSocialPoint(int socialPoint, bool MyPoint = false)
    {
        if (tableSocialPoint != socialPoint)
        {
            tableSocialPoint = socialPoint;

            if (!MyPoint)
            {
                if (Main.Inst.uiManager != null)
                {
                    Main.Inst.uiManager.UpdateSocialPoint(tableSocialPoint, Define.UIRule.TransValueToString.ToMoney(GetSocialTotalValue()));
                }
            }

        }
    }

    public void UpdateSocialChip(int socialChips)
    {
        characterSocialChips = socialChips;
    }

    /// <summary>
    /// Plays the receive effect when bReceived is true. The flag is reset to false before
    /// returning, so it never stays true after the call.
    /// </summary>
    public void SetReceivedSocialPoint(bool bReceived)
    {
        receivedSocialPoint = bReceived;
        if (receivedSocialPoint)
        {
            Main.Inst.uiManager.PlaySocialRecieve();
        }
        receivedSocialPoint = false;
    }

    /// <summary>
    /// Overwrites freeSpinCount directly without touching the run total. When bPopup is true, it
    /// reserves a free-spin popup with the same id and count.
    /// </summary>
    public void SetFreespinPopup(bool bPopup, int freeSpinId, int freeSpinCnt)
    {
        freeSpinSlotID = freeSpinId;
        freeSpinCount = freeSpinCnt;

        freeSpinPopup = bPopup;

        if (bPopup == true)
        {
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.FreeSpin, new PopupScheduler.InitData(
        new PopupScheduler.ShowMethod(PopupFreeSpin.OPEN),
        new PopupFreeSpin.FreeSpinParam(freeSpinId, freeSpinCnt, null, true, 0L)
        ));
        }
    }

    public bool IsFreeSpinPopup()
    {
        return freeSpinPopup;
    }

    public void UpdateVipExperience()
    {
        if (UserMgr != null)
        {
            UserMgr.User.EnableVipExperience();
        }

        GameBehaviour.Trigger("OnUpdatedUserInfo");
    }

    /// <summary>
    /// Fires OnUpdatedUserInfo when SetVipExperience reports a change. If the empire offer is open,
    /// it ends the timer, then reserves a yes/no popup whose answer goes to Request_VipExpeEmpire.
    /// </summary>
    public void CheckVipExperience()
    {
        if (UserMgr != null)
        {
            if (UserMgr.User.SetVipExperience())
            {
                //업데이트된 유저정보
                GameBehaviour.Trigger("OnUpdatedUserInfo");
            }

            if (UserMgr.User.IsOpenVipexperienceEmpire())
            {
                //제국 이벤트 타이머 종료
                Main.Inst.gameManager.VipExperienceTimeout();

                //제국 이벤트 선택창 오픈
                PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("vipexperience:empiretitle", null),
                    strDescription = ISingleton<LanguageTable>.Inst.Get("vipexperience:empiredesc", null),
                    callbackConfirm = () =>//예
                    {
                        NetSender.Inst.Request_VipExpeEmpire(true);
                    },
                    callbackCancel = () =>//아니요
                    {
                        NetSender.Inst.Request_VipExpeEmpire(false);
                    },
                    useScheduler = false
                };

                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Vip, new PopupScheduler.InitData(
                                new PopupScheduler.ShowMethod(PopupSelect.OPEN),
                                param
                                ));
            }
        }
    }

    public void VipExperienceTimeout()
    {
        if (UserMgr != null)
        {
            UserMgr.User.VipExperienceTimeOut();
        }

        GameBehaviour.Trigger("OnUpdatedUserInfo");
    }

    public bool IsVipshopPopup()
    {
        return vipshopPopup;
    }

    /// <summary>
    /// The total is taken from the count only while no run is active (total 0), so a mid-run call
    /// changes the remaining spins but not the total.
    /// </summary>
    public void SetFreespinCount(int p)
    {
        freeSpinCount = p;
        if (freeSpinTotalCount == 0)
        {
            freeSpinTotalCount = freeSpinCount;
        }
    }

    public void UpdateFreespinCount()
    {
        if (freeSpinCount <= 0)
            return;

        Main.Inst.slotManager.StartFreeSpin(false);
    }

    /// <summary>
    /// Casting first makes the two ints add in long, so the sum cannot overflow int.
    /// </summary>
    public long GetSocialTotalValue()
    {
        return (long)tableSocialRewardChips + characterSocialChips;
    }

    public void AddFreeSpinTotal(int eventReward)
    {
        freeSpinTotalCount += eventReward;
    }

    public void ReleaseFreespin()
    {
        freeSpinTotalCount = 0;
    }
}
