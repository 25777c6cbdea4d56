/*
 * Runs one slot machine session in Unity, from setting up the current slot to showing each spin's
 * outcome. InitSlotMachine must run first: it finds the scene controllers and reads the slot,
 * symbol and score tables to build the reel symbol pool, the wild and scatter ids and the
 * win-grade thresholds. StartRolling charges bet × lines (unless free spins remain), clears the
 * previous result and sends a roll request. The outcome is then stored through SetEventResult and
 * SetReultAndMatch into resultValue, resultMatch, grade and the event flags, and StartResult reads
 * that shared state to choose one presentation path. While the reels spin, GetTileIndex reads
 * resultValue to settle each reel, and the bet is always defaultBet scaled by betTimes, the banner
 * multiplier and the item multiplier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Define.GameRule;
using Define.UIRule;
using Define.InfoRule;
using SimpleJSON;

using System;
using JsonFx.Json;
using Helper;

public class SlotMachineManager
{
    /// <summary>
    /// Scene controllers looked up by object name in InitSlotMachine; they are null before it runs,
    /// and most public methods dereference them.
    /// </summary>
    private SlotController slotController;
    private PayLineController lineController;
    private PayLabelController payController;
    /// <summary>
    /// Backing field for slotState; changed only through SetState, which also broadcasts the new
    /// state.
    /// </summary>
    private SLOT_STATE _slotState = SLOT_STATE.READY;

    /// <summary>
    /// Every object tagged WinEffect, collected once in InitSlotMachine; InitForecast, StartResult
    /// and IsAllWinAnimationStop all scan this same array.
    /// </summary>
    private GameObject[] eventObjects;

    /// <summary>
    /// Active pay line count, kept within 1..maxLine by SetLineNum; it also sets the row count of
    /// resultMatch and how many match entries are read.
    /// </summary>
    private int lineNum = 1;
    /// <summary>
    /// Multiplier on defaultBet, kept within minBetTime..maxBetTime by SetBetNum, which falls back
    /// to 1 when out of range.
    /// </summary>
    private int betTimes = 1;
    /// <summary>
    /// Banner and item multipliers enter GetBetValue but are left out of GetBetValueForServer.
    /// </summary>
    private int bannerEventBetTimes = 1;
    private int itemEventTimes = 1;

    private int minBetTime = 1;
    public int maxBetTime = 10;

    /// <summary>
    /// Filled only by _TestSetValue and read only by _TestGetTileIndex.
    /// </summary>
    int[,] testValue;

    /// <summary>
    /// Result grid of symbol ids indexed [row 0..2, reel 0..4]; null between ClearServerData and
    /// the next SetReultAndMatch.
    /// </summary>
    int[,] resultValue;
    /// <summary>
    /// One row per active line: column 1 holds the win length from the server, column 0 the paying
    /// symbol from GetItemIndex when that length is above 0.
    /// </summary>
    int[,] resultMatch;

    public int defaultBet = 0;
    /// <summary>
    /// Win of the current spin; StartResult adds it to nFreeSpinChip and passes it to the payout
    /// label and win title.
    /// </summary>
    public long Won = 0;

    //current slot mechanics
    public int wildSymbolID = 0;
    /// <summary>
    /// Both ids are -1 when the slot's symbol group has no matching wild or event symbol; the
    /// scatter helpers return 0 or null in that case.
    /// </summary>
    public int scatterSymbolID = 0;
    public WILD_TYPE wildType = WILD_TYPE.ONEbyONE;

    /// <summary>
    /// Symbol id to sprite resource name; listSymbolId holds the same ids in table order and is the
    /// pool that random reel tiles are drawn from.
    /// </summary>
    public Dictionary<int, string> dicSprites;
    public List<int> listSymbolId;

    WinTitleEffect winTitle = null;

    /// <summary>
    /// Forecast id to every ForecastController sharing that id, so one PlayForecast call lights
    /// them all.
    /// </summary>
    private Dictionary<int, List<ForecastController>> forecasts;

    /// <summary>
    /// Outcome flags set by SetEventResult, SetJackpotReady and SetReultAndMatch, and cleared when
    /// StartResult handles them.
    /// </summary>
    private bool isEventStart = false;
    private bool isSocialEventStart = false;
    private bool isFreespinStart = false;
    private bool isJackpotStart = false;
    private bool isJackpotCountingReady = false;

    private int eventThumb = 0;
    private int eventRewardType = 0;
    private long eventRewardAmount = 0;

    GameObject eventLineEffect = null;

    /// <summary>
    /// Grade of the last win title shown; ClearAllEffect uses it to decide whether to cut the
    /// payout and title animations short.
    /// </summary>
    private NEW_WINGRADE beforeGrade = NEW_WINGRADE.NONE;
    /// <summary>
    /// Grade of the current result, set by SetReultAndMatch and reset to NONE by ClearServerData.
    /// </summary>
    private NEW_WINGRADE grade = NEW_WINGRADE.NONE;

    private bool bShare = false;

    /// <summary>
    /// Deferred popup requests; SetState consumes them when the slot would otherwise become READY.
    /// </summary>
    private bool bPopupMission = false;
    private bool bPopupAchievement = false;
    private bool bFreeSpin = false;
    private long nFreeSpinChip = 0; //FreeSpin에서 얻은 코인과 초기화

    private long giftItemTime = 0;
    /// <summary>
    /// Last forecast id and reel played, so PlayForecast ignores an identical repeat.
    /// </summary>
    private int preForecast = -1;
    private int preForecastColumn = -1;
    /// <summary>
    /// Replaced from the slot table in InitSlotMachine and InitPayLineController.
    /// </summary>
    private int maxLine = 25;
    private int lineType = 1;

    /// <summary>
    /// Reels whose three cells are all wild, rebuilt per result when wildType is ONEbyTHREE_MOVE.
    /// </summary>
    private List<int> lineAni1x3 = new List<int>();

    /// <summary>
    /// Auto state and bet captured by StartFreeSpin; StopFreeSpin restores the bet from
    /// nBetNumBeforeFreespin and switches auto off.
    /// </summary>
    private bool bAutoStateBeforeFreespin = false;
    private int nBetNumBeforeFreespin = 1;

    private bool isFreeSpinResult = false;
    /// <summary>
    /// Score thresholds for the current line count, sorted ascending by score so GetNewGrade can
    /// scan upward.
    /// </summary>
    private List<DB_ScoreCompare> listScoreComp;
    /// <summary>
    /// Winnings of the last result keyed by the server's 1-based line number; cleared on every JSON
    /// result.
    /// </summary>
    private Dictionary<int, long> dicWinLine;

    //서버에서 받은 스캐터 타입과 pay id
    public string slotEventType;        //스캐터심볼로 실행되는 이벤트의 종류(none, beahter, social)
    public int slotEventAmount;         //이벤트의 실제 결과 (이벤트 종류에 따라 서버 접속 횟수(beahter), 적립금(social) 등으로 사용됨)
    public bool bSlotEvent = false;     //슬롯에 이벤트 심벌이 있으면 true로 설정됨.

    /// <summary>
    /// Payload the popup scheduler hands back to ShowEventPopup as an object, which casts it back
    /// to this type.
    /// </summary>
    private class EventPopupInitData
    {
        public float waitTime;
        public int rewardType;
        public long won;

        public EventPopupInitData(float waitTime, int rewardType, long won)
        {
            this.waitTime = waitTime;
            this.rewardType = rewardType;
            this.won = won;
        }
    }

    /// <summary>
    /// Same shape as EventPopupInitData except the amount is held as a string.
    /// </summary>
    class ScatterPopupInitData
    {
        public float waitTime;
        public int rewardType;
        public string won;

        public ScatterPopupInitData(float waitTime, int rewardType, string won)
        {
            this.waitTime = waitTime;
            this.rewardType = rewardType;
            this.won = won;
        }
    }


    //reel 1 스톱 연출잠김 방지
	bool isLocked = false;

    /// <summary>
    /// Read-only view of the state; use SetState to change it so the pending popups and the
    /// OnSlotState trigger are handled.
    /// </summary>
    public SLOT_STATE slotState
    {
        get { return _slotState; }
    }

    /// <summary>
    /// Each scene lookup only logs when it fails and then carries on to the next dereference. Order
    /// matters: eventObjects must exist before InitForecast, maxLine before SetScoreCompare, and
    /// wildType must be known before the symbol loop.
    /// </summary>
    public void InitSlotMachine()
    {
        // initialize objects
        GameObject slotObj = GameObject.Find("Slot");
        if(slotObj == null)
           Debug.LogError("ERROR! Can't found slot Object");

        slotController = slotObj.GetComponent<SlotController>();
        if(slotController == null)
           Debug.LogError("ERROR! Can't found slot controller");
        
        GameObject lineObj = GameObject.Find("Lines");
        if(lineObj == null)
            Debug.LogError("ERROR! Can't found Pay Line Object");

        lineController = lineObj.GetComponent<PayLineController>();
        if(lineController == null)
            Debug.LogError("ERROR! Can't found Pay Line controller");

        GameObject moneyObj = GameObject.Find("WonMoney");
        if(moneyObj == null)
            Debug.LogError("ERROR! Can't found WinMoney Object");

        payController = moneyObj.GetComponent<PayLabelController>();
        if(payController == null)
            Debug.LogError("ERROR! Can't found Pay Label controller");

        eventObjects = GameObject.FindGameObjectsWithTag("WinEffect");

        SetState(SLOT_STATE.READY);
        // Base bet comes from the game manager; betTimes and the multipliers scale it later.
        defaultBet = Main.GetInstance().gameManager.GetMinBet();

        dicSprites = new Dictionary<int, string>();
        listSymbolId = new List<int>();

        int currentSlotId = Main.Inst.gameManager.currentSlotID;

        var symbolTable = ISingleton<DBManager>.Inst.GetTable("symbol");
        var symbolArray = symbolTable.MappingArray<DB_SymbolTable>();

        var slotTable = ISingleton<DBManager>.Inst.GetTable("slot");

        Debug.Log("SlotID: " + currentSlotId);
        var slotData = slotTable.Mapping<DB_Slot>(currentSlotId);
        
        if (symbolArray == null)
            Debug.LogError("symbol Table Is Error!");

        if (slotData == null)
            Debug.LogError("slot Table Is Error! : " + currentSlotId);
        
        // maxLine must be set before SetScoreCompare, because the score thresholds are filtered by
        // line count.
        maxLine = slotData.max_line;
		SetScoreCompare(maxLine);

        lineType = slotData.line_type;
        wildType = (WILD_TYPE)slotData.wild_type;

        // -1 marks no wild or scatter; the loop below replaces it only when the slot's settings
        // accept a symbol of that type.
        wildSymbolID = scatterSymbolID = -1;

        dicWinLine = new Dictionary<int, long>();

        //symbol id
        int symbolItemCount = symbolArray.Length;
        // Keeps only symbols of the slot's group. Type 3 wilds are kept only for ONEbyONE slots
        // and type 6 only for the two 1x3 wild types; type 2 is the scatter for FREESPIN slots and
        // type 7 for CHOICE slots. Any other type is added unchanged. For example, a
        // ONEbyTHREE_MOVE slot drops a type 3 wild and keeps its type 6 wild, so only that wild
        // can appear on the reels.
        for (int i = 0; i < symbolItemCount; i++)
        {
            if (symbolArray[i].symbol_group != slotData.symbol_group)
                continue;
 
            if (symbolArray[i].symbol_type == 3)//Wild
            {
                if (slotData.wild_type != (int)WILD_TYPE.ONEbyONE)
                    continue;
                else
                    wildSymbolID = symbolArray[i].id;
            }
            else if (symbolArray[i].symbol_type == 6)
            {
                if (slotData.wild_type == (int)WILD_TYPE.ONEbyTHREE_MOVE || slotData.wild_type == (int)WILD_TYPE.ONEbyTHREE_NONEMOVE)
                    wildSymbolID = symbolArray[i].id;
                else
                    continue;
            }
            else if (symbolArray[i].symbol_type == 2)
            {
                if (slotData.event_type != (int)EVENT_TYPE.FREESPIN)
                    continue;

                scatterSymbolID = symbolArray[i].id;
            }
            else if (symbolArray[i].symbol_type == 7)
            {
                if (slotData.event_type != (int)EVENT_TYPE.CHOICE)
                    continue;

                scatterSymbolID = symbolArray[i].id;
            }

            // A repeated id is logged and the first entry is kept, so the random pool never holds
            // duplicates.
            if (dicSprites.ContainsKey(symbolArray[i].id))
            {
                Debug.LogError("symbol_num is error!" + symbolArray[i].id + " name: " + symbolArray[i].resource);
            }
            else
            {
                dicSprites.Add(symbolArray[i].id, symbolArray[i].resource);
                listSymbolId.Add(symbolArray[i].id);
            }
        }

		InitForecast();
		
		beforeGrade = NEW_WINGRADE.NONE;

        bPopupMission = false;
        bPopupAchievement = false;

        bFreeSpin = false;
        nFreeSpinChip = 0;

        // Empty sender and no UI reset: this only sets itemEventTimes from the player's active
        // items, without logging and before the bet lists exist.
        CheckMyItem(string.Empty, false);

        bSlotEvent = false;
        // "none" means no banner event; if the lobby has no entry for this slot, slotEventType
        // keeps its previous value.
        LobbyAllSlot info = ISingleton<LobbyAllSlotManager>.Inst.Get(Main.Inst.gameManager.currentSlotID);
        if (info != null)
        {
            slotEventType = info.bannerEventType;
            slotEventAmount = info.bannerEventAmount;
            if (string.Equals(slotEventType, "none"))
                bSlotEvent = false;
            else
                bSlotEvent = true;
        }

        // GiftInfoUpdate refuses to run until this exists; DestroyMe sets it back to null.
        giftItemChecker = new GiftItemChecker();

        ISingleton<TrackLogManager>.Inst.EnterSlot(currentSlotId);
    }

    /// <summary>
    /// Looks up the line by the server's 1-based number and returns 0 for a line that did not win
    /// in the last result.
    /// </summary>
    public long GetLinePay(int bottomLine)
    {
        if (dicWinLine.ContainsKey(bottomLine))
        {
            return dicWinLine[bottomLine];
        }

        return 0;
    }

    /// <summary>
    /// Keeps the score_compare rows whose type equals this slot's line count and whose win_type is
    /// at most BONUSHEROES, reusing the list when it already exists.
    /// </summary>
    void SetScoreCompare(int maxLine)
    {
        var sctab = ISingleton<DBManager>.Inst.GetTable("score_compare");
        var scset = sctab.MappingArray<DB_ScoreCompare>();

        if (listScoreComp == null)
            listScoreComp = new List<DB_ScoreCompare>();
        else
            listScoreComp.Clear();

        for (int i = 0, imax = scset.Length; i < imax; ++i)
        {
            if (scset[i].type == maxLine && (int)NEW_WINGRADE.BONUSHEROES >= scset[i].win_type)
                listScoreComp.Add(scset[i]);
        }

        // score를 기준으로 sorting
        listScoreComp.Sort((DB_ScoreCompare x, DB_ScoreCompare y) => {
                if (x.score > y.score)
                    return 1;
                else if (x.score < y.score)
                    return -1;
                return 0;
            });
    }

	/// <summary>
	/// Groups the ForecastController components of every WinEffect object by forecastId, and takes
	/// the first WinTitleEffect found as winTitle.
	/// </summary>
	void InitForecast()
	{
		forecasts = new Dictionary<int, List<ForecastController>>();
		foreach(GameObject go in eventObjects)
		{
			ForecastController[] fcs = go.GetComponents<ForecastController>();
			foreach(ForecastController fc in fcs)
			{
				if(!forecasts.ContainsKey(fc.forecastId))
					forecasts.Add(fc.forecastId, new List<ForecastController>(){fc});
				else
					forecasts[fc.forecastId].Add(fc);
			}

			if(winTitle == null)
			{
				WinTitleEffect wte = go.GetComponent<WinTitleEffect>();
				if(wte != null) winTitle = wte;
			}
		}
	}

	public void StopIdleTimer() { slotController.StopIdleTimer(); }

	/// <summary>
	/// Expects [effect id, 0-based reel index]; an array with fewer than two entries or the same
	/// pair as last time is ignored. The hint sound plays for any new pair, but the NPC hint popup
	/// is queued only when controllers exist for that id.
	/// </summary>
	public void PlayForecast(JSONArray NArray)
    {
		if(NArray.Count < 2)
			return;

		int id = NArray[0].AsInt;			//빛나야 하는 이펙트 ID
		int column = NArray[1].AsInt;		//빛나야 하는 reel 인덱스   0-based

        if (id == preForecast && column == preForecastColumn)
            return;

		AudioCommonManager.Inst.PlayAudio(AUDIO_ID.HINT_READY);

        preForecast = id;
		preForecastColumn = column;
		if(forecasts.ContainsKey(id))
		{
			for(int i=0;i<forecasts[id].Count;++i)
				forecasts[id][i].OnPlay();

            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc, new NpcManager.InitData(NpcManager.SituationType.HintOccur, null));
            Main.Inst.popupScheduler.RequestShow();
		}
    }
   
	/// <summary>
	/// lastTileIndex int.MaxValue asks for a filler tile while spinning, and 0..2 asks for the
	/// final symbol of that row from resultValue. Filler tiles may be wild on ONEbyONE slots or
	/// when bLast is false; otherwise they are redrawn until they are not wild. With an empty
	/// listSymbolId, Random.Range(0, 0) returns 0, the check fails and 1 is returned.
	/// </summary>
	public uint GetTileIndex(int reelIdx, int lastTileIndex, bool bLast = false)
    {
        if (lastTileIndex == int.MaxValue)
        {
            if (this.wildType == WILD_TYPE.ONEbyONE || bLast == false)
            {
                // random
                int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                if (index < listSymbolId.Count)
                    return (uint)listSymbolId[index];
            }
            else
            {
                uint symbolID = 0;
                do 
                {
                    int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                    symbolID = (uint)listSymbolId[index];
                } while (symbolID == wildSymbolID);
                return (uint)symbolID;
            }

            return 1;
        }
        else
        {
            // ONEbyONE: indexes outside 0..2 get any random symbol, and rows 0..2 fall through to
            // the result lookup at the end.
            if (this.wildType == WILD_TYPE.ONEbyONE)
            {
                if (lastTileIndex < 0 || lastTileIndex > 2)
                { 
                    // random
                    int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                    if (index < listSymbolId.Count)
                        return (uint)listSymbolId[index];

                    return 1;
                }
            }
            else
            {
                // 1x3 wild types: a tile above the visible rows is a non-wild filler.
                if (lastTileIndex < 0)
                { 
                    // random but not wild
                    uint symbolID = 0;
                    do 
                    {
                        int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                        symbolID = (uint)listSymbolId[index];
                    } while (symbolID == wildSymbolID);
                    return (uint)symbolID;
                }
                else if (lastTileIndex > 2)
                {
                    // random but not wild
                    uint symbolID = 0;
                    do 
                    {
                        int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                        symbolID = (uint)listSymbolId[index];
                    } while (symbolID == wildSymbolID);
                    
                    if (resultValue == null)
                        return (uint)symbolID;

                    if (lastTileIndex == 4)
                    {
                        // 1 is not wild, 2 is wild
                        if (resultValue[1, reelIdx] != wildSymbolID && resultValue[2, reelIdx] == wildSymbolID)
                            return (uint)wildSymbolID;
                    }
                    else if (lastTileIndex == 3)
                    {
                        // 0 is not wild, 1 and 2 is wild
                        if (resultValue[0, reelIdx] != wildSymbolID && resultValue[1, reelIdx] == wildSymbolID && resultValue[2, reelIdx] == wildSymbolID)
                            return (uint)wildSymbolID;
                    }
                    return (uint)symbolID;
                }
            }

            // Reached only for indexes 0..2, and it needs resultValue to be set by then.
            return (uint)resultValue[lastTileIndex, reelIdx];
        }
    }

    /// <summary>
    /// Reads the random test grid when it exists; otherwise returns a random value in
    /// 0..listSymbolId.Count-1.
    /// </summary>
    public uint _TestGetTileIndex(int reelIdx, int lastTileIndex)
    {
        if (testValue != null)
        {
            return (uint)testValue[lastTileIndex, reelIdx];
        }
        else
        {
            // random
            return (uint)UnityEngine.Random.Range(0, listSymbolId.Count);
        }
    }

    /// <summary>
    /// Returns early while lobby updates are paused or the slot is not READY. ClearServerData runs
    /// before the request, so CheckServerData and HasResult report false until the new result is
    /// stored.
    /// </summary>
    public void StartRolling()
    {
        // 로비에서 슬롯 이팩트 띄우는 경우 대비함.
        if (SceneInGame.pauseUpdateInfo == true)
            return;

        if (slotState != SLOT_STATE.READY)
            return;

        SetWon(0);
        ClearServerData();

        // A free spin charges nothing and still plays the XP effect and the roll request.
        if (Main.GetInstance().gameManager.HasFreeSpin())
        {
            Debug.Log("Free Spin : " + Main.GetInstance().gameManager.freeSpinCount);
            ClearAllEffect();
            EarnXPController.Play(Main.Inst.gameManager.currentSlotID);
            slotController.StartRolling();
            NetSender.Inst.Request_Roll();
        }
        else
        {
            // Charge is GetBetValue × lines, multipliers included: defaultBet 100, betTimes 2,
            // banner 1, item 2 on 25 lines gives 400 × 25 = 10000 chips.
            int total = GetBetValue() * GetLineCount();
            bool bCheck = Main.GetInstance().gameManager.UserMgr.UseSlotChip(total);
            if (bCheck)
            {
                Debug.Log("ROLLINGROLLING");
                EarnXPController.Play(Main.Inst.gameManager.currentSlotID);
                ClearAllEffect();
                slotController.StartRolling();
                NetSender.Inst.Request_Roll();
            }
            else
            {
                // The lock keeps a second not-enough-chips popup from opening; both the confirm
                // and cancel callbacks release it.
                if (LockExecute.LOCK(Define.Lock.NotEnoughChipPopup, -1) == false)
                    return;

                PopupSelect.OPEN(
                    new PopupSelect.PopupSelectParam(SELECT_TYPE.YES_NO)
                    {
                        strTitle = ISingleton<LanguageTable>.Inst.Get("popup:not_enough_chip_title"),
                        strDescription = ISingleton<LanguageTable>.Inst.Get("popup:not_enough_chip"),
                        callbackConfirm = () => {
                            
                            LoadingAttacher.ATTACH();

                            Main.Inst.storeManager.SetPopupStore(POPUPSTOREVIP_TYPE.STORE, true, STORE_TYPE.NONE);
                            NetSender.Inst.Request_StoreList();
                            LockExecute.UNLOCK(Define.Lock.NotEnoughChipPopup);
                        },
                        callbackCancel = () => {
                            LockExecute.UNLOCK(Define.Lock.NotEnoughChipPopup);
                        }});
                // Auto spin is switched off so the failed charge does not repeat on the next auto
                // spin.
                SetAuto(false);
            }
        }

    }

    /// <summary>
    /// Sets both the jackpot start flag and the counting-ready flag at once.
    /// </summary>
    public void SetJackpotReady(bool bReady)
    {
        isJackpotStart = bReady;
        isJackpotCountingReady = bReady;
    }

    /// <summary>
    /// Queues an NPC popup whose callback shows the loading overlay and opens the package popup.
    /// </summary>
    void ShowCareNpc()
    {
        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc, 
                                        new NpcManager.InitData(NpcManager.SituationType.NotEnoughChips, () => {
                                                LoadingAttacher.ATTACH();
                                                PackagePopupData.ShowPopup();
                                                }));
        Main.Inst.popupScheduler.RequestShow();
    }

	/// <summary>
	/// Lines and the win title effect are cleared every time; the payout count-up and title
	/// controller are cut short only when the last shown grade is below NICE.
	/// </summary>
	public void ClearAllEffect()
	{
		lineController.ClearLine();
		lineController.Skip();
		
		if(winTitle != null)
			winTitle.StopPlay();
		
		if(beforeGrade < NEW_WINGRADE.NICE)
		{
            payController.Skip();
            WinTitleController.Inst.ForceStop();
		}
	}

    /// <summary>
    /// Fills a 3 × 5 grid with random symbols from the pool for _TestGetTileIndex.
    /// </summary>
    void _TestSetValue()
    {
        testValue = new int[3, 5];

        for (int h = 0; h < 3; h++)
        {
            for (int w = 0; w < 5; w++)
            {
                int index = UnityEngine.Random.Range(0, listSymbolId.Count);
                testValue[h, w] = listSymbolId[index];
            }
        }
    }

    /// <summary>
    /// Checks the outcomes in priority order: social event, pick event, free spin event, then
    /// normal result. A normal result shows either jackpot scatters or win lines, then either plain
    /// payout or a graded win title. In every path except the pick and free spin events, reaching
    /// the last free spin queues the free spin result popup and, when enough was won, a total-win
    /// title graded from nFreeSpinChip.
    /// </summary>
    public void StartResult()
    {
        SetState(SLOT_STATE.EVENT);

        if (resultValue == null)
            Debug.LogError("resultvalue is null");

	    // Won is added on every result, including outside free spins; StartFreeSpin resets the
	    // total, so only wins after that point are counted.
	    nFreeSpinChip += Won; //FreeSpin에서 얻은 코인 증가

        Main.Inst.uiManager.SetBottomWindow(BOTTOM_WINDOW.RESULT);

        //Result Manager....
        if (isSocialEventStart)
        {
            ShowSocialEvent();
            isSocialEventStart = false;

            // Won은 0이지만 마켓 아이템 Title 나오기 때문에 Pay는 초기화
            payController.SetResult(0);

            // Free spins end when IsFreeSpin is still set but freeSpinCount has reached 0.
            if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
            {
                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                new PopupScheduler.InitData(ShowFreeSpinResult));
                Main.Inst.popupScheduler.RequestShow();
            }
		}
		else if (isEventStart)
		{
		    ShowEventResult(eventRewardAmount);
		    isEventStart = false;
            payController.SetResult((int)Won);
		}
		else if(isFreespinStart)
		{
			isFreespinStart = false;

			// Won은 0이지만 마켓 아이템 Title 나오기 때문에 Pay는 초기화
			payController.SetResult(0);
			
			// The loading overlay covers the win sound; once the sound ends, the free spin popup
			// is queued and free spin mode starts with the current bet and lines unchanged.
			LoadingAttacher.ATTACH();
			AudioCommonManager.Inst.PlayAudio(AUDIO_ID.WIN_EVENT, () =>
            {
                LoadingAttacher.DEATTACH();
                PopupEventFreespin.InitData popupData = new PopupEventFreespin.InitData((int)eventRewardAmount, ()=>
                {
                    // Closing the popup moves the queue on, returns the slot to READY and resumes
                    // auto spin for the free spins.
                    Main.Inst.popupScheduler.ShowNext();
                    
					SetState(SLOT_STATE.READY);
					SetAuto(true);
                });

                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.LowestPriority, 
                                                new PopupScheduler.InitData(PopupEventFreespin.OPEN, popupData));
                Main.Inst.popupScheduler.RequestShow(PopupScheduler.PopupType.LowestPriority);

                StartFreeSpin();
            });
		}
		else
		{
            // A grade of NICE or higher stops auto spin so the title can be seen, unless the
            // AutoHacked flag is set.
            if (grade >= NEW_WINGRADE.NICE)
            {
                if (Main.Inst.AutoHacked == false)
                    SetAuto(false);
            }

            if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
            {
                SetAuto(false);
            }

            // Jackpot results mark scatter cells instead of lines; ShowJackpot sets READY again
            // after 3 seconds.
            if (isJackpotStart)
            {
                isJackpotStart = false;
                ShowJackpot();

                payController.SetResult((int)Won);

                if (grade == NEW_WINGRADE.NONE)
                {
                    if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
                    {
                        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                        new PopupScheduler.InitData(ShowFreeSpinResult));
                        Main.Inst.popupScheduler.RequestShow();

                        // 스핀에서 얻은 돈의 등급을 확인하여 타이틀 연출 추가
                        if (nFreeSpinChip > 0)
                        {
                            NEW_WINGRADE wingrade = NEW_WINGRADE.NONE;
                            bool share = false;
                            if (GetNewGrade(nFreeSpinChip, out wingrade, out share))
                            {
                                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.TotalWin,
                                                                new PopupScheduler.InitData(ShowWinTitle,
                                                                    new WinTitleController.InitData(wingrade, share, nFreeSpinChip)));
                                Main.Inst.popupScheduler.RequestShow();
                            }
                        }
                    }
                }
                else
                {
                    // Active win effects receive OnPlay with the grade; objects without a receiver
                    // are skipped without error.
                    for (int i = 0; i < eventObjects.Length; i++)
                    {
                        if (eventObjects[i].activeSelf)
                            eventObjects[i].SendMessage("OnPlay", grade, SendMessageOptions.DontRequireReceiver);
                    }

                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Win,
                                                    new PopupScheduler.InitData(ShowWinTitle,
                                                        new WinTitleController.InitData(grade, bShare, Won)));
                    Main.Inst.popupScheduler.RequestShow();

                    if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
                    {
                        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                        new PopupScheduler.InitData(ShowFreeSpinResult));
                        Main.Inst.popupScheduler.RequestShow();

                        // 스핀에서 얻은 돈의 등급을 확인하여 타이틀 연출 추가
                        if (nFreeSpinChip > 0)
                        {
                            NEW_WINGRADE wingrade = NEW_WINGRADE.NONE;
                            bool share = false;
                            if (GetNewGrade(nFreeSpinChip, out wingrade, out share))
                            {
                                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.TotalWin,
                                                                new PopupScheduler.InitData(ShowWinTitle,
                                                                    new WinTitleController.InitData(wingrade, share, nFreeSpinChip)));
                                Main.Inst.popupScheduler.RequestShow();
                            }
                        }
                    }

                    // Recorded so the next ClearAllEffect can tell whether a big title was shown.
                    beforeGrade = grade;
                }
            }
            else
            {
                // 잭팟 대기 정보 초기화
                isJackpotCountingReady = false;

                // Column 1 of resultMatch holds each active line's win length, and both the line
                // and reel controllers draw from that array.
                int line = resultMatch.GetLength(0);
                int[] resultWinLine = new int[line];
                for (int i = 0; i < line; i++)
                {
                    resultWinLine[i] = resultMatch[i, 1];
                }

                lineController.ClearLine();
                lineController.SetResult(resultWinLine);
                slotController.SetResult(resultWinLine);

                payController.SetResult((int)Won);

                if (grade == NEW_WINGRADE.NONE)
                {
                    if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
                    {
                        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                        new PopupScheduler.InitData(ShowFreeSpinResult));
                        Main.Inst.popupScheduler.RequestShow();

                        // 스핀에서 얻은 돈의 등급을 확인하여 타이틀 연출 추가
                        if (nFreeSpinChip > 0)
                        {
                            NEW_WINGRADE wingrade = NEW_WINGRADE.NONE;
                            bool share = false;
                            if (GetNewGrade(nFreeSpinChip, out wingrade, out share))
                            {
                                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.TotalWin,
                                                                new PopupScheduler.InitData(ShowWinTitle,
                                                                    new WinTitleController.InitData(wingrade, share, nFreeSpinChip)));
                                Main.Inst.popupScheduler.RequestShow();
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < eventObjects.Length; i++)
                    {
                        if (eventObjects[i].activeSelf)
                            eventObjects[i].SendMessage("OnPlay", grade, SendMessageOptions.DontRequireReceiver);
                    }

                    Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Win,
                                                    new PopupScheduler.InitData(ShowWinTitle,
                                                        new WinTitleController.InitData(grade, bShare, Won)));
                    Main.Inst.popupScheduler.RequestShow();

                    if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
                    {
                        Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                        new PopupScheduler.InitData(ShowFreeSpinResult));
                        Main.Inst.popupScheduler.RequestShow();

                        // 스핀에서 얻은 돈의 등급을 확인하여 타이틀 연출 추가
                        if (nFreeSpinChip > 0)
                        {
                            NEW_WINGRADE wingrade = NEW_WINGRADE.NONE;
                            bool share = false;
                            if (GetNewGrade(nFreeSpinChip, out wingrade, out share))
                            {
                                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.TotalWin,
                                                                new PopupScheduler.InitData(ShowWinTitle,
                                                                    new WinTitleController.InitData(wingrade, share, nFreeSpinChip)));
                                Main.Inst.popupScheduler.RequestShow();
                            }
                        }
                    }

                    beforeGrade = grade;
                }
            }
		}
    }

    /// <summary>
    /// Score is chips divided by the current bet value, with integer division. The loop stops at
    /// the first threshold above the score, and the row before it gives the grade and share flag.
    /// With thresholds 10, 50, 200, a bet of 100 and 6000 chips, the score is 60 and the loop stops
    /// at index 2, so the row at index 1 is used. A score below the first threshold returns false.
    /// The parameters shadow the fields of the same name, so the fields are left unchanged.
    /// </summary>
    bool GetNewGrade(long nFreeSpinChip, out NEW_WINGRADE grade, out bool share)
    {
		grade = NEW_WINGRADE.NONE;
		share = false;

		int num = listScoreComp.Count;
		int score = (int)(nFreeSpinChip / GetBetValue());
		int i=0;
		for (; i < num; ++i)
		{
			if (score < listScoreComp[i].score)
				break;
		}
		// 배당보다 작으면 리턴
		if (i == 0)
			return false;
		
		--i;
		grade = (NEW_WINGRADE)listScoreComp[i].win_type;
		share = listScoreComp[i].share_type == 0 ? false : true;

		return true;
    }

    /// <summary>
    /// Setting the current state again does nothing. A request for READY while a mission or
    /// achievement popup is pending becomes MISSION_ACHIEVEMENT instead, and shows the mission
    /// first. Any pending achievement waits for the next READY request.
    /// </summary>
    public void SetState(SLOT_STATE state)
    {
        if (_slotState == state)
            return;

        if (state == SLOT_STATE.READY)
        {
			if(bPopupMission || bPopupAchievement)
			{
				state = SLOT_STATE.MISSION_ACHIEVEMENT;
				_slotState = state;
				GameBehaviour.Trigger("OnSlotState", state.ToString());
				
				if(bPopupMission)
				{
					bPopupMission = false;
					slotController.ShowMissionAchievementPopup(POPUPMISSIONACHIEVEMENT_TYPE.MISSION);
				}
				else if(bPopupAchievement)
				{
					bPopupAchievement = false;
					slotController.ShowMissionAchievementPopup(POPUPMISSIONACHIEVEMENT_TYPE.ACHIEVEMENT);
				}
				return;
			}
        }

        _slotState = state;
        GameBehaviour.Trigger("OnSlotState", state.ToString());
    }

	/// <summary>
	/// Scheduler callback; returning true tells the scheduler the popup was shown.
	/// </summary>
	bool ShowEventPopup(object param)
	{
        EventPopupInitData initData = (EventPopupInitData)param;
        int nowslotid = Main.Inst.gameManager.currentSlotID;

        PopupWinEventController.OPEN(nowslotid, initData.rewardType, eventThumb, initData.won);
        return true;
	}
	
    /// <summary>
    /// Passes every scatter cell as SlotPos(reel, row) to the reel controller, then keeps the
    /// loading overlay up until the win sound finishes before queuing the popup.
    /// </summary>
    void ShowEventResult(long won)
    {
        // 당첨된 스캐터 심벌위치 찾아서 넘겨줌
        List<SlotPos> symbolPosList = new List<SlotPos>();
        for (int h = 0; h < 3; h++)
        {
            for (int w = 0; w < 5; w++)
            {
                if (resultValue[h, w] == scatterSymbolID)
                {
                    symbolPosList.Add(new SlotPos(w, h));
                }
            }
        }
        slotController.SetEventResult(symbolPosList);

        LoadingAttacher.ATTACH();
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.WIN_EVENT, () =>
        {
            LoadingAttacher.DEATTACH();
            ShowEventResultPopup(won);
        });

        return;
    }

    /// <summary>
    /// Under auto spin the popup gets a 5-second wait, otherwise none.
    /// </summary>
    void ShowEventResultPopup(long won)
    { 
        float waitTime = slotController.bAuto ? 5.0f : 0;
		
        switch (eventRewardType)
        {
        // Free spin reward: the popup's close callback refreshes the chip display and free spin
        // count, returns to READY and restarts auto spin.
        case 3: //FREESPIN
            PopupEventFreespin.InitData popupData = new PopupEventFreespin.InitData((int)eventRewardAmount, ()=>
            {
                Main.Inst.popupScheduler.ShowNext();
                Main.GetInstance().uiManager.SetChip(Main.GetInstance().gameManager.UserMgr.GetCurrentChip());
                Main.Inst.gameManager.UpdateFreespinCount();
                SetState(SLOT_STATE.READY);
                SetAuto(true);
            });

            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.LowestPriority, 
                                            new PopupScheduler.InitData(PopupEventFreespin.OPEN, popupData));
            Main.Inst.popupScheduler.RequestShow(PopupScheduler.PopupType.LowestPriority);
            break;

        default:
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                new PopupScheduler.InitData(ShowEventPopup,
                                                    new EventPopupInitData(waitTime, eventRewardType, won)));
            Main.Inst.popupScheduler.RequestShow();

            // Any other reward shows the generic event popup, and queues the free spin result
            // behind it if this was the last free spin.
            if (IsFreeSpin() && Main.GetInstance().gameManager.freeSpinCount == 0)
            {
				isFreeSpinResult = true;

                Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.OtherPopup,
                                                new PopupScheduler.InitData(ShowFreeSpinResult));
                Main.Inst.popupScheduler.RequestShow();
            }
            break;
        }
    }
    /// <summary>
    /// Each of the 15 cells is checked with a symbol table lookup; the count of social cells drives
    /// the social effect.
    /// </summary>
    void ShowSocialEvent()
    {
        // 당첨된 소셜 심벌위치 찾아서 넘겨줌
        List<SlotPos> symbolPosList = new List<SlotPos>();
        for (int h = 0; h < 3; h++)
        {
            for (int w = 0; w < 5; w++)
            {
                if (IsSocialSymbol(resultValue[h, w]))
                {
                    symbolPosList.Add(new SlotPos(w, h));
                }
            }
        }
        slotController.SetSocialResult(symbolPosList);
        Main.Inst.uiManager.PlaySocialEffect(symbolPosList.Count);
    }

    void ShowJackpot()
    {
        // 당첨된 스캐터 심벌위치 찾아서 넘겨줌
        List<SlotPos> symbolPosList = new List<SlotPos>();

        for (int h = 0; h < 3; h++)
        {
            for (int w = 0; w < 5; w++)
            {
                if (resultValue[h, w] == scatterSymbolID)
                {
                    symbolPosList.Add(new SlotPos(w, h));
                }
            }
        }

        slotController.SetEventResult(symbolPosList);

        Util.DelayAction(Main.Inst, 3.0f, () => { SetState(SLOT_STATE.READY); });
    }
	
    /// <summary>
    /// Compares the symbol's table type with the SOCIAL event value; an id missing from the table
    /// counts as not social.
    /// </summary>
    bool IsSocialSymbol(int symbolId)
    {
        DB_SymbolTable table = ISingleton<DBManager>.Inst.GetTable("symbol").Mapping<DB_SymbolTable>(symbolId);
		if (table != null && table.symbol_type == (int)EVENT_TYPE.SOCIAL)
		{
            return true;
        }

        return false;
    }

    int _TestGetPay(int[][] result)
    {
        int pay = 0;

        return pay;
    }

    /// <summary>
    /// Out-of-range values reset to 1 instead of clamping: with maxLine 25, asking for 26 gives 1,
    /// which makes PlusLineNum wrap around.
    /// </summary>
    public void SetLineNum(int num)
    {
        if (num < 1 || num > maxLine)
            num = 1;

        this.lineNum = num;
        lineController.SetLineCount(this.lineNum);

        // 라인 Display
        Main.GetInstance().uiManager.SetLineNum(lineNum);
    }

    /// <summary>
    /// Increments the field first, then validates it, so at maxLine the next press returns to 1.
    /// </summary>
    public void PlusLineNum()
    {
        this.SetLineNum(lineNum += 1);
    }

    public void PlusBetNum()
    {
        this.SetBetNum(this.betTimes + 1);
    }

    /// <summary>
    /// Same wrap as lines: at maxBetTime 10, PlusBetNum asks for 11 and gets 1. Win lines are
    /// cleared because the bet changed.
    /// </summary>
    public void SetBetNum(int num)
    {
        // Display Setting
        if (num < minBetTime || num > maxBetTime)
            num = 1;

        this.betTimes = num;
        lineController.ClearLine();

        Main.GetInstance().uiManager.SetBetNum(num);
    }


    /// <summary>
    /// Only the LINE button is handled here. Outside free spins, pressing it stops auto spin, then
    /// it steps the line count and refreshes the total bet display.
    /// </summary>
    public void ClickButton(INGAME_BUTTON_TYPE buttonId)
    {
        // LINE
        if (buttonId == INGAME_BUTTON_TYPE.LINE)
        {
            if (isLocked)
                return;

			if (Main.Inst.slotManager.IsFreeSpin() == false)
			{
				if (Main.Inst.slotManager.IsAuto() == true)
					Main.Inst.slotManager.SetAuto(false);
			}

            Debug.Log("line num : " + lineNum.ToString());

			PlusLineNum();
            this.lineController.SetLineCount(lineNum);
   
            Main.GetInstance().uiManager.SetLineNum(lineNum);
            
            Main.GetInstance().uiManager.SetTotalBet((GetBetValue() * GetLineCount()));

            // On reaching 9 lines, further presses are ignored for 0.5 seconds, using a delay run
            // on slotController.
            if (lineNum == 9)
            {
                isLocked = true;
                Util.DelayAction(slotController, 0.5f, () =>
                    {
                        isLocked = false;
                    });
            }
        }
    }

    /// <summary>
    /// The total bet display is updated only in READY, so a change during a spin leaves it until a
    /// later update.
    /// </summary>
    public void SetMaxLine()
    {
        this.SetLineNum(maxLine);
        lineController.SetLineCount(this.lineNum);
        Main.GetInstance().uiManager.SetLineNum(lineNum);

        if (slotState == SLOT_STATE.READY)
            Main.GetInstance().uiManager.SetTotalBet((GetBetValue() * GetLineCount()));
    }

    /// <summary>
    /// Product of all four factors: 100 × 2 × banner 1 × item 2 = 400, while GetBetValueForServer
    /// gives 200 and GetDefaultBetWithEvent gives 200 for the same values.
    /// </summary>
    public int GetBetValue()
    {
        return defaultBet * this.betTimes * bannerEventBetTimes * itemEventTimes;
    }

    public int GetBetValueForServer()
    {
        return defaultBet * this.betTimes;
    }

    public int GetDefaultBetWithEvent() 
    {
        return defaultBet * bannerEventBetTimes * itemEventTimes;
    }

    public int GetLineCount()
    {
        return lineNum;
    }

	/// <summary>
	/// Keeps the UI toggle and the reel controller in step; IsAuto reads the controller's value.
	/// </summary>
	public void SetAuto(bool bAuto)
	{
        Main.GetInstance().uiManager.SetAuto(bAuto);
	    slotController.SetAuto(bAuto);
	}
	
	public bool IsAuto()
	{
		return slotController.bAuto;
	}
    
    /// <summary>
    /// 1 is a pick event and adds free spins when the reward type is 3, 3 is social, and 4 is a
    /// free spin event. Those cases set only their own flag; any other value clears all three. The
    /// reward data is stored in every case for StartResult and the popups.
    /// </summary>
    public void SetEventResult(int eventType, int rewardType, int thumb, long rewardAmount)
    {
        switch (eventType)
        {
            case 1: //PICK
                isEventStart = true;
                if (rewardType == 3) //FREESPIN
                {
                    Main.Inst.gameManager.AddFreeSpinTotal((int)rewardAmount);
                }
                break;
            case 3: //SOCIAL
                isSocialEventStart = true;
                break;
            case 4: //FREESPIN
                isFreespinStart = true;
                Main.Inst.gameManager.AddFreeSpinTotal((int)rewardAmount);
                break;
            default:
                isEventStart = false;
                isSocialEventStart = false;
		        isFreespinStart = false;
                break;
        }
        
        this.eventRewardType = rewardType;
        this.eventThumb = thumb;
        this.eventRewardAmount = rewardAmount;
    }

    /// <summary>
    /// Reads result_list row by row: entry h*5+w goes to row h, reel w, so the first five entries
    /// are the top row. It needs at least 15 results and at least lineNum match entries, and
    /// resultMatch is sized by lineNum at the time of the call.
    /// </summary>
    public void SetReultAndMatch(System.Collections.ArrayList result_list, System.Collections.ArrayList match_list)
    {
        if (result_list == null || result_list.Count == 0 || match_list == null)
        {
            Debug.Log("RESULT error!");
            return;
        }
				
        resultValue = new int[3, 5];

        resultMatch = new int[lineNum, 2];
        string str = string.Empty;

        for (int h = 0; h < 3; h++)
        {
            for (int w = 0; w < 5; w++)
            {
                int id = h * 5 + w;
                resultValue[h, w] = (int)result_list[id];

                str += (resultValue[h, w].ToString() + " ");
            }

            str += "\n";
        }

        Debug.Log(str);

        // 릴의 3칸이 모두 와일드 일 시 애니메이션 추가
        if (wildType == WILD_TYPE.ONEbyTHREE_MOVE)
        {
            lineAni1x3.Clear();
            for (int w = 0; w < 5; w++)
            {
                if (resultValue[0, w] == wildSymbolID && resultValue[0, w] == resultValue[1, w] && resultValue[0, w] == resultValue[2, w])
                {
                    lineAni1x3.Add(w);
                }
            }

            if (lineAni1x3.Count > 0)
                slotController.SetWildLineby1x3(lineAni1x3);
        }

        //Display	
        for (int i = 0; i < lineNum; i++)
        {
            resultMatch[i, 1] = (int)match_list[i];

            if (resultMatch[i, 1] > 0)
            {
                resultMatch[i, 0] = GetItemIndex(i);
            }
        }
    }
	// 슬롯의 win 결과를 result, match string배열로 변경한다
	public void SetReultAndMatch(JSONArray NResultArray, JSONArray NMatchNArray, int winResult, bool share)
	{
		// 현재 lineNum에 해당하는 list를 받는다.
		string s = NResultArray.ToString();
		// Turns the server JSON into the two lists for the ArrayList overload, and records grade,
		// share flag and per-line winnings on the way.
		Debug.Log(s + " " + winResult);
		
		System.Collections.ArrayList result_list = new System.Collections.ArrayList();

        // A winResult above 10 is treated as no grade; otherwise it is cast straight to
        // NEW_WINGRADE.
        int nResultCount = NResultArray.Count;
        // .. 홀리쾌첨 이 나올 경우 플래그 설정.. 2014-06-05
        if (winResult > 10)
        {
            grade = NEW_WINGRADE.NONE;
        }
        else
        {
            grade = (NEW_WINGRADE)(winResult);
        }
        bShare = share;

        for (int i = 0; i < nResultCount; i++)
        {
            int item = NResultArray[i].AsInt;
            result_list.Add(item);
        }

		Debug.Log(result_list.ToString());

		System.Collections.ArrayList match_list = new System.Collections.ArrayList();
		for (int i = 0; i < maxLine; i++)
			match_list.Add(0);

		dicWinLine.Clear();
		// WinLineID 검사하여 미리 비어있는 match 자리에 넣어준다. :: win line 자릿값 설정.. 2014-05-09 
		for (int i = 0; i < NMatchNArray.Count; i++)
		{
			match_list[NMatchNArray[i]["line"].AsInt - 1] = NMatchNArray[i]["winLength"].AsInt;
            dicWinLine.Add(NMatchNArray[i]["line"].AsInt, Util.toLong((string)NMatchNArray[i]["winnings"]));
		}

        // winResult 5 marks a jackpot count as pending; the normal-result path of StartResult
        // clears it again.
        if (winResult == 5)
        {
            //legendary 잭팟에 당첨되는 경우... 대기 설정.
            isJackpotCountingReady = true;
        }

		// Only the first lineNum of the maxLine match entries are read by the overload.
		SetReultAndMatch(result_list, match_list);
	}


    /// <summary>
    /// Walks the pay line from reel 0 past leading wilds and returns the first non-wild symbol,
    /// stopping early at a scatter. For line cells W, W, A, B, C it moves x to 2 and returns A;
    /// five wilds return the wild on reel 4. GetPayLinePosition gives the row for the 0-based line
    /// and reel.
    /// </summary>
    private int GetItemIndex(int lineId)
    {
        if (resultValue == null || resultValue.Length == 0)
        {
            return 0;
        }

        int x = 0;
        for (int w = 1; w < 5; w++)
        {
            if (resultValue[Main.GetInstance().gameManager.GetPayLinePosition(lineId, w), w] == scatterSymbolID)
            {
                break;
            }

            if (resultValue[Main.GetInstance().gameManager.GetPayLinePosition(lineId, x), x] == wildSymbolID)
            {
                x++;
            }
            else
            {
                break;
            }
        }

        return resultValue[Main.GetInstance().gameManager.GetPayLinePosition(lineId, x), x];
    }

    /// <summary>
    /// True only after SetReultAndMatch has filled both arrays for this spin.
    /// </summary>
    public bool CheckServerData()
    {
        if (resultValue == null || resultMatch == null)
            return false;

        return true;
    }

    /// <summary>
    /// Drops the previous spin's grid, line matches, grade and share flag so none of them carries
    /// over to the next spin.
    /// </summary>
    public void ClearServerData()
    {
		resultValue = null;
		resultMatch = null;

        grade = NEW_WINGRADE.NONE;
        bShare = false;
    }

    public SlotController GetSlotController()
    {
        return slotController;
    }

    /// <summary>
    /// Stops line and reel animations when present, ends free spin mode, releases the gift checker
    /// and tells the game manager the slot was left.
    /// </summary>
    public void DestroyMe()
    {
		if(lineController != null)
		{
			lineController.ClearLine();
			lineController.Skip();
            lineController.StopAllCoroutines();
		}
		
        if (slotController != null)
            slotController.AllStop();

		bFreeSpin = false;
        giftItemChecker = null;
		Main.GetInstance().gameManager.ExitSlot();
    }
    public int GetBetNum()
    {
        return betTimes;
    }

    /// <summary>
    /// Positive wins are also logged as chip gains with source "game".
    /// </summary>
    public void SetWon(long p)
    {
        Won = p;
        if (Won > 0)
        {
            ISingleton<TrackLogManager>.Inst.ChipAcq(Won.ToString(), "game", string.Empty);
        }
    }

    public bool IsWon()
    {
        return Won > 0 ? true : false;
    }

    /// <summary>
    /// Only objects that have a WinEffectController and no ForecastController are checked; forecast
    /// effects never hold this up.
    /// </summary>
    public bool IsAllWinAnimationStop()
    {
        foreach (GameObject go in eventObjects)
        {
            WinEffectController wec = go.GetComponent<WinEffectController>();

            if (wec == null)
                continue;

            ForecastController fc = go.GetComponent<ForecastController>();
            if (fc == null)
            {
                if (wec.IsPlaying())
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts scatter cells in one reel, or returns 0 when the slot has no scatter or no result
    /// yet.
    /// </summary>
    public int GetEventNum(int reelId)
    {
        if (scatterSymbolID < 0 || resultValue == null)
            return 0;

        int eventSymbolNum = 0;
        for (int h = 0; h < 3; h++)
        {
            if (resultValue[h, reelId] == scatterSymbolID)
                eventSymbolNum++;
        }

        return eventSymbolNum;
    }

    /// <summary>
    /// Counts scatters in reels 0 through reelId together: one scatter each on reels 0 and 2 gives
    /// 1 for reel 1 and 2 for reel 2.
    /// </summary>
    public int GetEventSumNum(int reelId)
    {
        if (scatterSymbolID < 0 || resultValue == null)
            return 0;

        int eventSymbolNum = 0;
        for (int i = 0; i <= reelId; i++)
        {
            for (int h = 0; h < 3; h++)
            {
                if (resultValue[h, i] == scatterSymbolID)
                    eventSymbolNum++;
            }
        }

        return eventSymbolNum;
    }

    /// <summary>
    /// The effect is loaded from the asset bundle once and reused; z is forced to -40 so it draws
    /// at a fixed depth whatever position is passed.
    /// </summary>
    public void ShowEventLineEffect(Vector3 position)
    {
        if (eventLineEffect == null)
        {
            GameObject go = AssetBundleManager.getAsset<GameObject>(
                "AssetBundles/InGame_Common/Effects/Effect_EventMatching", "Effect_EventMatching", "InGame_Common");
            if (go == null)
            {
                Debug.LogError("Prefabs/Effects/Effect_EventMatching is not exist");
                return;
            }

            eventLineEffect = MonoBehaviour.Instantiate(go) as GameObject;
        }

        position.z = -40.0f;
        eventLineEffect.transform.position = position;
        eventLineEffect.transform.localScale = Vector3.one;
        eventLineEffect.SetActive(true);
    }

    /// <summary>
    /// Does nothing when the effect was never created or is already hidden.
    /// </summary>
    public void HideEventLineEffect()
    {
        if (eventLineEffect == null || eventLineEffect.activeSelf == false)
            return;

        eventLineEffect.SetActive(false);
    }

    /// <summary>
    /// Only records the request; the popup appears the next time SetState is asked for READY.
    /// </summary>
    public void ShowAchievement()
    {
		bPopupAchievement = true;
    }

    public void ShowMissionPopup()
    {
		bPopupMission = true;
    }

    /// <summary>
    /// Returns the rows (0..2) holding a scatter in the given reel, or null when the slot has no
    /// scatter; resultValue must be set.
    /// </summary>
    public List<int> GetEventListInLine(int reelId)
    {
        if (scatterSymbolID < 0)
            return null;

        List<int> blockIndexs = new List<int>();

        for (int h = 0; h < 3; h++)
        {
            if (resultValue[h, reelId] == scatterSymbolID)
                blockIndexs.Add(h);
        }

        return blockIndexs;
    }

    /// <summary>
    /// Reloads line settings from the slot table. Any line type other than BASIC forces every line
    /// active and clears the drawn lines.
    /// </summary>
    public void InitPayLineController()
    {
        var slotTable = ISingleton<DBManager>.Inst.GetTable("slot");
        DB_Slot slotData = slotTable.Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);

        maxLine = slotData.max_line;
        lineType = slotData.line_type;

        lineController.InitLine(maxLine, lineType);

        if (lineType != (int)LINE_TYPE.BASIC)
        {
            lineNum = maxLine;
        }

        lineController.SetLineCount(lineNum);
        if (lineType != (int)LINE_TYPE.BASIC)
        {
            lineController.ClearLine();
        }
    }

    //FREE SPIN의 시작과 종료를 결정하는 변수이다. 이 값을 켜두면 나머지는 알아서 처리해 주어야 한다
    //이 값이 이전에 켜져 있던 것인지(ON) 체크하여 켠다
    public void StartFreeSpin(bool bStart = false)
    {
		// A second call while free spin mode is on is ignored, so the saved auto state and bet
		// keep their values from the first call.
		if(bFreeSpin)
		{
			Debug.Log("&&&START FREESPIN");
			return;
		}

        bAutoStateBeforeFreespin = IsAuto();
        nBetNumBeforeFreespin = GetBetNum();

        bFreeSpin = true;
        // Free spin winnings start from zero here; StartResult adds each Won to this total.
        nFreeSpinChip = 0; //freespin에서 얻은 코인 초기화

        slotController.StopSymbolAnimation(); //Wild Symbol Animation 끔

        if (Main.Inst.uiManager != null)
        {
            Main.Inst.uiManager.GiftShopClose();
            Main.Inst.uiManager.SetFreeSpin();
        }

		// 처음 공짜 스핀 시작
		if(bStart == true)
		{
			// 베팅 1 라인 max로 고정시켜주기.
            SetBetNum(1);
            SetLineNum(maxLine);
        }
		
		// Clears the event flag so StartResult does not run the free spin event path again.
		isFreespinStart = false;
    }

	//FREE SPIN의 시작과 종료를 결정하는 변수이다. 이 값을 켜두면 나머지는 알아서 처리해 주어야 한다
	//이 값이 이전에 켜져 있던 것인지(OFF) 체크하여 끈다
	public void StopFreeSpin()
	{
		// Does nothing unless free spin mode is on; otherwise it restores the saved bet and stops
		// auto spin.
		if(!bFreeSpin) return;

		bFreeSpin = false;
		
	    SetBetNum(nBetNumBeforeFreespin);
	    SetAuto(false);
	}

    public bool IsFreeSpin() { return bFreeSpin; }

    /// <summary>
    /// Scheduler callback: leaves free spin mode first, then shows the accumulated chips and the
    /// total free spin count.
    /// </summary>
    bool ShowFreeSpinResult(object param)
    {
		Debug.Log("Free Spin Get Chips : " + nFreeSpinChip.ToString());
        StopFreeSpin();
        PopupFreeSpinResult.OPEN(nFreeSpinChip, Main.Inst.gameManager.freeSpinTotalCount);
        return true;
    }
    /// <summary>
    /// The next queued popup is released only from the title's completion callback, after the chip
    /// label is refreshed and the win sound stops.
    /// </summary>
    bool ShowWinTitle(object param) {
        // 타이틀 사운드 재생
        WinTitleController.InitData initData = (WinTitleController.InitData)param;
        AudioCommonManager.Inst.OnSlotWin(initData.grade);
        
        WinTitleController.Inst.Play(initData.grade, initData.isShare, initData.Won, delegate () {
            Main.GetInstance().uiManager.SetChip(Main.GetInstance().gameManager.UserMgr.GetCurrentChip());
            
            AudioCommonManager.Inst.OnStopSlotWin(initData.grade);
            Main.Inst.popupScheduler.ShowNext();
        });

        return true;
    }

    public bool HasResult() { return resultValue == null ? false : true; }

    GiftItemChecker giftItemChecker;

    /// <summary>
    /// The checker returns null for entries to skip. itemId -1 is a like; any other id activates
    /// the item for each recipient matching the local character and is shown as a gift.
    /// </summary>
    public void GiftInfoUpdate(JSONArray Nar)
    {
        if (Nar == null || Nar.Count < 1)
            return;

        int Max = Nar.Count;
        if(giftItemChecker == null)
        {
            Debug.LogError("GiftItemChecker is null!!");
            return;
        }

        for (int i = 0; i < Max; i++)
        {
            JSONNode NItemInfo = Nar[i];

            GiftitemData giftdata = giftItemChecker.CheckGiftItem(NItemInfo);
            if (giftdata == null)
                continue;

            string strMe = Main.Inst.gameManager.UserMgr.Get().characterId;

            if (giftdata.itemId == -1)  // Itemid = -1 인 경우 좋아요 기능
            {
                if (Main.Inst.uiManager != null)
                {
                    Main.Inst.uiManager.SendLike(giftdata.sendCharId, giftdata.recvCharIds);
                    UserProfileCacheManager.Inst.Remove(strMe);
                }
            } 
            else        // 그 외 의 경우 아이템 패킷 처리
            {
                for (int k = 0; k < giftdata.recvCharIds.Count; k++)
                {
                    if (giftdata.recvCharIds[k] == strMe)
                    {
                        Main.Inst.gameManager.UserMgr.SetCurrentItem(giftdata.itemId, giftdata.startTime);
                    }
                }

                // logging item purchase
                if (string.Equals(giftdata.sendCharId, strMe))
                {
                    var itemTable = ISingleton<DBManager>.Inst.GetTable("item");
                    DB_Item itemData = itemTable.Mapping<DB_Item>(giftdata.itemId);
                    if (itemData.chip_purchase > 0)
                    {
                        ISingleton<TrackLogManager>.Inst.SpentCredits(itemData.chip_purchase * giftdata.recvCharIds.Count, Main.Inst.gameManager.currentSlotID, 1, itemData.id);
                    }
                    else if (itemData.ticket_purchase > 0)
                    {
                        ISingleton<TrackLogManager>.Inst.SpentCredits(itemData.ticket_purchase * giftdata.recvCharIds.Count, Main.Inst.gameManager.currentSlotID, 2, itemData.id);
                    }
                }

                Main.Inst.uiManager.SendGiftItem(giftdata.itemId, giftdata.sendCharId, giftdata.recvCharIds, giftdata.startTime);
            }
        }
    }

    /// <summary>
    /// Missing keys default to the current values, so a node with no change returns early. "none"
    /// ends an active event and resets the banner multiplier, any other type turns the event on,
    /// and a null node while an event is on resets to "none" with amount 1.
    /// </summary>
    public void UpdateSlotBannerEvent(JSONNode N)
    {
        if(N != null)
        {
            string strBannerEventType = N.TryGet<string>("bannerEventType", slotEventType);
            int nBannerEventAmount = N.TryGet<int>("bannerEventAmount", slotEventAmount);

            if (string.Equals(strBannerEventType, slotEventType) && nBannerEventAmount == slotEventAmount)
                return;

            slotEventType = strBannerEventType;
            slotEventAmount = nBannerEventAmount;
            if (string.Equals(slotEventType, "none"))
            {
                if (bSlotEvent)
                {
                    bSlotEvent = false;
                    FinishBannerEventTime();

                    Main.Inst.uiManager.UpdateBannerData(slotEventType, slotEventAmount);
                }
            }
            else
            {
                if (bSlotEvent == false)
                    bSlotEvent = true;

                Main.Inst.uiManager.UpdateBannerData(slotEventType, slotEventAmount);
            }
        }
        else if(bSlotEvent)
        {
            bSlotEvent = false;
            FinishBannerEventTime();

            slotEventType = "none";
            slotEventAmount = 1;

            Main.Inst.uiManager.UpdateBannerData(slotEventType, slotEventAmount);
        }        
    }

    /// <summary>
    /// Unchanged values are skipped; otherwise the UI rebuilds its bet lists because GetBetValue
    /// has changed.
    /// </summary>
    public void SetBannerTimes(int bannerEventAmount)
    {
        if (bannerEventAmount == bannerEventBetTimes)
            return;

        bannerEventBetTimes = bannerEventAmount;
        Main.Inst.uiManager.ResetBetLists();
    }

    public void FinishBannerEventTime()
    {
        bannerEventBetTimes = 1;
        Main.Inst.uiManager.ResetBetLists();
    }

    /// <summary>
    /// When reset is false the UI bet lists are left as they are.
    /// </summary>
    public void SetItemEventTimes(int times, bool reset)
    {
        if (itemEventTimes == times)
            return;

        itemEventTimes = times;
        if(reset)
            Main.Inst.uiManager.ResetBetLists();
    }

    /// <summary>
    /// Any remaining time from a Time gift or the current Time item sets the item multiplier to 2,
    /// otherwise it is 1. Because the field is set to 1 before the check, the UI bet lists are
    /// reset only when the result is 2.
    /// </summary>
    public void CheckMyItem(string senderId = null, bool resetUI = true)
    {        
        UserInfo userInfo = Main.Inst.gameManager.UserMgr.Get();

        itemEventTimes = 1;
        int longestTime = 0;

		// 시간 선물도 아이템에 섞어놨으므로 종류가 시간이면 그걸 비교한다
		if(userInfo.characterItem != null) {
			foreach (CharacterItem c in userInfo.characterItem)
			{
				if (c.type == (int)ItemType.Time)
				{
					// Remaining seconds are expiry minus current server time; only the longest
					// positive value is kept.
					int remainTime = (int)(c.expire - Main.Inst.serverTime.GetCurrentServerTime());
					if (remainTime > 0 && longestTime < remainTime)
                        longestTime = remainTime;
                }
            }
		}

        if (userInfo.currentItemId > 0)
        {
            var itemTable = ISingleton<DBManager>.Inst.GetTable("item");
            DB_Item itemInfo = itemTable.Mapping<DB_Item>(userInfo.currentItemId);

            if (itemInfo != null)
            {
                if (itemInfo.type == (int)ItemType.Time)
                {
                    // time check
                    int restTime = Util.GetItemRemainVisualTime(userInfo.currentItemId, userInfo.currentItemStartTime);
                        if (longestTime < restTime)
                        longestTime = restTime;
                }
                else if (itemInfo.type == (int)ItemType.Gift)
                {
                    // 선물 종류면 로그 찍어준다
                    if(!string.IsNullOrEmpty(senderId))
    		            ISingleton<TrackLogManager>.Inst.ChipAcq(itemInfo.chip_gift.ToString(), "gift", senderId);
            }
            }
            else
                Debug.Log("ItemID Error!! :" + userInfo.currentItemId);
        }

        if (longestTime > 0)
        {
            SetItemEventTimes(2, resetUI);
        }
        else
        {
            SetItemEventTimes(1, resetUI);
        }
    }

    /// <summary>
    /// True from SetJackpotReady(true) until StartResult shows the jackpot.
    /// </summary>
    public bool IsJackpot()
    { 
        return isJackpotStart;
    }

    /// <summary>
    /// Set by SetJackpotReady or a winResult of 5, and cleared by a non-jackpot result.
    /// </summary>
    public bool IsJackpotCounting()
    {
        return isJackpotCountingReady;
    }

    /// <summary>
    /// Turns auto spin back on when free spin mode is still active, and does nothing otherwise.
    /// </summary>
    public void CheckFreeSpinForTitleAni()
    {
        if (IsFreeSpin())
        {
            SetAuto(true);
        }
    }
}
