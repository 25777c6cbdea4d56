/*
 * Builds the slot machine's reels and tiles at runtime and runs each spin from start to result.
 * Init runs once Main is attached. It sizes the grid from the slot table, then InitSlot clones a
 * ReelController template for each reel and fills each reel with tiles. A spin runs in order:
 * StartRolling starts the reels with a stagger, Update counts stopTime down, WaitStopRolling polls
 * the slot manager for a result, StopLines stops the reels, and WaitForStopAllSlot plays the wild
 * animations and calls slotManager.StartResult. bRolling and bWaitForStopSlot carry that state
 * between frames. Auto mode starts the next spin AutoIntervalTime seconds after rolling ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System;
using Define;

public class SlotController : MonoBehaviour
{
	public int defaultBet = 10;
	public int slotReelCount = 5;
	public int slotTileCount = 7;
	public int intervalTile = 10;
	public int intervalLine = 10;

	public float defaultStartDelay = 0.2f;
	public float defaultStopDelay = 0.5f;

	private bool	isInit = false;

	private float calcIntervalTile;
	private float calcIntervalReel;
	public float	pixelPerMeter = 20.0f;
	public float	AutoIntervalTime = 3.0f;
	private GameObject tilePrefab;
	public	GameObject TilePre;

	private List<ReelController> listReel;

	private bool		 bRolling = false;
	public bool			 bAuto = false;

	private float		 autoTime;
	public float		 stopTime;
	public tk2dCamera	tk2Camera;

	private bool		bWaitForStopSlot = false;
	private bool		bPlayWildAni = false;

	private ReelController		reelCont;
	private WinEffectManager	winEffectMgr;

	private SpinController spinCont;

	/// <summary>
	/// How many event symbols must land before the remaining reels switch to the event stop in
	/// StopLines. Init sets it to 1, 2 or 4 from event_type 0/other, 1 and 2.
	/// </summary>
	private int slotEventCount;

	private void Start()
	{
		// Init is handed to Main.WaitAttach rather than called here, and Update stays idle until
		// Init sets isInit.
		Main.WaitAttach(this, Init);
	}
	
	private void Init()
	{
		#region Initialize slot variables
		// The tile count is forced odd, and the minimums below are 7 and 9, both odd, so it stays
		// odd: 6 becomes 7 and 8 becomes 9.
		if (slotTileCount % 2 == 0)
		{
			slotTileCount++;
		}

		var table = ISingleton<DBManager>.Inst.GetTable("slot");
        var slotData = table.Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);
		slotEventCount = 1;
        if (slotData.event_type == 1)
		{
			slotEventCount = 2;
		}
		else if (slotData.event_type == 2)
		{
			slotEventCount = 4;
		}
		if (slotTileCount < 7)
		{
			slotTileCount = 7;
		}
        if (slotData.wild_type > 1 && slotTileCount < 9)
		{
			slotTileCount = 9;
		}
		listReel = new List<ReelController>();
		reelCont = GetComponent<ReelController>();
		spinCont = GameObject.Find("SpinStick").GetComponent<SpinController>();
		if (spinCont == null)
		{
			Debug.LogError("Can't found Spin Controller!!");
		}
		pixelPerMeter = tk2Camera.CameraSettings.orthographicPixelsPerMeter;

		// Spacing is given in pixels and converted to world units, so intervalTile 10 at 20 pixels
		// per meter gives 0.5. A zero value would divide by zero, so the raw numbers are used
		// instead.
		if (pixelPerMeter != 0)
		{
			calcIntervalTile = intervalTile / pixelPerMeter;
			calcIntervalReel = intervalLine / pixelPerMeter;
		}
		else
		{
			calcIntervalReel = intervalLine;
			calcIntervalTile = intervalTile;
		}
		autoTime = AutoIntervalTime;
		#endregion

		#region UI
		if (Main.GetInstance().isNetwork)
		{
		}
		else
		{
			Main.GetInstance().uiManager.SetChip(Main.GetInstance().gameManager.UserMgr.GetCurrentChip());
		}

		Main.GetInstance().uiManager.SetTotalBet(Main.GetInstance().slotManager.GetBetValue() * Main.GetInstance().slotManager.GetLineCount());
		#endregion
	
		InitSlot();
		Main.GetInstance().slotManager.InitPayLineController();

		if (Main.GetInstance().gameManager.freeSpinCount > 0)
		{
			Main.GetInstance().slotManager.StartFreeSpin(true);
			Main.Inst.slotManager.SetAuto(true);
		}

		isInit = true;
	}

	private void Update()
	{
		if (!isInit)
			return;

		// While reels are stopping, only WaitForStopAllSlot runs each frame; key and auto handling
		// wait until it clears bWaitForStopSlot.
		if (bWaitForStopSlot)
		{
			WaitForStopAllSlot();
			return;
		}
		
		// StartRolling sets stopTime to 0, so the first rolling frame drops it below zero and the
		// next frame asks WaitStopRolling whether a stop is allowed; that method re-arms 0.1
		// seconds whenever it must wait.
		if (bRolling)
		{
			if (stopTime < 0)
			{
				WaitStopRolling();
				return;
			}
			else
			{
				stopTime -= Time.deltaTime;
			}
		}

		if (Input.GetKeyUp(KeyCode.S))
		{
			StopRolling();
		}

		// Auto mode holds autoTime at AutoIntervalTime while rolling, counts it down once rolling
		// ends, then spins again. It goes through the spin controller when one exists, so its
		// button animates.
		if (bAuto)
		{
			if (bRolling)
			{
				autoTime = AutoIntervalTime;
			}
			else if (autoTime > 0)
			{
				autoTime -= Time.deltaTime;
			}
			else if (spinCont != null)
			{
				spinCont.ClickingButton();
			}
			else
			{
				ClickingButton();
			}
		}
	}

	public void InitSlot()
	{
		if (tilePrefab == null)
		{
			tilePrefab = new GameObject();
			tilePrefab.AddComponent<TileController>();
			tilePrefab.name = "_TitleController";
		}

		GameObject lineGroup = new GameObject();
		lineGroup.transform.parent = transform;
		lineGroup.name = "LineGroup";
		lineGroup.transform.localScale = Vector3.one;
		lineGroup.transform.localPosition = Vector3.zero;

		// Centre indices place the grid around the parent's origin: with 5 reels reelCenter is 2,
		// so reels sit at -2 to +2 reel intervals, and 7 tiles sit at -3 to +3 tile intervals.
		float titleCenter = (slotTileCount - 1) / 2f;
		float reelCenter = (slotReelCount - 1) / 2f;
		var table = ISingleton<DBManager>.Inst.GetTable("slot");
		var slotData = table.Mapping<DB_Slot>(Main.Inst.gameManager.currentSlotID);

		for (int i = 0; i< slotReelCount; ++i)
		{
			GameObject reel = new GameObject();
			reel.transform.parent = lineGroup.transform;
			reel.name = "Line" + (i + 1).ToString("00");
			ReelController reelCon = reel.AddComponent<ReelController>();
			// Every public field of the ReelController on this object is copied onto the new reel,
			// so that component acts as the settings template for all reels; intervalTile is set
			// after the copy so it cannot be replaced by it.
			foreach (FieldInfo fieldInfo in reelCont.GetType().GetFields())
			{
				fieldInfo.SetValue(reelCon, fieldInfo.GetValue(reelCont));
			}

			reel.transform.localPosition = (i - reelCenter) * calcIntervalReel * Vector3.right;
			reel.transform.localScale = Vector3.one;

			reelCon.SetReelNum(i);
			reelCon.intervalTile = calcIntervalTile;

			for (int j = 0; j < slotTileCount; ++j)
			{
				GameObject tile = (GameObject)Instantiate(tilePrefab) as GameObject;
				tile.transform.parent = reel.transform;
				tile.transform.localScale = Vector3.one;
				tile.name = "Tile" + (j + 1).ToString("00");
				tile.transform.localPosition = (j - titleCenter) * calcIntervalTile * Vector3.up;

				TileController tileCon = tile.GetComponent<TileController>();

				tileCon.targetID = j;
				tileCon.SetSlotController(this);
				tileCon.Init();
				reelCon.AddTile(tileCon);
			}

			reelCon.SetSlotController(this);
			reelCon.SetInitSymbol(Main.Inst.gameManager.currentSlotID, slotData.wild_type);
			listReel.Add(reelCon);
		}

		// The template is deactivated only after all clones exist, so the clones stay active.
		tilePrefab.SetActive(false);
	}


	public void StartRolling()
	{
        Main.GetInstance().slotManager.SetState(Define.GameRule.SLOT_STATE.ROLLING);
		//check remain_rolling reelCon
		foreach (ReelController reel in listReel)
		{
			if (reel.IsRolling())
			{
				return;
			}
		}
		
		foreach (ReelController line in listReel)
		{
			line.StopAnimation();
		}
		
		StartCoroutine(StartLines());
		bRolling = true;
		stopTime = 0f;

		Main.Inst.uiManager.SetBottomWindow(Define.UIRule.BOTTOM_WINDOW.ROLLING);
	}

	public void StopSymbolAnimation()
	{
		foreach (ReelController line in listReel)
		{
			line.StopAnimation();
		}
	}

	private IEnumerator StartLines()
	{
		foreach (ReelController line in listReel)
		{
			line.StartRolling();
			yield return new WaitForSeconds(defaultStartDelay);
		}
	}

	public void SetResult(int[] result)
	{
		foreach (var line in listReel)
		{
			line.ClearEventIconsEffect();
		}
		// result holds, per payline, how many reels from the left are in the win: {3, 0} animates
		// reels 0 to 2 at payline 0's positions and nothing for payline 1.
		for (int i = 0; i < result.Length; ++i)
		{
			for (int j = 0; j < result[i]; ++j)
			{
				listReel[j].StartAnimation(GetPaylinePosition(i, j));
			}
		}
	}

	public void StopIdleTimer()
	{
	}

	public void SetSocialResult(List<Define.GameRule.SlotPos> result)
	{
		foreach (var pos in result)
		{
			listReel[pos.row].StartAnimation(pos.column);
		}
	}

	public void SetEventResult(List<Define.GameRule.SlotPos> result)
	{
		foreach(var pos in result)
		{
			//show eventpay_animation
			listReel[pos.row].ShowEventIconsEffect();
		}
	}

	private int GetPaylinePosition(int i, int j)
	{
		return Main.GetInstance().gameManager.GetPayLinePosition(i, j);
	}

	public void StopRolling(bool bForce = false)
	{
        #region IS_STOP
        foreach (ReelController line in listReel)
		{
			if (line.IsEndRolling())
			{
				return;
			}
		}
        #endregion IS_STOP

		StartCoroutine(StopLines());
		bWaitForStopSlot = true;
	}

	public void WaitStopRolling()
	{
        SlotMachineManager slot = Main.GetInstance().slotManager;

        if (slot != null)
		{
			// A stop waits until the slot manager has a result, every win animation has stopped
			// and no popup is open; otherwise stopTime gets 0.1 seconds and Update retries.
			// Without a slot manager the stop goes ahead.
			if (!slot.HasResult() || !slot.IsAllWinAnimationStop() || Main.Inst.popupScheduler.IsOpenedSomePopup)
			{
                stopTime = 0.1f;
				return;
			}
		}

        StopRolling();
	}

	private void WaitForStopAllSlot()
	{
		if (AllSlotStop())
		{
			if (!bPlayWildAni)
			{
				foreach (ReelController line in listReel)
				{
					line.PlayWildAni();
				}
				bPlayWildAni = true;
			}

			if (AllSlotStopWildPlay())
			{
				bWaitForStopSlot = false;
				bPlayWildAni = false;
				//왼쪽부터 승리 라인을 보여주기 시작

				Main.GetInstance().slotManager.StartResult();
			}
		}
		// bRolling is cleared on each call; once bWaitForStopSlot also clears, ClickingButton and
		// auto mode treat the machine as idle.
		bRolling = false;
	}

    /// <summary>
    /// 모든 릴이 멈췄는지 체크
    /// </summary>
    private bool AllSlotStop()
	{
		foreach (ReelController reel in listReel)
		{
			if (!reel.bReelStop)
			{
				return false;
			}
		}

		Main.GetInstance().slotManager.HideEventLineEffect();

		return true;
	}

	private bool AllSlotStopWildPlay()
	{
		foreach (ReelController reel in listReel)
		{
			if (!reel.bWildStop)
			{
				return false;
			}
		}

		return true;
	}

	void DrawPayLine()
	{

	}

	void CalculateWinPay()
	{
	}


	private IEnumerator StopLines(float delay = 0)
	{
		if (delay == 0)
		{
			delay = defaultStopDelay;
		}

		int nEventCount = 0;
		int nEventSoundNum = 0; //effect symbol sound의 재생숫자/

		for (int i = 0; i < listReel.Count; ++i)
		{
			// Reels stop normally, one delay apart, until the running event count reaches
			// slotEventCount; after that each reel waits for the one before it and stops with
			// StopFastRolling. Reel 0 always takes this branch, because the count starts at 0 and
			// slotEventCount is at least 1, so i - 1 is never negative. With slotEventCount 2 and
			// one event on each of reels 0 and 1, reels 2 to 4 use the event stop.
			if (nEventCount < slotEventCount)
			{
				listReel[i].StopRolling();
				yield return new WaitForSeconds(delay);
			}
			else
			{
				while (!listReel[i-1].bReelStop)
				{
					yield return null;
				}

				if (nEventSoundNum == 0)
				{
					GameBehaviour.Trigger("OnStopAudio", AUDIO_TYPE.REEL_SPIN);
				}
				AudioCommonManager.Inst.PlayAudio(AUDIO_ID.EVENTSYMBOL_SPIN);
				// Each further event reel gets the next audio ID in sequence, and the icon effects
				// of all reels to its left are shown.
				listReel[i].StopFastRolling((AUDIO_ID)(13 + nEventSoundNum));
				nEventSoundNum++;
				Main.GetInstance().slotManager.ShowEventLineEffect(listReel[i].transform.position);
				ShowAllEventIconsEffect(i);
			}

			nEventCount += Main.GetInstance().slotManager.GetEventNum(i);
		}
	}

	public void ShowAllEventIconsEffect(int line)
	{
		if (line == 0)
		{
			return;
		}
		for (int i = 0; i < line; ++i)
		{
			listReel[i].ShowEventIconsEffect();
		}
	}

	public void ClickingButton()
	{
		// Input is ignored while reels are stopping. While rolling, a press either waits for
		// stopTime to run out or requests the stop. Only an idle machine asks the slot manager for
		// a new spin.
		if (bWaitForStopSlot)
		{
			return;
		}
		if (bRolling)
		{
			if (stopTime > 0)
			{
				return;
			}
			else
			{
				StopRolling();
				return;
			}
		}

		if (Main.GetInstance().slotManager == null)
		{
			return;
		}
		Main.GetInstance().slotManager.StartRolling();
	}

	private ReelController GetLineController(int i)
	{
		foreach (ReelController line in listReel)
		{
			if (line.GetReelNum() == i)
			{
				return line;
			}
		}
		return null;
	}

	public void	AllStop()
	{
		bAuto = false;
		foreach (ReelController reel in listReel)
		{
			// Coroutines stop on each reel and on this controller, so pending StartLines or
			// StopLines steps never resume; auto is turned off first so Update cannot spin again.
			reel.StopAllCoroutines();
			reel.StopRollingByExit();
		}
		StopAllCoroutines();
	}

	private void RestoreAutoState()
	{
		Main.GetInstance().slotManager.SetAuto(true);
	}

	void ShowPopup(int amount, string localeId)
	{
		System.Action<GameObject, SimplePopup.Option> action = (obj, popupOption) =>
		{
			RewardPopupData data = obj.GetComponent<RewardPopupData>();
			data.Init(Define.Common.RewardType.Chip, amount);
		};

		SimplePopup.Option option = new SimplePopup.Option();
		option.title = localeId;
		option.onAfterShow = null;

		SimplePopup.Show(Define.AssetBundle.RewardPopupData, action, option);
	}

	public void ShowAchievement()
	{
		ShowPopup(10000, "popup:achievement_complete");
	}

	public void ShowMissionPopup()
	{
		ShowPopup(5000, "popup:mission_complete");
	}

	IEnumerator WaitForAllEvent(Define.UIRule.POPUPMISSIONACHIEVEMENT_TYPE type)
	{
		while (!Main.GetInstance().slotManager.IsAllWinAnimationStop())
		{
			yield return new WaitForEndOfFrame();
		}

		if (type == Define.UIRule.POPUPMISSIONACHIEVEMENT_TYPE.ACHIEVEMENT)
		{
			ShowAchievement();
		}
		else if (type == Define.UIRule.POPUPMISSIONACHIEVEMENT_TYPE.MISSION)
		{
			ShowMissionPopup();
		}
	}

	public void ShowMissionAchievementPopup(Define.UIRule.POPUPMISSIONACHIEVEMENT_TYPE type)
	{
		StartCoroutine(WaitForAllEvent(type));
	}

	public Vector3 GetTilePosition(int reelId, int tileID)
	{
		return listReel[reelId].GetPosition(tileID);
	}

	public void SetWildLineby1x3(List<int> lineAni1x3)
	{
		int	nListCount = lineAni1x3.Count;

		for (int i = 0; i < nListCount; i++)
		{
			listReel[lineAni1x3[i]].SetWildLine();
		}
	}

	public void	SetAuto(bool auto)
	{
		bAuto = auto;
	}
}
