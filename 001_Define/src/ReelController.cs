/*
 * Scrolls one slot reel by moving a fixed set of tile objects down each frame and recycling the
 * lowest tile to the top slot with a new symbol from the slot manager. StartRolling and the Stop
 * methods only set flags, speeds and counters. Update then runs three phases: acceleration, a
 * deceleration that feeds countdown result indices to the slot manager, and a final alignment that
 * ends in a tween back onto the stored slot positions. Every AddTile call must come before
 * SetSlotController, which derives the top and center indices from the tile count and must run
 * before any call that rescales speeds. bReelStop and bWildStop tell callers when the stop tween
 * and the wild shift animation have finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

///<since>2013-11-21</since>
///<remarks>릴</remarks>
public class ReelController : MonoBehaviour
{
  /// <summary>
  /// The speed values here are unscaled per-frame distances that SetSpeedAll multiplies by
  /// 1/pixelPerMeter; the bounce and smooth values are tween durations in seconds, and the event
  /// variants apply only while isEventSpeed is set.
  /// </summary>
  public float defineMaxSpeed = 50;         // 릴의 기본 가속도 지정
  public float defineStartMinSpeed = 20;    // 릴의 기본 회전 속도를 지정
  public float defineStopMinSpeed = 20;      // 릴의 기본 회전 속도를 지정
  public float defineIntervalSpeed = 1;     // 릴의 기본 가속 간격을 지정
  public float defineEventMinSpeed = 1;     //이벤트
  public float defineBounceSpeed = 0.8f;    // 릴의 기본 바운스 이동 속도
  public float defineSmoothSpeed = 0.4f;    // 릴의 기본 부드러운 이동 속도 지정
  public float defineEventBounceSpeed = 2f;    // 릴의 기본 바운스 이동 속도
  public float defineEventSmoothSpeed = 2f;    // 릴의 기본 부드러운 이동 속도 지정

  /// <summary>
  /// The two flags form four states: only bRolling accelerates, both set decelerates and lands the
  /// results, only bEndRolling runs the final alignment, and neither means idle.
  /// </summary>
  bool  bRolling = false;                   // 릴이 회전중인지 여부
  bool  bEndRolling = false;                // 릴이 멈추는 구간인지 여부

  private float maxSpeed;                   // 명시적으로 지정된 최대 가속도 지정
  private float minSpeed;                   // 명시적으로 지정된 최소 속도 지정
  /// <summary>
  /// Distance every tile moves down in one frame.
  /// </summary>
  private float currentSpeed;               // 현재 회전 속도
  private float intervalSpeed;              // 가속도 간격을 지정
  private bool  isEventSpeed = false;

  /// <summary>
  /// Distance scrolled since the last tile was recycled; each recycle reduces it modulo
  /// intervalTile.
  /// </summary>
  private float vValue = 0;                 // 증가되는 가속의 가산 값
  private int reelNum = 0;                  // 릴이 몇번 릴인지 지정
  /// <summary>
  /// Countdown of result indices passed to GetTileIndex once a stopping reel is at minimum speed;
  /// going below zero ends the deceleration phase.
  /// </summary>
  private int lastTile = -1;                // 릴이 회전중에 마지막 가속 상황
  /// <summary>
  /// Counts the extra recycles of the alignment phase up to centerLine, so its start value set in
  /// StopRolling shifts where the reel comes to rest.
  /// </summary>
  private int currentCenter;                // 상태에 따른 이벤트 타일 이동 위치
  private int centerLine = 1;               // 이미자의 재배치를 위한 센터
  /// <summary>
  /// SetSlotController derives both topTileNum and centerLine from the tile count; SetCenterLine
  /// can later override centerLine.
  /// </summary>
  private int topTileNum;                   // 릴에서 최상단부의 타일 인덱스
  public int[,] resultVals = new int[5, 10];// 결과 인덱스 값
  public float intervalTile = 168;          // 타일과 타일간의 간격
  /// <summary>
  /// endMotionInterval after scaling: tiles come to rest this far below their slots, and the
  /// closing tween covers the gap.
  /// </summary>
  private float endingInterval = 50;
  public float endMotionInterval = 50;
  private float modifyPixelPerMeterValue = 0;// 픽셀 밀리미터 값 보정 수치
  // === 타일 관리
  private List<TileController> listTiles = new List<TileController>();
  /// <summary>
  /// Keyed by starting y, so Values runs from the lowest slot to the top slot at Values[Count - 1];
  /// SortedList.Add throws on a duplicate key, so every tile must start at a distinct y.
  /// </summary>
  private SortedList<float, Vector2> listPos = new SortedList<float, Vector2>();
  public Define.UIRule.ENDSPIN_TYPE endSpinType = Define.UIRule.ENDSPIN_TYPE.SMOOTH;
  // === Slot 정보
  private SlotController slotCont;
  
  /// <summary>
  /// False from StartRolling until the stop tween reports the reel as landed.
  /// </summary>
  public bool bReelStop = true;
  public bool bWildStop = true;

  public GameObject prefabEventEffect = null;
  private List<GameObject> listEventEffect = new List<GameObject>();

  /// <summary>
  /// 0 means no shift; SetWildLine picks 1 to 4, and StopRolling and StartAnimation map these
  /// values to the same offsets.
  /// </summary>
  public int wildLineType = 0;  
  public int wildType = 0;      
  AUDIO_ID stopAudioId = AUDIO_ID.LEVELUP;
  
  void Start()
  {
    // Replaces any value set in the inspector; AddEventEffect instantiates this prefab.
    prefabEventEffect = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/Effects/Effect_EventMatching_Symbol", "Effect_EventMatching_Symbol", "InGame_Common");
    if (prefabEventEffect == null)
    {
      Debug.LogWarning("hahahahahah=-=-=-=-=-");
    }
  }
  
  /// <summary>
  /// Frame Update Call
  /// </summary>
  void Update()
  {
    if (bRolling)
    {
      UpdateRollingProcess();
    }
    else if (bEndRolling)
    {
      UpdateEndRollingProcess();
    }
  }

  /// <summary>
  /// 타일 회전 처리 과정
  /// </summary>
  private void UpdateRollingProcess()
  {
    Vector3 pos = Vector3.zero;

    // Rotation
    {
      // Speeds up by intervalSpeed each frame and clamps once it reaches maxSpeed; with a scale
      // factor of 1, speed goes from 20 to 50 in 30 frames.
      if (!bEndRolling)
      {
        if (currentSpeed < maxSpeed)
        {
          currentSpeed += intervalSpeed;
        }
        else
        {
          currentSpeed = maxSpeed;
        }
      }
      else
      {
        // Slows by intervalSpeed each frame. Once the speed is clamped to minSpeed and lastTile
        // has gone negative, bRolling clears while bEndRolling stays set, so on the next frame
        // Update switches to UpdateEndRollingProcess.
        if (currentSpeed > minSpeed)
        {
          currentSpeed -= intervalSpeed;
        }
        else
        {
          currentSpeed = minSpeed;
          if (lastTile < 0)
          {
            bRolling = false;
            return;
          }
        }
      }
      pos = Vector3.down * currentSpeed;

      // 타일 분포위치 결쟁 검사
      if (this.vValue > intervalTile)
      {
        // The remainder keeps the recycled tile in step with the others: intervalTile 168 and
        // vValue 170 leave 2, so the lowest tile is placed 2 units below the top slot.
        this.vValue = this.vValue % intervalTile;
        listTiles[0].transform.localPosition = (Vector3)listPos.Values[listPos.Count - 1] + Vector3.down * this.vValue;
        // int.MaxValue is passed unless the reel is stopping at minimum speed; then the
        // post-decrement passes lastTile before lowering it, so a StopRolling countdown sends 5,
        // 4, 3, 2, 1, 0 on six recycles.
        int lastIndex = int.MaxValue;
        // min
        if ((currentSpeed == minSpeed) && bEndRolling)
        {
          lastIndex = lastTile--;
        }
        // With wildType above 1, a tile recycled above a wild in either of the two top tiles gets
        // symbol 0, the same filler SetInitSymbol writes above wilds.
        if(wildType >1)
        { 
          if (listTiles[listTiles.Count - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID || listTiles[listTiles.Count - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
          {
            listTiles[0].SetSymbol(0);
          }
          else
            listTiles[0].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, lastIndex, false));
        }
        else
          listTiles[0].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, lastIndex, false));
        // Sequence 갱신
        listTiles.Add(listTiles[0]);
        // Moving the recycled tile to the end keeps listTiles ordered bottom to top, matching the
        // ascending listPos.Values.
        listTiles.RemoveAt(0);
      }
      // vValue grows after the check, so a recycle happens on the frame after the threshold is
      // crossed.
      vValue += currentSpeed;

      // 타일 이동
      foreach (TileController tileCont in listTiles)
      {
        tileCont.transform.localPosition += pos;
      }
    }
  }

  /// <summary>
  /// 타일 회전 종료 과정
  /// </summary>
  private void UpdateEndRollingProcess()
  {
    Vector3 pos = Vector3.zero;

    // Rotation
    {
      // In this phase currentSpeed stays at the value it had when deceleration ended.
      pos = Vector3.down * currentSpeed;

      // 타일 분포위치 결쟁 검사
      if (this.vValue > intervalTile + endingInterval)
      {
        // The threshold here is endingInterval higher than in the rolling phase, so tiles
        // overshoot by that amount before each recycle.
        this.vValue = this.vValue % intervalTile;
        // On the final recycle, the new top tile goes exactly endingInterval below the top slot
        // instead of using the remainder, so the whole reel ends evenly offset.
        if (currentCenter == centerLine)
        {
          listTiles[0].transform.localPosition = (Vector3)listPos.Values[listPos.Count - 1] + Vector3.down * (endingInterval);
        }
        else
        {
          listTiles[0].transform.localPosition = (Vector3)listPos.Values[listPos.Count - 1] + Vector3.down * this.vValue;
        }
        listTiles[0].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, true));
        // Sequence 갱신
        listTiles.Add(listTiles[0]);
        listTiles.RemoveAt(0);

        // Example: with centerLine 1 and currentCenter 0, two more recycles happen; the first
        // raises currentCenter to 1 and the second finishes. wildLineType 1 starts at -1 and adds
        // one more recycle.
        if (this.currentCenter == centerLine)
        {
          // Every tile but the last one, which was just placed, snaps to its slot minus
          // endingInterval, so BounceAnimation starts from a uniform offset.
          for (int i = 0; i < listPos.Count - 1; ++i)
          {
            listTiles[i].transform.localPosition = (Vector3)listPos.Values[i] + Vector3.down * (endingInterval);
          }
          bEndRolling = false;
          EndingRollAnimation();
          return;
        }
        this.currentCenter++;
      }
      vValue += currentSpeed;

      // 타일 이동
      foreach (TileController tileCont in listTiles)
      {
        tileCont.transform.localPosition += pos;
      }
    }
  }
  /// <summary>
  /// 관리를 위한 다음 릴안에 타일을 추가
  /// </summary>
  /// <param name="tileCont">타일의 컨트롤</param>
  public void AddTile(TileController tileCont)
  {
    // BounceAnimation sends listTiles[i] to the i-th lowest slot, so tiles added in any order
    // other than bottom to top are rearranged at the first stop.
    listTiles.Add(tileCont);
    listPos.Add(tileCont.transform.localPosition.y, tileCont.transform.localPosition);
  }
  /// <summary>
  /// 릴을 회전시킴
  /// </summary>
  public void StartRolling()
  {
    // Ignored while any phase is running, so a second start cannot reset the speed in the middle
    // of a spin.
    if (this.bRolling || this.bEndRolling)
      return;

    /* Set to Reel Speed */
    SetSpeedAll();
    stopAudioId = AUDIO_ID.LEVELUP;

    bRolling = true;
    // A spin begins at the start minimum speed and accelerates from there.
    this.currentSpeed = this.minSpeed;
    bReelStop = false;
    wildLineType = 0;
  }
  /// <summary>
  /// 릴을 정지
  /// </summary>
  public void StopRolling()
  {
    // bRolling stays set so deceleration runs in UpdateRollingProcess; lastTile 5 feeds six result
    // indices.
    bRolling = true;
    bEndRolling = true;
    SetSpeedAll(true);
    lastTile = 5;
    // Uses the same mapping as StartAnimation's offset; a lower start value means more alignment
    // recycles before the reel rests.
    switch(wildLineType)
    {
      case 0:
        currentCenter = 0;
        break;
      case 1:
        currentCenter = -1;
        break;
      case 2:
        currentCenter = -2;
        break;
      case 3:
        currentCenter = 1;
        break;
      case 4:
        currentCenter = 2;
        break;
      default:
        currentCenter = 0;
        break;
    }
  }

  public void StopSlowRolling()
  {
    bRolling = true;
    bEndRolling = true;
    SetSpeedAll(true);
    // The event minimum is set after SetSpeedAll because that call resets both minSpeed and
    // isEventSpeed; lastTile 2 feeds three result indices.
    minSpeed = defineEventMinSpeed * modifyPixelPerMeterValue;
    isEventSpeed = true;
    this.lastTile = 2;
    this.currentCenter = 0;
  }
  public void StopFastRolling( AUDIO_ID audioId )
  {
    bRolling = true;
    bEndRolling = true;
    SetSpeedAll(true);
    // Holds a high minimum of 140 scaled units, and with lastTile 80 recycles 81 tiles at that
    // speed before alignment; the given audio id plays when the reel lands.
    minSpeed = 140 * modifyPixelPerMeterValue;
    isEventSpeed = true;
    stopAudioId = audioId;
    this.lastTile = 80; //7개 넣고, 액션 5개
    this.currentCenter = 0;
  }

  /// <summary>
  /// Returns the lowest slot whose y plus 50 scaled units is at least p, or 0 above every slot;
  /// with slots -168, 0, 168 and factor 1, p = 30 gives 0.
  /// </summary>
  public float GetTargetPosY(float p)
  {
    foreach (Vector2 tilePos in listPos.Values)
    {
      if (p <= tilePos.y + 50 * modifyPixelPerMeterValue )
      {
        return tilePos.y;
      }
    }
    return 0;
  }

  /// <summary>
  /// 릴의 상태
  /// </summary>
  public bool IsRolling()
  {
    if (bRolling || bEndRolling)
    {
      return true;
    }
    return false;
  }
  /// <summary>
  /// True when idle or in the deceleration and alignment phases; false only while accelerating.
  /// </summary>
  public bool IsEndRolling()
  {
    if (!bRolling)
    {
      return true;
    }
    return bEndRolling;
  }

  /// <summary>
  /// 결과 값을 설정
  /// </summary>
  /// <param name="values">결과 인덱스 값</param>
  public void SetLastValue(int[,] values)
  {
    this.resultVals = values;
  }
  /// <summary>
  /// 이 컨트롤이 몇번 릴인지 설정
  /// </summary>
  /// <param name="num">릴 번호</param>
  public void SetReelNum(int num)
  {
    this.reelNum = num;
  }
  public int GetReelNum()
  {
    return reelNum;
  }
  public void SetCenterLine(int value)
  {
    centerLine = value;
  }

  /// <summary>
  /// 종료되는 릴을 애니매이션 효과를 연출
  /// </summary>
  void EndingRollAnimation()
  {
    StartCoroutine(BounceAnimation());
  }
  /// <summary>
  /// 바운스 효과를 연출
  /// </summary>
  IEnumerator BounceAnimation()
  {
    // Reels 0 to 3 report stopped as soon as the tween starts, while reel 4 waits out the tween
    // time and also ends the spin sound.
    if (this.reelNum < 4)
      bReelStop = true;

    if (isEventSpeed) {
      AudioCommonManager.Inst.PlayAudio(stopAudioId, false, false);
    } else {
      GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.REEL_STOP);
    }

    if (this.reelNum == 4) {
      if (isEventSpeed) {
        AudioCommonManager.Inst.StopAudio(AUDIO_ID.EVENTSYMBOL_SPIN);
      } else {
        GameBehaviour.Trigger("OnStopAudio", AUDIO_TYPE.REEL_SPIN);
      }
    }

    Hashtable hash = new Hashtable();
    hash.Add("islocal", true);
    hash.Add("position", Vector3.zero);
    float time = 0;
    // If endSpinType matches neither case, time stays 0 and no easetype or time is added.
    switch (endSpinType)
    {
      case Define.UIRule.ENDSPIN_TYPE.BOUNCE:
        hash.Add("easetype", iTween.EaseType.easeOutElastic);  // OutElastic
        if(isEventSpeed)
          time = defineEventBounceSpeed;
        else
          time = defineBounceSpeed;

        hash.Add("time", time);
        break;
      case Define.UIRule.ENDSPIN_TYPE.SMOOTH:
        if(isEventSpeed)
          time = defineEventSmoothSpeed;
        else
          time = defineSmoothSpeed;

        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("time", time);
        break;
    }

    // Each tile tweens from its endingInterval offset back up to its own slot.
    for (int i = 0; i < listPos.Count; ++i)
    {
      hash["position"] = (Vector3)listPos.Values[i];
      iTween.MoveTo(listTiles[i].gameObject, hash);
    }

    yield return new WaitForSeconds(time);
    bReelStop = true;

  }
  /// <summary>
  /// Moves the whole reel object instead of its tiles: down to y -100 at a speed derived from
  /// currentSpeed, then after half a second an elastic return to y 0 over one second.
  /// </summary>
  IEnumerator BounceAnimation2()
  {
    Hashtable hash = new Hashtable();
    hash.Add("islocal", true);
    Vector3 pos = this.transform.localPosition;

    pos.y = -100;

    hash.Add("position", pos);
    hash.Add("speed", currentSpeed * 1000);
    Debug.Log("currentSpeed " + currentSpeed);
    hash.Add("easetype", iTween.EaseType.linear);
    iTween.MoveTo(this.gameObject, hash);

    yield return new WaitForSeconds(0.5f);

    // 내려 올 때 조금 튀게 해주는 마무리
    Hashtable hashBounce = new Hashtable();

    pos.y = 0;

    hashBounce.Add("islocal", true);
    hashBounce.Add("position", pos);
    hashBounce.Add("easetype", iTween.EaseType.easeOutElastic);
    hashBounce.Add("time", 1f);
    iTween.MoveTo(this.gameObject, hashBounce);


    yield return new WaitForSeconds(1);
  }

  /// <summary>
  /// 슬롯 컨트롤러를 지정
  /// </summary>
  /// <param name="slotController">슬롯 컨트롤러</param>
  public void SetSlotController(SlotController slotController)
  {
    // Example: 7 tiles give topTileNum 4 and centerLine 1, and 9 tiles give 5 and 2. This must run
    // after every AddTile call and before StartRolling or any Stop call, since SetSpeedAll reads
    // slotCont.
    topTileNum = (listTiles.Count - 1) / 2 + 1;
    centerLine = (listTiles.Count - 5) / 2;
    slotCont = slotController;
    SetSpeedAll();
  }

  /// <summary>
  /// 일반적인 릴의 초당 회전 속도를 지정하거나 초기화 한다.
  /// </summary>
  public void SetSpeedAll(bool bStop = false)
  {
    // Resetting isEventSpeed here is why the event stop methods set their own values after calling
    // this.
    isEventSpeed = false;
    // With pixelPerMeter 100 the factor is 0.01, giving maxSpeed 0.5, start minimum 0.2, step 0.01
    // and endingInterval 0.5.
    modifyPixelPerMeterValue = 1 / slotCont.pixelPerMeter;
    maxSpeed = defineMaxSpeed * modifyPixelPerMeterValue;
    if(!bStop)
      minSpeed = defineStartMinSpeed * modifyPixelPerMeterValue;
    else
      minSpeed = defineStopMinSpeed * modifyPixelPerMeterValue;


    intervalSpeed = defineIntervalSpeed * modifyPixelPerMeterValue;

    endingInterval = endMotionInterval * modifyPixelPerMeterValue;    
  }

  /// <summary>
  /// Animation을 시작함.
  /// </summary>
  public void StartAnimation(int payline)
  {
    // Example: 7 tiles and payline 1 give index 3; wildLineType 3 moves it to 4.
    int index = topTileNum - payline;
    int offset = 0;
    switch (wildLineType)
    {
      case 0:
        offset = 0;
        break;
      case 1:
        offset = -1;
        break;
      case 2:
        offset = -2;
        break;
      case 3:
        offset = 1;
        break;
      case 4:
        offset = 2;
        break;
      default:
        offset = 0;
        break;
    }

    index += offset;

    // Walks toward lower indices past symbol 0 tiles, wrapping from 0 to the last tile, so a
    // filler tile above a wild resolves to the wild below it.
    while (listTiles[index].GetSymbolId() == 0)
    {
      index--;
      if (index < 0)
        index = listTiles.Count -1;
    }

    listTiles[index].StartAnimation();
  }

  /// <summary>
  /// Animation을 종료함.
  /// </summary>
  public void StopAnimation()
  {    
    // Effect animation도 on되어있을지 모르니까 종료시켜준다.
    foreach ( TileController tileCont in listTiles )
    {
      tileCont.StopAnimation();
    }
    foreach (GameObject eventEffect in listEventEffect)
    {
      // These are the effects AddEventEffect created.
      Destroy(eventEffect);
    }
    listEventEffect.Clear();
  }

  /// <summary>
  /// 로비로 돌아가기
  /// </summary>
  public void StopRollingByExit()
  {
    // Clears both flags at once, so tiles stop where they are with no alignment or bounce, and
    // bReelStop keeps its current value.
    bRolling = false;
    bEndRolling = false;
  }

  public void ShowEventIconsEffect()
  {
    this.ClearEventIconsEffect();
    List<int> eventList = Main.GetInstance().slotManager.GetEventListInLine(reelNum);
    foreach(int i in eventList)
    {
      // Event slot i maps to tile centerLine + 3 - i, as in GetPosition; with centerLine 1, slot 1
      // is tile 3 and slot 3 is tile 1.
      listTiles[centerLine + 3 - i].StartAnimation();
      AddEventEffect(listTiles[centerLine + 3 - i].transform);
    }

  }
  public void ClearEventIconsEffect()
  {
    StopAnimation();
  }

  private void AddEventEffect(Transform trans)
  {
    GameObject eventEffect = Instantiate(prefabEventEffect) as GameObject;
    eventEffect.name = "eventEffect";
    eventEffect.SetActive(true);

    // Parenting to the tile makes the effect move with it; the list entry lets StopAnimation
    // destroy it.
    eventEffect.transform.parent = trans;
    eventEffect.transform.localPosition = Vector3.zero;
    eventEffect.transform.localScale = Vector3.one;

    listEventEffect.Add(eventEffect);
  }
  public Vector3 GetPosition(int viewID)
  {
    return listTiles[centerLine + 3 - viewID].transform.position;
    
  }

  public void SetWildLine()
  {
    // The integer Random.Range excludes its maximum, so the type is 1 to 4; StartRolling sets it
    // back to 0.
    int type = UnityEngine.Random.Range(1, 5);
    wildLineType = type;
    Debug.Log((Define.UIRule.WILD3XMOVE_TYPE)wildLineType);
  }

  public void PlayWildAni()
  {
    if (wildLineType == 0)
    {
      bWildStop = true;
      return;
    }
    else
      bWildStop = false;

    StartCoroutine(PlayWildAnimation());
  }
  
  IEnumerator PlayWildAnimation()
  {
    // If the arrow prefab is missing, only a warning is logged and the tile shift still runs.
    GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/Effects/MovingArrow", "MovingArrow", "InGame_Common");
    GameObject arrow = null;
    if (prefab != null)
    {
      arrow = Instantiate(prefab) as GameObject;
      if (arrow)
      {
        Util.InitGameObject(arrow.transform, this.transform);  /* Set to Object Postion */
        arrow.transform.localPosition = new Vector3(0, 0, 1);

        switch (wildLineType)
        {
          case 3:
          case 4:
            // Types 3 and 4 shift tiles downward, so the arrow is mirrored vertically.
            arrow.transform.localScale = new Vector3(1, -1, 1);
            break;
          default:
            break;
        }
      }
    }
    else
    {
      Debug.LogWarning("Moving Arrow Error!");
    }

    Hashtable hash = new Hashtable();
    hash.Add("islocal", true);
    hash.Add("position", Vector3.zero);
    float time = 0;
    if (isEventSpeed)
      time = defineEventSmoothSpeed;
    else
      time = defineSmoothSpeed;

    hash.Add("easetype", iTween.EaseType.linear);
    hash.Add("time", time);

    int sign = 1;
    if(wildLineType == 3 || wildLineType == 4)
    {
      sign = -1;
    }

    int times = 1;
    if(wildLineType == 4 || wildLineType == 2)
    {
      times = 2;
    }
  
    // Offsets are measured from the slots: type 4 with slot interval 168 and factor 1 moves tiles
    // to 168 and then 336 below, each step after waiting twice the tween time plus 0.1 seconds.
    float dist = slotCont.intervalTile * modifyPixelPerMeterValue * sign;

    for (int j = 0; j < times; j++)
    {
      yield return new WaitForSeconds(time * 2 + 0.1f);
      float distTimes = dist * (j + 1);
      for (int i = 0; i < listPos.Count; ++i)
      {
        hash["position"] =  (Vector3)listPos.Values[i] + Vector3.up * distTimes;
        iTween.MoveTo(listTiles[i].gameObject, hash);
      }
    }

    if (arrow)
      Destroy(arrow);

    yield return new WaitForSeconds(time + 0.1f);
    // Set only after the last tween time plus 0.1 seconds has passed.
    bWildStop = true;
  }

  /// <summary>
  /// SlotId 로부터 각 릴의 첫 심볼을 지정, Third and upper reel's first tile is Random
  /// </summary>
  public void SetInitSymbol(int slotId, int nWildType)
  {
    // The row holds 15 values, five per row, so reelNum, reelNum + 5 and reelNum + 10 pick this
    // reel's column in rows one to three; reelNum must be 0 to 4.
    DB_LineSetting db = ISingleton<DBManager>.Inst.GetTable("line_setting").Mapping<DB_LineSetting>(slotId);
    
    List<int> lineSlots = new List<int>();
    lineSlots.Add(db.line1); 
    lineSlots.Add(db.line2);
    lineSlots.Add(db.line3); 
    lineSlots.Add(db.line4);
    lineSlots.Add(db.line5);
    lineSlots.Add(db.line6);
    lineSlots.Add(db.line7); 
    lineSlots.Add(db.line8);
    lineSlots.Add(db.line9);
    lineSlots.Add(db.line10);
    lineSlots.Add(db.line11);
    lineSlots.Add(db.line12); 
    lineSlots.Add(db.line13);
    lineSlots.Add(db.line14);
    lineSlots.Add(db.line15);

    //5개 씩 3개 ... 
    int topsymbolcount = listTiles.Count;
    wildType = nWildType;
    // Example: with 7 tiles, tiles 4, 3 and 2 take the column's first, second and third values.
    // When wildType is at least 2, tiles 0 and 1 take GetTileIndex with 4 and 3, and tiles 5 and 6
    // get the filler check or a random symbol.
    int topones = topTileNum;
    int secones = topTileNum - 1;
    int thirdones = topTileNum - 2;
    int fourones = topTileNum - 3;
    int fiveones = topTileNum - 4;
    int topvalue = lineSlots[reelNum];
    int secvalue = lineSlots[reelNum + 5];
    int thirdvalue = lineSlots[reelNum + 10];
    // Tiles fill from the lowest index up, so each wild check reads the two tiles below that are
    // already set.
    for (int i = 0; i < topsymbolcount; ++i)
    {
      if (i == topones)
      {
        if (wildType > 1)
        {
          if (listTiles[i - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID || listTiles[i - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
          {
            listTiles[i].SetSymbol(0);
            continue;
          }
        }
        listTiles[i].SetSymbol(topvalue);

      }
      else if (i == secones)
      {
        if (wildType > 1)
        {
          if (listTiles[i - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID || listTiles[i - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
          {
            listTiles[i].SetSymbol(0);
            continue;
          }
        }
        listTiles[i].SetSymbol(secvalue);
      }
      else if (i == thirdones)
      {
        
        if (wildType > 1)
        {
          if (listTiles[i - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID || listTiles[i - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
          {
            listTiles[i].SetSymbol(0);
            continue;
          }
        }
        listTiles[i].SetSymbol(thirdvalue);
      }      
      else if ((topsymbolcount > 7 && i == 0) || wildType < 2)
      {
        // With wildType below 2, every tile outside the three line slots is random; with more than
        // 7 tiles, tile 0 is random instead of taking a fixed index.
        listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
      }
      else if (i == fiveones)
      {
        listTiles[i].SetSymbol((int)Main.Inst.slotManager.GetTileIndex(reelNum, 4, false));
      }
      else if (i == fourones)
      {
        listTiles[i].SetSymbol((int)Main.Inst.slotManager.GetTileIndex(reelNum, 3, false));
      }
      else if (i == 1)
      {
        // Tile 1 has only one tile below it to check for a wild.
        if (listTiles[0].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
        {
          listTiles[i].SetSymbol(0);
        }
        else
        {
          listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
        }
      }
      else if (listTiles[i - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID ||
          listTiles[i - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
      {
        listTiles[i].SetSymbol(0);
      }
      else
      {
        listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
      }        
    }
  }

  /// <summary>
  /// Type으로부터 각 릴의 첫 심볼을 지정, Third and upper reel's first tile is Random
  /// </summary>
  public void SetInitSymbol( int nWildType)
  {
    //5개 씩 3개 ... 
    int symbolcount = listTiles.Count;
    wildType = nWildType;
    for (int i = 0; i < symbolcount; ++i)
    {
      // Uses the same filler rule as the other overload, but with no line setting, so tile 0 and
      // every tile when wildType is below 2 get a random symbol.
      if (i == 0 || wildType < 2)
      {
        listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
      }
      else if (i == 1)
      {
        if (listTiles[0].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
        {
          listTiles[i].SetSymbol(0);
        }
        else
        {
          listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
        }
      }
      else if (listTiles[i - 1].GetSymbolId() == Main.Inst.slotManager.wildSymbolID ||
          listTiles[i - 2].GetSymbolId() == Main.Inst.slotManager.wildSymbolID)
      {
        listTiles[i].SetSymbol(0);
      }
      else
      {
        listTiles[i].SetSymbol((int)Main.GetInstance().slotManager.GetTileIndex(reelNum, int.MaxValue, false));
      }
    }
  }
}
