/*
 * Shows a current and a maximum friend count in two labels; Load stores and displays both at once,
 * and Start redisplays the stored values, which are 0 until Load runs.
 */
using UnityEngine;

public class COM_FriendSlotCount : MonoBehaviour
{
    public UILabel labelCurCount;
    public UILabel labelMaxCount;
    int curCount;
    int maxCount;
    
	void Start ()
    {
        this.labelCurCount.text = curCount.ToString();
        this.labelMaxCount.text = maxCount.ToString();
    }

    public void Load(int curCount, int maxCount)
    {
        this.curCount = curCount;
        this.maxCount = maxCount;
        this.labelCurCount.text = curCount.ToString();
        this.labelMaxCount.text = maxCount.ToString();
    }
}
