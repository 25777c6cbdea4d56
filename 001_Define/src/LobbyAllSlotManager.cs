/*
 * Keeps the lobby's slot catalogue keyed by slot id, rebuilt from a server JSON array by Load.
 * Lookups return null or -1 when nothing matches. Every IsLock overload ends in one check that
 * compares the current user's level and VIP tier with a slot's limits and reports which one
 * blocked it. The other helpers search the catalogue for banner, today and level-one slots, or
 * build localisation keys and scene names from ids.
 */
using UnityEngine;
using System.Collections.Generic;
using Define.InfoRule;
using SimpleJSON;

public class LobbyAllSlotManager : ISingleton<LobbyAllSlotManager>
{
    public enum LOCK_REASON
    {
        LEVEL,  //레벨 부족
        VIP,    //비미 부족
        UNKNOWN //알수 없음,,,
    }

    /// <summary>
    /// Filled only by Load. Dictionary enumeration order is not defined, so the first-match
    /// searches below take whichever entry comes first.
    /// </summary>
    Dictionary<int, LobbyAllSlot> allSlotList = new Dictionary<int, LobbyAllSlot>();

    public LobbyAllSlotManager()
    {
    }

    /// <summary>
    /// Clears the catalogue, then adds one entry per element, with the banner fields read from the
    /// nested bannerEvent node. isVip and isWild are true for any nonzero value. A repeated id
    /// makes Dictionary.Add throw, leaving the entries added so far.
    /// </summary>
    public void Load(JSONNode N_AllSlot)
    {
        allSlotList.Clear();

        int count = N_AllSlot.Count;
        for (int i = 0; i < count; i++)
        {
            JSONNode node = N_AllSlot[i];

            LobbyAllSlot data = new LobbyAllSlot();
            data.id = node["id"].AsInt;
            data.name = node["name"].Value;
            data.eventType = node["isEvent"].AsInt;
            data.limitLevel = node["limitLevel"].AsInt;
            data.isVip = (node["isVip"].AsInt == 0) ? (false) : (true);
            data.limitVip = node["limitVip"].AsInt;
            data.minBet = node["minBet"].AsInt;
            data.lineType = node["lineType"].AsInt;
            data.symbolGroup = node["symbolGroup"].AsInt;
            data.isWild = (node["isWild"].AsInt == 0) ? (false) : (true);
            data.socialMaxScore = node["socialMaxScore"].AsInt;
            data.socialRewardChip = node["socialRewardChip"].AsInt;
            data.socialRewardChipPerScore = node["socialRewardChipPerScore"].AsInt;
            data.payoutId = node["payoutId"].Value;
            data.themeId = node["themeId"].AsInt;
            data.image = node["image"].Value;
            data.image_2x2 = node["image_2x2"].Value;
            data.orderby = node["orderby"].AsInt;
            data.jackpot = GetJackpotValue(node["jackpot"].AsArray);
            data.allSlotDisplay = node["allSlotDisplay"].AsInt;
            data.bannerSize = node["bannerSize"].Value;
            data.isBanner = node["isBanner"].AsInt;
            JSONNode n_event = node["bannerEvent"];
            data.bannerBand = n_event["bannerBand"].Value;
            data.bannerEventPeriodType = n_event["bannerEventPeriodType"].Value;
            data.bannerEventStart = Util.toLong(n_event["bannerEventStart"].Value);
            data.bannerEventEnd = Util.toLong(n_event["bannerEventEnd"].Value);
            data.bannerEventType = n_event["bannerEventType"].Value;
            data.bannerEventAmount = n_event["bannerEventAmount"].AsInt;

            allSlotList.Add(data.id, data);
        }
    }

    /// <summary>
    /// Keeps only the first jackpot element; a null or empty array gives 0.
    /// </summary>
    public int GetJackpotValue(JSONArray NJackpot)
    {
        if (NJackpot == null || NJackpot.Count < 1)
            return 0;
        else
            return NJackpot[0].AsInt;
    }

    public LobbyAllSlot Get(int slotId)
    {
        LobbyAllSlot data = null;
        allSlotList.TryGetValue(slotId, out data);
        return data;
    }

    public int[] GetIdxs()
    {
        int[] keys = new int[allSlotList.Keys.Count];
        allSlotList.Keys.CopyTo(keys, 0);
        return keys;
    }

    public bool IsLock(int slodId)
    {
        LOCK_REASON reason = LOCK_REASON.UNKNOWN;
        return IsLock(Get(slodId), out reason);
    }

    public bool IsLock(LobbyAllSlot allSlot)
    {
        LOCK_REASON reason = LOCK_REASON.UNKNOWN;
        return IsLock(allSlot, out reason);
    }

    public bool IsLock(int slodId, out LOCK_REASON reason)
    {
        return IsLock(Get(slodId), out reason);
    }

    /// <summary>
    /// reason stays UNKNOWN for an open slot, and a missing Main, game manager or user manager
    /// counts as unlocked. The level limit is checked first, so a slot failing both checks reports
    /// LEVEL. The VIP limit applies only to VIP slots, so limitVip 3 blocks tier 2.
    /// </summary>
    public bool IsLock(LobbyAllSlot allSlot, out LOCK_REASON reason)
    {
        reason = LOCK_REASON.UNKNOWN;

        if (Main.Inst == null)
            return false;
        if (Main.Inst.gameManager == null)
            return false;
        if (Main.Inst.gameManager.UserMgr == null)
            return false;

        UserInfo myInfo = Main.Inst.gameManager.UserMgr.Get();
        if (myInfo.level < allSlot.limitLevel)
        {
            reason = LOCK_REASON.LEVEL;
            return true;
        }

        if (allSlot.isVip == true && myInfo.vip < allSlot.limitVip)
        {
            reason = LOCK_REASON.VIP;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only banner slots (isBanner nonzero) are considered, and the level limit must equal the
    /// given level exactly; otherwise the result is -1.
    /// </summary>
    public int GetUnlockSlotId(int level)
    {
        foreach (KeyValuePair<int, LobbyAllSlot> pair in allSlotList)
        {
            if (pair.Value.isBanner == 0)
                continue;

            if (pair.Value.limitLevel == level)
                return pair.Value.id;
        }
        return -1;
    }

    public string GetSlotName(int slotId)
    {
        // The id is zero-padded to four digits, so 7 gives the key slot:title_0007.
        return ISingleton<LanguageTable>.Inst.Get(string.Format("slot:title_{0:0000}", slotId), null);
    }

    public string GetSceneName(int themeId)
    {
        // themeId 3 gives SlotScene003, padded to at least three digits.
        return string.Format("SlotScene{0:000}", themeId);
    }

    public string GetSlotNameForBanner(int slotId)
    {
        // An unknown id gives an empty string instead of a lookup.
        LobbyAllSlot data = Get(slotId);
        if (data == null)
            return string.Empty;
        return ISingleton<LanguageTable>.Inst.Get(string.Format("banner:title_{0:0000}", data.id), null);
    }

    public int GetTodaySlotId()
    {
        foreach (KeyValuePair<int, LobbyAllSlot> pair in allSlotList)
        {
            // Matches bannerBand exactly, case included; with no match the result is -1.
            if (pair.Value.bannerBand == "today")
                return pair.Key;
        }
        return -1;
    }

    public int GetLevelOneSlot()
    {
        foreach (KeyValuePair<int, LobbyAllSlot> pair in allSlotList)
        {
            // The first slot open at level 1 with no VIP limit, or -1.
            if (pair.Value.limitLevel == 1 && pair.Value.limitVip == 0)
                return pair.Key;
        }
        return -1;
    }
}
