/*
 * Rotates the wheel transform. While IDLE it drifts backward at 10 degrees per second. Play sets
 * up a spin from the current angle to the winning slot's angle after spinCount extra full turns.
 * Each frame, the local x position of an instantiated tween helper interpolates between startAngle
 * and endAngle. When the helper's tween finishes it calls OnComplete, which destroys the helper
 * and reports WinIdx. Angles are held without OffsetAngle; SetAngle adds it and GetAngle removes
 * it at the transform.
 */
using UnityEngine;
using System;

public class RouletteRotator : MonoBehaviour {
	public int ItemNum = 12;
	public int ForceWinIdx = -1;
    public int WinIdx = 0;

    /// <summary>
    /// Offset between transform rotation and slot angles, so slot 0 sits at transform z 15.
    /// </summary>
    private float OffsetAngle = 15.0f;

	private Transform Trans = null;
	private UILabel[] labelSpin = null;

    private float[] angleArray;

    public Status status;
    public float startAngle;
    public float endAngle;
    System.Action<int> callbackComplete;
    System.Action<int> callbackUpdate;

	public enum Status{
		IDLE,
		ROTATE,
		REDUCE_SPEED,
		NEAR_STOP,
		STOP
	}

    public int spinCount = 5;
    public Transform prefabTweenSpinHelper;
    public Transform tweenSpinHelper;

    void Awake()
    {
		Trans = transform;
		labelSpin = new UILabel[ItemNum];
		for(int i = 0; i < ItemNum; i++)
		{
			labelSpin[i] = gameObject.transform.FindChild(string.Format("Slot_{0:00}/LabelScore", i + 1)).GetComponent<UILabel>();
		}

        // Slot i sits at i times 360/ItemNum using integer division; with 12 slots that is 0, 30,
        // ..., 330.
        angleArray = new float[ItemNum];
		for(int i = 0; i < ItemNum; i++)
        {
            angleArray[i] = i * (360 / ItemNum);
        }
    }

	// Update is called once per frame
	void Update () {
		if(status == Status.ROTATE)
		{
            float curAngle = GetCurrentSpinAngle();
            SetAngle(curAngle);

            if(callbackUpdate != null)
            {
                int idx = GetAngle2Idx(ItemNum, curAngle);
                callbackUpdate(idx);
            }
        }
		else if(status == Status.IDLE)
		{
            float newAngle = GetAngle() - Time.deltaTime * 10f;
			SetAngle(newAngle);
		}
	}

    /// <summary>
    /// Adds 360 once to a negative angle before applying the offset, which covers the idle drift
    /// past zero.
    /// </summary>
    void SetAngle(float zAngle)
    {
        if(zAngle < 0)
        {
            zAngle += 360;
        }

        Vector3 angle = new Vector3(0, 0, zAngle + OffsetAngle);
        Trans.eulerAngles = angle;
    }

    float GetAngle()
    {
        return Trans.eulerAngles.z - OffsetAngle;
    }

    public void SetResultAngle()
    {
        SetAngle(getIdx2Angle(ItemNum, WinIdx));
    }

	private void OnComplete()
	{
		Debug.Log("Done");
        status = Status.STOP;
        tweenSpinHelper.gameObject.name = "NoUse";
        Destroy(tweenSpinHelper.gameObject);
        tweenSpinHelper = null;
		if(callbackComplete != null)
		{
			callbackComplete(WinIdx);
		}
    }

	/// <summary>
	/// Returns the slot after the last one whose angle is at or below angle. With 12 slots, 95
	/// gives 4 and 10 gives 1. Negative angles are first raised by whole turns.
	/// </summary>
	private int GetStrictAngle2Idx(int itemNum, float angle)
	{
		int findIdx = 0;

        for (; angle < 0f; angle += 360.0f);

		for(int i = (itemNum - 1) ; i > 0; i--)
		{
			if(angleArray[i] <= angle)
			{
				findIdx = i;
				break;
			}
        }

		return (findIdx + 1) % itemNum;
    }

