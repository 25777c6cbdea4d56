/*
 * Draws slot paylines. InitLine builds one line object per payline from a prefab and stores them
 * in listLine in payline order, so entry i matches result index i and payline number i+1.
 * SetResult takes a per-line win array and, if any entry is nonzero, starts the DrawLines
 * coroutine, which flashes all winners once and then cycles through them one by one until bClear
 * turns true. ClearLine hides every line and sets bClear, which is what ends that cycle, so
 * SetLineCount, InitLine and Skip all stop a running animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PayLineController : MonoBehaviour {
	const int MAX_LINE_COUNT = 9;
	private bool bSkip = false;
	public int maxCount = MAX_LINE_COUNT;
	private List<LineController>	listLine = new List<LineController>();
	private int lineCount = 1;
	private bool bClear = true;
	private float waitTime = -1;
    
    void Start () {
	    waitTime = -1;
    }

    /// <summary>
    /// Once waitTime is non-negative, counts elapsed seconds in it. Past 5 seconds, or as soon as
    /// lines are cleared, it hides all lines, stops counting by resetting to -1 and returns the
    /// slot to READY.
    /// </summary>
    void Update () {
	    if(Main.Inst.slotManager == null)
            return;

        if(waitTime < 0)
            return;

        if(waitTime > 5 || bClear) {
            ClearLine ();
            waitTime = -1;
            Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
        }
        waitTime += Time.deltaTime;
    }

    /// <summary>
    /// A losing spin (all zeros) sends the slot straight back to READY without drawing anything.
    /// Otherwise bSkip is reset so a Skip left over from an earlier spin does not end the new
    /// animation at once.
    /// </summary>
    public void SetResult(int[] result) {
        bool bWin = false;
        foreach (int value in result) {
            if (value != 0) {
                bWin = true;
                break;
            }
        }
	    if(Main.Inst.slotManager == null)
            return;

	    if (!bWin) {
		    Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
		    return;
	    }

	    bSkip = false;
        StartCoroutine(DrawLines(result));

    }

	/// <summary>
	/// Example: result {0,5,0,3} shows indexes 1 and 3 together for one second, clears, waits 0.3 s
	/// and sets READY. It then alternates those two lines, each visible 0.7 s with a 0.3 s gap,
	/// while the bottom window shows paylines 2 and 4.
	/// </summary>
	IEnumerator DrawLines(int[] result)
	{
		// 윈라인이 몇개나 있는지 확인
		int winCount = 0;
		for (int index = 0; index < result.Length; index++)
		{
			// 모든 당첨라인 안에 있는 객체의 유효값을 셋팅
			if (result[index] > 0)
			{
                listLine[index].SetLineValue(0);
				winCount++;
			}
		}
		// 연출 대기
		yield return new WaitForSeconds(1);
		// 초기화
		ClearLine();
		yield return new WaitForSeconds(0.3f);
	
	    if(Main.Inst.slotManager == null)
            yield break;

        Main.Inst.slotManager.SetState(Define.GameRule.SLOT_STATE.READY);
	
		int id = 0;
		// This must come after the ClearLine above, which set bClear to true. Resetting it here
		// lets the loop run until a later ClearLine call.
		bClear = false;

		while(!bClear)
		{
			if(bSkip) {
				ClearLine();
			}
			else {
				// 모든 라인을 검사하면 초기값으로 변경 후 다시 검색
				if(id >= result.Length) {
					id = 0;
				}
				
				// 라인검사 결과가 있으면, 그려줌
				if(result[id] != 0)
				{
					// 라인 배당금 
					Main.Inst.uiManager.SetBottomWindow(Define.UIRule.BOTTOM_WINDOW.RESULT, id + 1);
					
					// 라인 그려줄 객체, 그릴 라인 색깔
					listLine[id].SetLineValue(result[id]);
					yield return new WaitForSeconds(0.7f);
					listLine[id].gameObject.SetActive(false);
					yield return new WaitForSeconds(0.3f);
				}
				id++;
			}
		}
	}

	public void ClearLine()
	{
		foreach(LineController line in listLine)
		{
			line.gameObject.SetActive(false);
		}

		bClear = true;
	}

	public void Skip()
	{
		bSkip = true;
	}

    /// <summary>
    /// lineType 1 uses the PayLine1 prefab and passes false to SetLinePosition; any other value
    /// uses PayLine2 and passes true. Each call appends to listLine, and a failed lookup returns
    /// before ClearLine.
    /// </summary>
    public void InitLine(int count, int lineType)
    {
        if(lineType == 1) {
            LineController[] arrController = transform.GetComponentsInChildren<LineController>(true);
            
            GameObject objPayLine = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/InGame/PayLine1", "PayLine1", "InGame_Common");
           
            if(Main.Inst.gameManager == null || Main.Inst.slotManager == null || objPayLine == null) {
                Debug.Log ("LineController error!!");
                return;
            }
            
            for(int i = 0; i < count; i++)
            {

                GameObject obj = (GameObject)Instantiate(objPayLine);
                obj.name = "PayLine" + (i+1);

                obj.transform.parent = transform;
                obj.SetActive(true);

                // Places the line on the column-0 tile of the row this payline starts on, 6.6
                // world units to the left. The local z is then zeroed so the line sits in the
                // parent's plane.
                int value = Main.Inst.gameManager.GetPayLinePosition((int)i, 0);
                Vector3 vPos = Main.Inst.slotManager.GetSlotController().GetTilePosition(0, value);
                vPos.x -= 6.6f;

                obj.transform.position = vPos;

                Vector3 vecPos = obj.transform.localPosition;
                vecPos.z = 0;
                obj.transform.localPosition = vecPos;
            
                LineController lineController = obj.GetComponent<LineController>();            
                lineController.SetLinePosition (i + 1, false);
            
                listLine.Add(lineController);
            }
        }
        else {
            LineController[] arrController = transform.GetComponentsInChildren<LineController>(true);
            
            GameObject objPayLine = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/InGame/PayLine2", "PayLine2", "InGame_Common");
           
            if(Main.Inst.gameManager == null || Main.Inst.slotManager == null || objPayLine == null) {
                Debug.Log ("LineController error!!");
                return;
            }
            
            for(int i = 0; i < count; i++)
            {
                GameObject obj = (GameObject)Instantiate(objPayLine);
                obj.name = "PayLine" + (i+1);

                obj.transform.parent = transform;
                obj.SetActive(true);

                int value = Main.Inst.gameManager.GetPayLinePosition((int)i, 0);
                Vector3 vPos = Main.Inst.slotManager.GetSlotController().GetTilePosition(0, value);
                vPos.x -= 6.6f;

                obj.transform.position = vPos;

                Vector3 vecPos = obj.transform.localPosition;
                vecPos.z = 0;
                obj.transform.localPosition = vecPos;
            
                LineController lineController = obj.GetComponent<LineController>();           
                lineController.SetLinePosition (i + 1, true);
            
                listLine.Add(lineController);
            }
        }
        ClearLine ();
    }

    /// <summary>
    /// A count larger than the number of built lines is ignored. Otherwise all lines are hidden,
    /// which also stops DrawLines, and the first count lines are shown with value 0; for example,
    /// count 3 shows paylines 1 to 3.
    /// </summary>
    public void SetLineCount(int count)
    {
        if(listLine.Count < count)
            return;
        
        lineCount = count;

		ClearLine();
		for(int index = 0; index < count;index++)
		{
            listLine[index].SetLineValue(0);

			LineController line = listLine[index];
			line.gameObject.SetActive(true);
		}
    }

    private LineController GetLine(string name, LineController[] lines)
	{
		for(int i=0;i<lines.Length;i++)
		{
			if(name == lines[i].name)
			{
				return lines[i];
			}
		}
			
		return null;
	}
}
