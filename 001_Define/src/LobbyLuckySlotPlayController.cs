/*
 * Animates a three-reel lucky-slot display and stops it on a chosen result. Start waits 0.35 s,
 * reads the chip and free-spin reward amounts, then builds six items per reel from lineTypes.
 * Update moves every reel that is not Idle downward each frame and wraps items that fall too low
 * back to the top. PlaySpin puts all reels into Play. StopSpin records the winning type and, once
 * at least 2.5 s have passed since the spin began, puts reel 0 into Stop. Each reel halts on an
 * item of that type and passes Stop to the next reel; the last reel ends the rolling sound and
 * runs the callback 1.5 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class LobbyLuckySlotPlayController : MonoBehaviour
{
    /// <summary>
    /// Items sit 250 units apart, so six of them span 1500 units, which is the amount UpdateLine
    /// adds when an item wraps.
    /// </summary>
    const int itemNum4Line = 6;
    const float height = 660.0f;

    public enum Type
    {
        FreeSpin,
        Item,
        Chip,
    }

    public enum Status
    {
        Idle,
        Play,
        Stop,
    }

    Type winType;
    public float speed = 2000.0f;

	/// <summary>
	/// Item types per reel in index order. Each row repeats the three types twice and is shifted by
	/// one place from the reel before, so every reel holds exactly two items of each type.
	/// </summary>
	Type[][] lineTypes = new Type[][]{
		new Type[]{
			Type.Chip,Type.Item,Type.FreeSpin,
			Type.Chip,Type.Item,Type.FreeSpin,
		},
		new Type[]{
			Type.Item,Type.FreeSpin,Type.Chip,
			Type.Item,Type.FreeSpin,Type.Chip,
		},
		new Type[]{
			Type.FreeSpin,Type.Chip,Type.Item,
			Type.FreeSpin,Type.Chip,Type.Item,
		},
	};

    /// <summary>
    /// _BuildItem indexes this by type: 0 is Chip, 1 is Item, 2 is FreeSpin. slotPanel holds one
    /// parent object per reel.
    /// </summary>
    public GameObject[] prefabItem = new GameObject[3];
    public GameObject[] slotPanel = new GameObject[3];

    System.Action callbackFinished;
    /// <summary>
    /// These stay null until Start creates them, which is why OnEnable checks slotLine[0].
    /// </summary>
    SlotLine[] slotLine = new SlotLine[3];
    class SlotItem
    {
        public float y;
        public Type type;
        public Transform transform;
    }

    class SlotLine
    {
        public Status currentStatus;
        public SlotItem[] slotItem = new SlotItem[itemNum4Line];

        public SlotLine()
        {
            for (int i = 0 ; i < slotItem.Length ; ++i)
            {
                slotItem[i] = new SlotItem();
            }
            Reset();
        }

        public void Reset()
        {
            for (int i = 0 ; i < slotItem.Length ; ++i)
            {
                // Gives starting heights of -250, 0, 250, 500, 750 and 1000.
                slotItem[i].y = (i * 250) - 250;
            }
        }
    }

    /// <summary>
    /// Chooses a prefab from the type at lineTypes[line][idx], instantiates it under that reel's
    /// panel, and writes the reward amount into its label. This reads rewardChip and
    /// rewardFreeSpin, so it must run after Start has loaded them.
    /// </summary>
    void _BuildItem(int line, int idx, ref SlotItem item)
    {
        GameObject prefab=null;
        Type type = lineTypes[line][idx];
        if (type == Type.Chip)
        {
            prefab = prefabItem[0];
        }
        else if (type == Type.Item)
        {
            prefab = prefabItem[1];
        }
        else
        {
            prefab = prefabItem[2];
        }

        GameObject go = null;
        go = Util.Instantiate(prefab, slotPanel[line]);
        go.SetActive(true);

        item.type = type;
        item.transform = go.transform;

        if (type == Type.Chip)
        {
            go.transform.FindChild("LabelChip").gameObject.GetComponent<UILabel>().text = Define.UIRule.TransValueToString.ToMoney(rewardChip);
        }
        else if (type == Type.FreeSpin)
        {
            go.transform.FindChild("LabelCount").gameObject.GetComponent<UILabel>().text = rewardFreeSpin.ToString();
        }

        _UpdatePosition(item);
    }

    float startPlayTime;
    public void PlaySpin()
    {
        // Reel 2 is the last to return to Idle, so a new spin is ignored until the previous one
        // has fully stopped.
        if (slotLine[2].currentStatus != Status.Idle)
        {
            return;
        }

        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_ROLLING, true, false);

        // StopSpin measures the minimum spin time from this moment.
        startPlayTime = Time.realtimeSinceStartup;

        for (int i = 0 ; i < 3 ; ++i)
        {
            slotLine[i].currentStatus = Status.Play;
        }
    }

    public void StopSpin(Type winType, System.Action callback)
    {
        this.winType = winType;

        this.callbackFinished = callback;
        // Enforces at least 2.5 s of spinning. If the stop arrives 1 s after PlaySpin, delay is
        // 1.5 s. If it arrives after 3 s, delay is 0.
        float delay = Mathf.Max(0, 2.5f - (Time.realtimeSinceStartup - startPlayTime));

        Util.DelayAction(this, delay, () =>
        {
            // Only reel 0 is told to stop here. UpdateLine passes Stop on to reels 1 and 2 in
            // turn.
            slotLine[0].currentStatus = Status.Stop;
        });
    }

    bool isStarted;
    int rewardFreeSpin;
    int rewardChip;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.35f);

        rewardFreeSpin = ISingleton<ConfigTable>.Inst.Get("careslot_freespin");
        rewardChip = ISingleton<DBManager>.Inst.GetTable("care").Get<int>(100,"chip1");

        //item 생성
        slotLine[0] = new SlotLine();
        slotLine[1] = new SlotLine();
        slotLine[2] = new SlotLine();
        for (int i = 0 ; i < 3 ; ++i)
        {
            for (int k = 0 ; k < itemNum4Line ; ++k)
            {
                _BuildItem(i, k, ref slotLine[i].slotItem[k]);
            }
        }

        // Update does nothing until the reels exist.
        isStarted=true;
    }

    void OnEnable()
    {
        if(slotLine[0]!=null)
        {
            for (int i = 0 ; i < 3 ; ++i)
            {
                // Re-enabling puts every item back at its starting height, so the reels restart
                // from a fixed layout.
                slotLine[i].Reset();
                for (int k = 0 ; k < itemNum4Line ; ++k)
                {
                    _UpdatePosition(slotLine[i].slotItem[k]);
                }
            }
        }
    }

    void Update()
    {
        if(!isStarted)
        {
            return;
        }

        // speed is in units per second. At 2000 and 60 fps, each reel moves about 33 units per
        // frame.
        UpdateLine(0, Time.deltaTime * speed);
        UpdateLine(1, Time.deltaTime * speed);
        UpdateLine(2, Time.deltaTime * speed);
    }

    /// <summary>
    /// deltatime here is a distance already multiplied by speed, not a time.
    /// </summary>
    void UpdateLine(int idx, float deltatime)
    {
        bool isNeedStop;
        float minValue = -500;
        float stopValue = -20;
        float offsetY = 0.0f;

        SlotLine slotLine = this.slotLine[idx];
        if(slotLine.currentStatus == Status.Idle)
        {
            return;
        }

        bool isShowWin = false;
        for (int i = 0 ; i < itemNum4Line ; ++i)
        {
            isNeedStop = false;

            // Records that a winning-type item was still above the stop line before this frame's
            // move. The check below then detects the frame on which it crosses the line.
            if(slotLine.currentStatus == Status.Stop && slotLine.slotItem[i].type == winType)
            {
                if(slotLine.slotItem[i].y > stopValue)
                {
                    isNeedStop = true;
                }
            }

            slotLine.slotItem[i].y -= deltatime;

            //over
            if (slotLine.slotItem[i].y <= minValue)
            {
                // Example: an item at -510 moves to 990, which puts it back above the top item.
                slotLine.slotItem[i].y += 1500;
            }

            //정지
            if (slotLine.currentStatus == Status.Stop && slotLine.slotItem[i].type == winType)
            {
                if (isNeedStop && slotLine.slotItem[i].y <= stopValue)
                {
                    isNeedStop = false;
                    isShowWin = true;
                    // Example: an item at -10 that moves 33 lands at -43, so offsetY becomes 43.
                    // The relative tween then shifts the reel by that amount so the item rests at
                    // 0.
                    offsetY = -slotLine.slotItem[i].y;  //0 옵셋

                    // Idle makes later frames skip this reel. Items after this one in the loop
                    // still move during the current frame.
                    slotLine.currentStatus = Status.Idle;

                    if (idx < 2)
                    {
                        this.slotLine[idx+1].currentStatus = Status.Stop;
                    }
                }
            }

            _UpdatePosition(slotLine.slotItem[i]);
        }

        if (isShowWin)
        {
            if (idx == 0)
            {
                AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_STOP1, false, false);
            }
            else if (idx == 1)
            {
                AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_STOP2, false, false);
            }
            else
            {
                AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LUCKYSLOT_STOP3, false, false);
            }

            _MoveIdlePosition(slotLine, offsetY);
            if (callbackFinished != null)
            {
                // Only the last reel plays the ending, so the callback runs once per spin.
                if (idx == 2)
                {
                    AudioCommonManager.Inst.StopAudio(AUDIO_ID.LUCKYSLOT_ROLLING);

                    Util.DelayAction(this, 1.5f, callbackFinished);
                }
            }
        }
    }

    void _UpdatePosition(SlotItem item)
    {
        item.transform.localPosition = new Vector3(0, item.y, 0);
    }

    void _MoveIdlePosition(SlotLine slotLine, float offsetY)
    {
        int length = slotLine.slotItem.Length;
        for(int i=0;i<length;i++)
        {
            // The true flag makes the tween relative, so every item shifts by the same offsetY
            // over 0.5 s and the spacing between items is kept.
            TweenParms tp = new TweenParms().Prop("localPosition", new Vector3(0, offsetY, 0), true);
            HOTween.To(slotLine.slotItem[i].transform, 0.5f, tp);
        }
    }
}