    /// <summary>
    /// Finds the slot whose sector contains angle; each sector is centered on its slot angle and
    /// reaches halfway to each neighbor, and slot 0 covers both ends. With 12 slots, 20 falls in
    /// [15, 45) and gives 1, and 350 gives 0. Returns -1 with an error log if no sector matches, as
    /// at 360 or above.
    /// </summary>
    private int GetAngle2Idx(int itemNum, float angle)
    {
        int findIdx = -1;

        for (; angle < 0f; angle += 360.0f);

        float a;
        float b;

        for (int i = 0; i < itemNum; i++)
        {
			if (i == 0)
			{
				a = angleArray[itemNum - 1] + ((360f - angleArray[itemNum - 1]) / 2f);
				b = 360;

				if (angle >= a && angle < b)
				{
					findIdx = i;
					break;
				}

				a = angleArray[i];
				b = angleArray[i] + ((angleArray[i+1] - angleArray[i]) / 2f);

                if (angle >= a && angle < b)
                {
                    findIdx = i;
                    break;
                }
            }
            else if(i == itemNum - 1)
            {
                a = angleArray[i] - ((angleArray[i] - angleArray[i - 1]) / 2f);
                b = angleArray[i] + ((360f - angleArray[i]) / 2f);

                if (angle >= a && angle < b)
                {
                    findIdx = i;
                    break;
                }
            }
			else
			{
				a = angleArray[i] - ((angleArray[i] - angleArray[i-1]) / 2f);
				b = angleArray[i] + ((angleArray[i+1] - angleArray[i]) / 2f);

				if (angle >= a && angle < b)
				{
					findIdx = i;
					break;
				}
			}
        }

		if(findIdx == -1)
		{
			Debug.LogError("GetAngle2Idx: " + angle);
			return -1;
		}

        return findIdx;
    }

    private float getIdx2Angle(int itemNum, int idx)
    {
        return angleArray[idx];
    }

    /// <summary>
    /// ForceWinIdx overrides the requested slot. diffAngle is how far to turn backward to reach the
    /// slot, brought into [0, 360). Example: current 100, slot angle 30 and spinCount 5 give a diff
    /// of 70 and endAngle -1770, which equals 30 modulo 360.
    /// </summary>
    public void Play(int winIdx, System.Action<int> _callbackComplete, System.Action<int> _callbackUpdate)
    {
        WinIdx = winIdx;

        if(ForceWinIdx >= 0)
        {
            WinIdx = ForceWinIdx;
        }

        callbackComplete = _callbackComplete;
        callbackUpdate = _callbackUpdate;

        float curAngle = GetAngle();
        float resultAngle = getIdx2Angle(ItemNum, WinIdx);

        float diffAngle = curAngle - resultAngle;

        if (diffAngle < 0)
        {
            diffAngle = diffAngle + 360;
        }

        if (diffAngle >= 360)
        {
            diffAngle = diffAngle - 360;
        }

        startAngle = curAngle;
        endAngle = curAngle - diffAngle - (360 * spinCount);

        tweenSpinHelper = Util.Instantiate(prefabTweenSpinHelper.gameObject, this.gameObject).transform;
        var tweenPositionList = tweenSpinHelper.gameObject.GetComponents<TweenPosition>();
        
        TweenPosition firstTweenPos;
        // Uses the tween whose from.x is non-zero, or else the second one; that tween's finish
        // ends the spin.
        if (tweenPositionList[0].from.x != 0)
        {
            firstTweenPos = tweenPositionList[0];
        }
        else
        {
            firstTweenPos = tweenPositionList[1];
        }

        firstTweenPos.onFinished.Clear();
        firstTweenPos.onFinished.Add(new EventDelegate(OnComplete));

        foreach (var each in tweenPositionList)
        {
            each.enabled = true;
        }

        tweenSpinHelper.gameObject.SetActive(true);

        status = Status.ROTATE;
    }

    /// <summary>
    /// An x of 0 gives startAngle and an x of 1 gives endAngle.
    /// </summary>
    float GetCurrentSpinAngle()
    {
        float x = tweenSpinHelper.localPosition.x;
        var angle = startAngle + (endAngle - startAngle) * x;

        return angle;
    }

	/// <summary>
	/// Stops Update from moving the wheel; DoOpenResult then places it with SetResultAngle.
	/// </summary>
	public void ForceStop()
	{
        status = Status.STOP;
    }

    public void Ready()
	{
		status = Status.IDLE;
	}

	public void SetText(int idx, string text)
	{
		labelSpin[idx].text = text;
	}    
}
