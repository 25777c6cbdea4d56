/*
 * Stands in for a game server on the client: it keeps the user's chips and a drifting jackpot,
 * picks 3-by-5 slot result grids and fills the table with five random other players.
 * GetResultIndex alternates between a scripted grid from listData and a random grid, SetResultData
 * turns that index into grid numbers, and ChangeNumToID maps those numbers onto the slot manager's
 * symbol ids. SetSlotID resets per-slot state and the clock that UpdateJackpotMoney reads, and
 * several methods reach into Main's slot, game and UI managers, so Main must be ready first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FakeServer
{


    /// <summary>
    /// One scripted result: resultData holds three rows of five 1-based symbol numbers, and a grade
    /// of 6 makes GetResultIndex skip the entry unless the slot's event_type is 1.
    /// </summary>
    public class FakeData
    {
        public int id;
        public int grade;
        public int[,] resultData;
    }

    #region INSTANCE  멤버 변수들
    /// <summary>
    /// Scripted grids are looked up by list position, not by id, and the ids are not in list order.
    /// </summary>
    List<FakeData> listData = null;

    public string name = "user";
    public long chips = 100000;
    public long jackpot = 10000;

    List<Define.InfoRule.UserProfile> listOthers = null;
    List<string> listNames = null;

    ArrayList arrResult = null;
    ArrayList arrMatch = null;
    long won = 0;
    int lineNum = 0;
    int betValue = 0;
    int[,] currentResult = null;
    /// <summary>
    /// While below 1, the next GetResultIndex call serves a scripted grid and sets this to 1, so
    /// the call after that serves a random grid.
    /// </summary>
    int randomTime = 0;
    #endregion 
    int curResultID = 0;
    int slotID = 0;
    int forecastIndex = 0;
    int returnForecastId = 0;
    float lastTime = 0;
    bool bJackpotUpdate = false;
    ArrayList arrClear = null;

    bool bMission = false;
    bool bAchievement = false;
    int rollTimes = 0;
    public FakeServer()
    {
        // Thirteen fixed grids in this order; for example list index 7 holds id 2, and index 12
        // repeats the grid of index 0.
        listData = new List<FakeData>();
        FakeData data = new FakeData();
        data.id = 0;
        data.grade = 6;
        data.resultData = new int[,] { { 11, 8, 9, 1, 11 }, { 3, 11, 4, 5, 1 }, { 4, 11, 10, 1, 4 } };
        listData.Add(data);
        FakeData data2 = new FakeData();
        data2.id = 1;
        data2.grade = 1;
        data2.resultData = new int[,] { { 2, 2, 3, 9, 1 }, { 2, 2, 5, 6, 10 }, { 2, 2, 7, 1, 8 } };
        listData.Add(data2);
        FakeData data3 = new FakeData();
        data3.id = 3;
        data3.grade = 2;
        data3.resultData = new int[,] { { 1, 3, 10, 9, 2 }, { 1, 2, 2, 2, 2 }, { 1, 4, 6, 2, 2 } };
        listData.Add(data3);
        FakeData data4 = new FakeData();
        data4.id = 5;
        data4.grade = 3;
        data4.resultData = new int[,] { { 5, 5, 1, 2, 7 }, { 3, 4, 5, 8, 6 }, { 10, 10, 2, 5, 5 } };
        listData.Add(data4);
        FakeData data5 = new FakeData();
        data5.id = 7;
        data5.grade = 4;
        data5.resultData = new int[,] { { 1, 1, 1, 8, 8 }, { 10, 4, 3, 6, 10 }, { 5, 2, 7, 10, 10 } };
        listData.Add(data5);
        FakeData data6 = new FakeData();
        data6.id = 9;
        data6.grade = 5;
        data6.resultData = new int[,] { { 4, 8, 6, 7, 7 }, { 10, 10, 1, 10, 10 }, { 2, 2, 3, 4, 4 } };
        listData.Add(data6);
        FakeData data7 = new FakeData();
        data7.id = 11;
        data7.grade = 6;
        data7.resultData = new int[,] { { 11, 8, 9, 1, 11 }, { 6, 7, 5, 10, 2 }, { 11, 1, 2, 3, 11 } };
        listData.Add(data7);
        FakeData data8 = new FakeData();
        data8.id = 2;
        data8.grade = 1;
        data8.resultData = new int[,] { { 2, 2, 8, 6, 7 }, { 6, 5, 4, 1, 1 }, { 2, 2, 10, 1, 3 } };
        listData.Add(data8);
        FakeData data9 = new FakeData();
        data9.id = 4;
        data9.grade = 2;
        data9.resultData = new int[,] { { 2, 2, 3, 3, 9 }, { 2, 2, 2, 4, 2 }, { 7, 8, 5, 2, 10 } };
        listData.Add(data9);
        FakeData data10 = new FakeData();
        data10.id = 6;
        data10.grade = 3;
        data10.resultData = new int[,] { { 4, 3, 2, 1, 1 }, { 10, 10, 5, 7, 4 }, { 5, 5, 6, 10, 1 } };
        listData.Add(data10);
        FakeData data11 = new FakeData();
        data11.id = 8;
        data11.grade = 4;
        data11.resultData = new int[,] { { 1, 4, 4, 4, 3 }, { 2, 2, 5, 7, 1 }, { 8, 8, 8, 8, 8 } };
        listData.Add(data11);
        FakeData data12 = new FakeData();
        data12.id = 10;
        data12.grade = 5;
        data12.resultData = new int[,] { { 4, 5, 10, 4, 6 }, { 3, 10, 3, 10, 1 }, { 10, 2, 4, 1, 10 } };
        listData.Add(data12);
        FakeData data13 = new FakeData();
        data13.id = 12;
        data13.grade = 6;
        data13.resultData = new int[,] { { 11, 8, 9, 1, 11 }, { 3, 11, 4, 5, 1 }, { 4, 11, 10, 1, 4 } };
        listData.Add(data13);

        bJackpotUpdate = true;
        arrClear = new ArrayList();
        for (int clear_i = 0; clear_i < 9; clear_i++) arrClear.Add(0);

        string[] names = new string[]
       {"Bravo", "Skyrun2002", "Million", "DK", "Simon",
        "Nero", "Fape", "Jerry", "James", "Goodman",
        "Andrew", "Marlin", "Kestrel", "Tango", "Darth12",
        "Pilot79", "Shinz", "Knews", "Goo99", "Sin101",
        "Ted28", "Hana", "Youngboy", "Breeze", "Jack",
        "Danel", "Justin", "Daisy", "Zzaxzz", "Yuze",
        "Loveszs", "Olaf", "Nami", "Chopa", "Lucian"
       };

        listNames = new List<string>();
        foreach (var name in names)
        {
            listNames.Add(name);
        }
        InitOtherUsersInfo();
    }
    /// <summary>
    /// 유저 정보와 관련된 다른 데이터들 초기화
    /// </summary>
    private void InitOtherUsersInfo()
    {
        //다른 사용자 정보 초기화
        if (listOthers == null) listOthers = new List<Define.InfoRule.UserProfile>();
        listOthers.Clear();

        bool bExist = false;
        //다른 5명의 사용자 정보 등록
        for (int i = 0; i < 5; )
        {
            var data = GetOtherUser();
            bExist = false;
            //중복 방지
            foreach (var user in listOthers)
            {
                // A candidate is rejected if it repeats any earlier user's id, name or photo; with
                // only six photo names, the five users must use five of the six.
                if (user.characterId == data.characterId ||
                    user.name == data.name ||
                    user.photo == data.photo)
                {
                    bExist = true;
                    break;
                }
            }
            if (bExist)
            {
                continue;
            }
            else
            {
                listOthers.Add(data);
                i++;
            }
        }

    }
    
    private Define.InfoRule.UserProfile GetOtherUser()
    {
        // Integer Random.Range excludes its maximum, so ids run 1111 to 9998, levels 1 to 49, vip
        // 1 to 10, and photos profile_01 to profile_06.
        return new Define.InfoRule.UserProfile()
        {
            characterId = UnityEngine.Random.Range(1111, 9999).ToString(),
            level = UnityEngine.Random.Range(1, 50),
            name = listNames[UnityEngine.Random.Range(0, listNames.Count)],
            vip = UnityEngine.Random.Range(1, 11),
            photo = "profile_" + UnityEngine.Random.Range(1, 7).ToString("00")
        };
    }

    public FakeData GetData(int type)
    {
        int randNum = 0;
        // Type 1 yields indices 1 to Count-1 (1 to 12 for the thirteen grids), never 0; any other
        // type yields 0 to 9.
        if (type == 1) randNum = UnityEngine.Random.Range(0, listData.Count - 1) + 1;
        else randNum = UnityEngine.Random.Range(0, 10);
        return listData[randNum];
    }

    public ArrayList GetResult()
    {
        return arrResult;
    }
    public ArrayList GetMatch()
    {
        return arrMatch;
    }
    public void Spin(int BetVal, int LineCount, int BetTime)
    {

    }

    /// <summary>
    /// Counts cells equal to the slot manager's scatter symbol id; three or more set won to the bet
    /// times 100 (a bet of 50 gives 5000) and return true, otherwise won is left unchanged.
    /// </summary>
    private bool EventResult(ArrayList arr)
    {
        SlotMachineManager manager = Main.GetInstance().slotManager;
        int check = 0;
        for (int i = 0; i < arr.Count; i++)
        {
            if (manager.scatterSymbolID == (int)arr[i])
            {
                check++;
            }
        }

        if (check > 2)
        {
            won = manager.GetBetValue() * 100;
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 조건 채웠다는 임시 함수
    /// </summary>
    public void WinJackpot()
    {
        // The reset to 5000 and the achievement popup happen only while bJackpotUpdate is false,
        // and bAchievement limits the popup to a single showing.
        if (!bJackpotUpdate)
        {
            bJackpotUpdate = true;
            jackpot = 5000;
            if (!bAchievement)
            {
                Main.GetInstance().slotManager.ShowAchievement();
                bAchievement = true;
            }
        }
    }
    /// <summary>
    /// 원하는 결과 넘버를 심볼 아이디로 바꿈
    /// ex 11 ->1 
    /// </summary>
    private int[,] ChangeNumToID(int[,] symbolNums)
    {
        int[,] result = new int[3, 5];
        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                // Grid numbers are 1-based, so number n reads listSymbolId[n - 1]; for example 11
                // becomes listSymbolId[10].
                result[i, j] = Main.GetInstance().slotManager.listSymbolId[symbolNums[i, j] - 1];
            }
        }
        return result;
    }

    private ArrayList CalcResult()
    {
        ArrayList arrResult = new ArrayList();
        var data = GetResultData();
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // Flattens the current grid row by row, so cell [i, j] lands at position i * 5 +
                // j, giving 15 entries.
                arrResult.Add(data[i, j]);
            }
        }
        return arrResult;
    }
    int[,] GetResultData()
    {
        return currentResult;
    }
    /// <summary>
    /// 서버에서 가짜로 만들어 준 데이터를 서버의 값 처럼 보내줌
    /// </summary>
    /// <returns>서버 값 처럼 된 데이터</returns>
    int[,] SetResultData()
    {
        // Indices below listData.Count select a scripted grid; the 999 that GetResultIndex returns
        // on a random turn falls to the else branch.
        int index = GetResultIndex();
        if (index < listData.Count)
        {
            return listData[index].resultData;
        }
        else
        {
            List<int> symbols = Main.GetInstance().slotManager.listSymbolId;
            int[,] result = new int[3, 5];

            for (int i = 0; i < 3; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    // Adding 1 keeps random numbers 1-based like the scripted grids, spanning 1 to
                    // the symbol count, so ChangeNumToID can subtract 1.
                    int randNum = UnityEngine.Random.Range(0, symbols.Count);
                    result[i, j] = randNum + 1;
                }
                Debug.Log("[" + result[i, 0] + "][" + result[i, 1] + "][" + result[i, 2] + "][" + result[i, 3] + "][" + result[i, 4] + "]");
            }
            return result;
        }
    }
    /// <summary>
    /// randomTime : 중간에 한번씩 끼워 넣는 예측력 줄 때 무의식 방지
    /// returnForecast : Index로 동작안한다고 적어있지만 실제로는 ID기반의 예측력 IF문으로 동작
    /// </summary>
    /// <returns></returns>
    int GetResultIndex()
    {
        // Scripted and random turns alternate: this branch sets randomTime to 1 and returns a list
        // index, and the next call takes the else branch, clearing the forecast id and counting
        // randomTime back to 0.
        if (randomTime < 1)
        {
            randomTime = 1;
            if(forecastIndex== 4)
                forecastIndex = 0;
            // forecastIndex cycles 0 to 3 and is handed out as the forecast id only when
            // curResultID is even.
            if(curResultID % 2 == 0)
            {
                returnForecastId = forecastIndex++;
            }
            int bonus = ISingleton<DBManager>.Inst.GetTable("slot").Get<int>(slotID, "event_type");

            if (curResultID >= listData.Count) curResultID = 0;

            // When event_type is not 1, a grade-6 entry is passed over by one step; the second
            // wrap check covers stepping past the last entry.
            if (listData[curResultID].grade == 6&&bonus!=1)
            {
                curResultID++;
            }
            if (curResultID >= listData.Count) curResultID = 0;
            // Post-increment returns the chosen index and leaves curResultID on the next entry for
            // the following scripted turn.
            return curResultID++;
        }
        else
        {
            returnForecastId = 0;
            randomTime--;
            return 999;// 보너스나나오기위한패턴
        }
    }
    public long GetChip()
    {
        return chips;
    }
    public long GetWon()
    {
        return won;
    }
    
    public void SetSlotID(int SlotID)
    {
        // The jackpot resets to 10000 only when the slot actually changes; setting the same slot
        // again keeps it.
        if (slotID != SlotID) jackpot = 10000;

        slotID = SlotID;
        lastTime = Time.time;

        SetUserData();
    }

    private void SetUserData()
    {
        InitOtherUsersInfo();
        // InitOtherUsersInfo leaves exactly five entries, which are pushed to the others manager
        // in list order.
        for (int i = 0; i < 5; i++)
        {
            Main.GetInstance().gameManager.OthersMgr.AddOtherUser(listOthers[i]);
        }
    }

    public int GetForecastIndex()
    {
        return returnForecastId;
    }

    /// <summary>
    /// 가짜 잭팟머니 업데이트로 Main.cs에서 시간마다 부른다.
    /// </summary>
    public void UpdateJackpotMoney()
    {
        float currentTime = Time.time;
        //지난시간과의 차이값을 구한다.
        float elapsedTime = currentTime - lastTime;
        //시간 차이값을 저장한다
        lastTime = currentTime;
        //범위를 설정해주고
        int lower = (int)(elapsedTime * 1000f);
        int high = (int)(elapsedTime * 9999f);
        //랜덤값으로 입력한뒤
        int addMoney = UnityEngine.Random.Range(lower, high + 1);
        //넣어준다.
        jackpot += addMoney;
        // Past one billion the jackpot falls back to its starting 10000.
        if (jackpot > 1000000000) jackpot = 10000;
    }

    public void MissionAchievement(int value)
    {
        // Adds the reward to the local chip count, copies it into the user manager's record, then
        // refreshes the UI from that record.
        this.chips += value;
        Main.GetInstance().gameManager.UserMgr.Get().chip = this.chips;
        Main.GetInstance().uiManager.SetChip(Main.GetInstance().gameManager.UserMgr.GetCurrentChip());
    }
}
