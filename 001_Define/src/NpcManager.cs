/*
 * Decides when an NPC dialogue may appear and drives it through the popup scheduler. Requests are
 * wrapped in InitData and reserved under PopupType.Npc; IsHigherPriority ranks a candidate into
 * waitingSitutaion and Show, the function bound into InitData, moves it to currentSituation and
 * displays it. Show loads the Npc prefab once, and ShowNpc picks a random gender and localized
 * line before calling Npc.Show, whose close runs OnCloseNpc to clear both situations and ask the
 * scheduler for the next popup. Play-once and time-stamp rules are kept in EncryptedPlayerPrefs,
 * and the "lobbyentrance" and "recivedcare" network messages create new requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;
using GameCommon;
using Boomlagoon.JSON;
using Helper;

public class NpcManager : GameBehaviour
{
    /// <summary>
    /// Carries one request's arguments through the scheduler as an untyped object; IsHigherPriority
    /// and Show cast it back.
    /// </summary>
    private class RequestData
    {
        public SituationType type;
        public System.Action callback;
        public float delayTime;
        public SimpleJSON.JSONNode reward;
        public bool directShow;
        public object param;
        
        public RequestData(SituationType type, System.Action callback = null, float delayTime = 0, SimpleJSON.JSONNode reward = null, bool directShow = false, object param = null)
        {
            this.type = type;
            this.callback = callback;
            this.delayTime = delayTime;
            this.reward = reward;
            this.directShow = directShow;
            this.param = param;
        }
    }

    /// <summary>
    /// Binds every request to Show on Main.Inst.npcManager, so that instance must exist when one is
    /// constructed.
    /// </summary>
    public class InitData : PopupScheduler.InitData 
        {
            public InitData(SituationType type, System.Action callback = null, float delayTime = 0, SimpleJSON.JSONNode reward = null, bool directShow = false, object param = null) 
                : base(Main.Inst.npcManager.Show, new RequestData(type, callback, delayTime, reward, directShow, param)) { }
        }
    
    /// <summary>
    /// Order matters: IsHigherPriority compares these values, so a later member outranks an earlier
    /// one, and SetOnceFlag uses each value as a bit position.
    /// </summary>
    public enum SituationType
    {
        None = 0,
        NewUserEnterToLobby,    // 가입 후 로비 최초 입장
        NewUserEnterSlot,       // 미사용 예정 - 가입 후 슬롯 최초 입장
        NotEnoughChips,         // 칩 부족 현상
        NpcCareChip,            // 칩 선물
        NpcCareFreeSpin,        // 프리 스핀 선물
        NpcCareCollection,      // 럭키박스 선물
        HintOccur,              // 도움말 보상 도움말
        JackPot                 // 미사용 예정 - 대박 잭팟 
    }

    /// <summary>
    /// Language key pattern of gender letter, situation name and a 1-based line number, e.g.
    /// "npc:W_NotEnoughChips_2".
    /// </summary>
    private const string langFormat = "npc:{0}_{1}_{2}";

    private System.Random rand = new System.Random();

    private GameObject npcPrefab;
    private Npc npcInstance;

    private SimpleJSON.JSONNode rewardData;

    private SituationType currentSituation = SituationType.None;
    /// <summary>
    /// Situation accepted by IsHigherPriority or by directShow and awaiting Show; None means
    /// nothing is pending.
    /// </summary>
    private SituationType waitingSitutaion = SituationType.None;
 
    /// <summary>
    /// Accepts a request only while no NPC is open, its situation passes IsPlayCondition and it
    /// outranks the one already waiting. For example, with HintOccur (7) waiting, NotEnoughChips
    /// (3) is refused, while JackPot (8) would replace it.
    /// </summary>
    public bool IsHigherPriority(object param)
    {
        RequestData data = (RequestData)param;
        if (currentSituation == SituationType.None
            && IsPlayCondition(data.type) && data.type > waitingSitutaion)
        {
            waitingSitutaion = data.type;
            RecordRequestHistory(data.type);
            return true;
        }

        // The request is recorded even when refused, so a play-once situation that loses is still
        // flagged as played.
        RecordRequestHistory(data.type);
        return false;
    }
    
    public bool Show(object param)
    {
        RequestData data = (RequestData)param;
        
        // directShow skips the priority check and makes this request the waiting one.
        if (data.directShow)
        {
            waitingSitutaion = data.type;
            RecordRequestHistory(data.type);
        }
        
        // Nothing was accepted, so false is returned and nothing is shown.
        if (waitingSitutaion == SituationType.None)
            return false;
        
        if (currentSituation != SituationType.None)
        {
            // 보여 줄 수 없는 상태로 바뀌었으면 스케쥴러에 아직 차례가 오지 않은 reserve는 없애도록
            waitingSitutaion = SituationType.None;
            return false;
        }

        // The situation shown is the waiting one, which can differ from data.type when another
        // request won priority, while the callback, delay and param still come from data.
        currentSituation = waitingSitutaion;
        waitingSitutaion = SituationType.None;
        
        // Only here, when the window really opens, is the HintOccur time stamp written.
        RecordRequestHistory(data.type, true);

        // The prefab is instantiated under the UIRoot only on first use, and later calls reuse the
        // instance; the callback reads currentSituation when the asset arrives.
        if (npcInstance == null)
        {
            AssetBundleManager.getAssetAsync<GameObject>(this, Define.AssetBundle.Npc, (prefab) =>
            {
                npcPrefab = prefab;
                GameObject go = Util.Instantiate(npcPrefab, FindObjectOfType<UIRoot>().gameObject);
                npcInstance = go.GetComponent<Npc>();
                StartCoroutine(ShowNpc(currentSituation, data)); 
            });
        }
        else
        {
            StartCoroutine(ShowNpc(currentSituation, data));
        }
        // true is returned before loading finishes or the delay elapses.
        return true;
    }
    
    /// <summary>
    /// HintOccur depends on Util.IsPassedDays with one day against its stored stamp,
    /// NewUserEnterToLobby and NotEnoughChips require their once flag to be unset, and every other
    /// situation passes.
    /// </summary>
    public bool IsPlayCondition(SituationType type)
    {
        switch (type)
        {
            case SituationType.HintOccur:
                return IsTimeToPlay(type, 1);
            case SituationType.NewUserEnterToLobby:
            case SituationType.NotEnoughChips:
                return !IsPlayedBefore(type);
            default:
                return true;
        }
    }
    
    private bool IsOpen()
    {
        return currentSituation != SituationType.None;
    }
    
    /// <summary>
    /// Passed to Npc.Show as whenClose; clearing both situations lets IsHigherPriority accept
    /// requests again before ShowNext runs.
    /// </summary>
    private void OnCloseNpc()
    {
        currentSituation = SituationType.None;
        waitingSitutaion = SituationType.None;
        Main.Inst.popupScheduler.ShowNext();
    }
    
    /// <summary>
    /// isOpen separates a display from a mere request: once flags are set in both cases, the
    /// HintOccur stamp only on display.
    /// </summary>
    private void RecordRequestHistory(SituationType type, bool isOpen = false)
    {
        switch (type)
        {
            case SituationType.NewUserEnterToLobby:
                SetOnceFlag(type);
                break;
            case SituationType.NotEnoughChips:
                SetOnceFlag(type);
                break;
            case SituationType.HintOccur:
                if (isOpen)
                    SetTimeStamp(type);
                break;
        }

    }
    
    /// <summary>
    /// Sets bit (int)type in the stored mask; NotEnoughChips, value 3, ORs in 8.
    /// </summary>
    private void SetOnceFlag(SituationType type)
    {
        int npcPlayedFlag = EncryptedPlayerPrefs.GetInt("npcPlayedFlag", 0);
        npcPlayedFlag |= (1 << ((int)type));
        EncryptedPlayerPrefs.SetInt("npcPlayedFlag", npcPlayedFlag);
    }

    private void SetTimeStamp(SituationType type)
    {
        // Key is the situation name plus "TimeStamp", e.g. "HintOccurTimeStamp", the same key
        // IsTimeToPlay checks.
        EncryptedPlayerPrefs.SetString(type.ToString() + "TimeStamp",
            Main.Inst.serverTime.GetCurrentServerTime().ToString());
    }

    private IEnumerator ShowNpc(SituationType type, RequestData waitingData)
    {
        yield return new WaitForSeconds(waitingData.delayTime);
        
        npcInstance.gameObject.SetActive(true);
        
        // GetGender yields only Female or Male, so BunnyGirl is never shown through this path.
        Npc.NpcType npcType = GetGender(type);
        
        string randText = GetRandomText(type, npcType);
        // The key doubles as the fallback, so a missing entry shows the key text itself.
        string text = ISingleton<LanguageTable>.Inst.Get(randText, randText);
        if (type == SituationType.NewUserEnterToLobby)
        {
            int levelOneSlot = ISingleton<LobbyAllSlotManager>.Inst.GetLevelOneSlot();
            // The lobby greeting has a placeholder filled with the level-one slot's localized
            // title; the id is padded to four digits, so slot 7 reads "slot:title_0007".
            text = string.Format(text, ISingleton<LanguageTable>.Inst.Get(string.Format("slot:title_{0:0000}", levelOneSlot)));
        }
        
        npcInstance.Show(npcType, OnCloseNpc, type, text, waitingData.callback, waitingData.param);
    }

    private string GetRandomText(SituationType type, Npc.NpcType npcType)
    {
        char ch = GetGenderStr(npcType);

        string situation = type.ToString();
        string result = string.Empty;
        int idx = 0;
        do
        {
            idx++;
            result = ISingleton<LanguageTable>.Inst.Get(string.Format(langFormat, ch, situation, idx));
        }
        while (!string.IsNullOrEmpty(result));
        
        return string.Format(langFormat, ch, situation, rand.Next(1, idx));
    }

    /// <summary>
    /// Maps the NPC type to the letter used in language keys, falling back to 'W'.
    /// </summary>
    private char GetGenderStr(Npc.NpcType gender)
    {
        switch (gender)
        {
            case Npc.NpcType.Female: return 'W';
            case Npc.NpcType.Male: return 'M';
            case Npc.NpcType.BunnyGirl: return 'S';
            default: return 'W';
        }
    }
    
    public void EnterToSlot()
    {
        
    }

    /// <summary>
    /// When care display is "Y" and type is "N", the care reward is requested from the server;
    /// otherwise a new account queues the NewUserEnterToLobby NPC.
    /// </summary>
    private void LobbyCheck(SimpleJSON.JSONNode node)
    {
        string careState = node["care"]["display"].Value;
        string careType = node["care"]["type"].Value;
        if (careState == "Y" && careType == "N")
        {
            NetSender.Inst.Request_Care("N");
        }
        else
        {
            UserManager.Type type = Main.Inst.gameManager.UserMgr.GetUserType();
            if (Main.Inst.gameManager.UserMgr.Get().isNewAccount)
                RequestToPopupScheduler(SituationType.NewUserEnterToLobby);
        }
    }
    
    /// <summary>
    /// Runs as the NPC's close callback; it builds the popup that matches rewardData's type,
    /// reserves it as OtherPopup and asks for it to be shown.
    /// </summary>
    private void ShowRewardPopup()
    {
        SituationType type = GetCareRewardType(rewardData);
        SimplePopup.InitData initData = null;
        
        ValrinorPlatformController.Inst.SendLogBucket(InfoRule.ZINNYLOG_MODECODE.npccare_mode);
        
        switch (type)
        {
            case SituationType.NpcCareChip:
                initData = new SimplePopup.InitData(Define.AssetBundle.RewardPopupData, (obj, option) =>
                {
                    // The chips are added to the local user and OnUpdatedUserInfo is fired when
                    // the popup is built; long.Parse throws if "number" is not numeric.
                    long chip = long.Parse(rewardData["number"].Value);
                    Main.Inst.gameManager.UserMgr.Get().chip += chip;
                    Trigger("OnUpdatedUserInfo");
    
                    RewardPopupData popup = obj.GetComponent<RewardPopupData>();
                    popup.Init(Define.Common.RewardType.Chip, chip);
                }, new SimplePopup.Option()
                {
                    title = "npccare:reward_title",
                    isManagedByPopupScheduler = true,
                });
                break;
            
            case SituationType.NpcCareCollection:
                initData = new SimplePopup.InitData(Define.AssetBundle.LuckyBoxCollectionRewardPopupData, (obj, option) =>
                {
                    Lobby.LuckyBox.LB_CollectionRewardPopupData popup = obj.GetComponent<Lobby.LuckyBox.LB_CollectionRewardPopupData>();
                    popup.Init(rewardData["Items"].AsArray);
                }, new SimplePopup.Option()
                {
                    title = "npccare:reward_title",
                    size = new Vector2(1046, 1010),
                    yOffset = -300,
                    isManagedByPopupScheduler = true,
                    onConfirm = () =>
                    {
                        Lobby.LuckyBox.LuckyBoxPopupData.ShowLuckyBox();                        
                    },
                    isCloseAfterConfirm = true
                });                
                break;
            
            case SituationType.NpcCareFreeSpin:
                initData = new SimplePopup.InitData(Define.AssetBundle.LuckyBoxFreeSpinRewardPopupData, (obj, option) =>
                {
                    Lobby.LuckyBox.LB_FreeSpinRewardPopupData popup = obj.GetComponent<Lobby.LuckyBox.LB_FreeSpinRewardPopupData>();
                    popup.Init(rewardData["slotId"].AsInt, rewardData["number"].AsInt);
                    // Set after Init so the confirm button sends the player to the rewarded slot.
                    option.onConfirm = popup.GoToSlot;
                }, new SimplePopup.Option()
                {
                    title = "npccare:reward_title",
                    isManagedByPopupScheduler = true,
                });
                break;
        }
        if (initData != null)
        {
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup, new PopupScheduler.InitData(SimplePopup.Show, initData));
            Main.Inst.popupScheduler.RequestShow(new PopupScheduler.PopupType[1] {PopupScheduler.PopupType.OtherPopup});
        }
    }

    /// <summary>
    /// Any unknown or missing type falls back to the chip reward.
    /// </summary>
    private SituationType GetCareRewardType(SimpleJSON.JSONNode node)
    {
        switch (node["type"].Value)
        {
            case "freespin" :
                return SituationType.NpcCareFreeSpin;
            case "chip" :
                return SituationType.NpcCareChip;
            case "Items" :
                return SituationType.NpcCareCollection;
            default :
                return SituationType.NpcCareChip;
        }
    }

    private void RequestToPopupScheduler(SituationType type)
    {
        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc, new NpcManager.InitData(type));
    }
    
    public override void OnReceiveNetwork(Param param)
    {
        switch (param.netData.key)
        {
            case "lobbyentrance":
                // Lobby entrance messages are ignored unless the lobby scene is active.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Constant.LobbySceneName)
                    break;
                LobbyCheck(param.netData.N);
                break;

            case "recivedcare":
                // Only careType "N" queues the NPC. rewardData is kept in a field because
                // ShowRewardPopup reads it later, after the NPC closes.
                if(param.netData.N["careType"].Value == "N")
                {
                    rewardData = param.netData.N["rewards"];
                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc, new NpcManager.InitData(GetCareRewardType(rewardData), ShowRewardPopup, reward: rewardData));
                    Main.Inst.popupScheduler.RequestShow(new PopupScheduler.PopupType[1] {PopupScheduler.PopupType.Npc});
                }
                break;
        }
    }
    
    public void ShowNpcWithIcon()
    {
        // Queues a chip-care NPC whose close callback opens the reward popup built from the
        // current rewardData.
        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc,
            new NpcManager.InitData(SituationType.NpcCareChip, ShowRewardPopup));
        Main.Inst.popupScheduler.RequestShow(new PopupScheduler.PopupType[0]);
    }
    
    private Npc.NpcType GetGender(SituationType type)
    {
        switch (type)
        {
            default:
                // rand.Next(0, 2) returns 0 or 1, i.e. Female or Male.
                return (Npc.NpcType)rand.Next(0, 2);
        }
    }
    
    private bool IsPlayedBefore(SituationType type)
    {
        int npcPlayedFlag = EncryptedPlayerPrefs.GetInt("npcPlayedFlag", 0);
        int sitMask = 1 << ((int)type);
        // True when SetOnceFlag has already set this situation's bit.
        return (npcPlayedFlag & sitMask) != 0;
    }
    
    private bool IsTimeToPlay(SituationType type, int passedDay)
    {
        return Util.IsPassedDays(type.ToString() + "TimeStamp", passedDay);
    }
}
