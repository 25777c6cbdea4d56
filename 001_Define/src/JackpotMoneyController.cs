/*
 * Shows a jackpot in a text mesh: Start reads the slot's event type and first value, then a
 * coroutine polls the jackpot and has iTween animate from the old to the new value, calling
 * ChangeValue for each step.
 */
using UnityEngine;
using System.Collections;

public class JackpotMoneyController : MonoBehaviour
{
	private int money = 0;
	public int index;
	private tk2dTextMesh textMesh;
	/// <summary>
	/// Set once in Start, it switches GetMoney to the bet-scaled display.
	/// </summary>
	private bool slotType777 = false;
	
	// Use this for initialization
	void Start () 
	{
		textMesh = GetComponent<tk2dTextMesh>();
        if( textMesh == null )
        {
            Debug.LogError( "Why?" );
        }
		
		DB_Slot dbSlot = ISingleton<DBManager>.Inst.GetTable("slot").Mapping<DB_Slot>((int)Main.Inst.gameManager.currentSlotID);
		if( dbSlot.event_type == (int)Define.GameRule.SLOT_TYPE.SLOT777 )
		{
			slotType777 = true;
		}
        money = (int)Main.Inst.gameManager.UpdateJackpot( index );
		StartCoroutine(UpdateJackpotMoney());
	}
	
	IEnumerator UpdateJackpotMoney()
    {
        while( true )
        {
			// While a payout counts, the value is left alone and rechecked each second.
			if( Main.Inst.slotManager.IsJackpotCounting() == false )
			{
                int lastMoney = money;
                money = (int)Main.Inst.gameManager.UpdateJackpot( index );
				
				Hashtable param = new Hashtable();
		        param.Add("from", lastMoney);
                param.Add("to", money);
                float timeVal = 2.0f;
                param.Add("time", timeVal);
                param.Add("onupdate", "ChangeValue");
                iTween.ValueTo(gameObject, param);
				
				// Waiting the whole tween time keeps tweens from overlapping.
				yield return new WaitForSeconds(timeVal);
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}
        }
	}

	int GetMoney( long money )
	{
		if( slotType777 == false )
			return (int)money;

		// Example: 12,345 times 0.1 truncates to 1,234, then is multiplied by the bet number.
		return ((int)(money * 0.1)) * Main.Inst.slotManager.GetBetNum();
	}

	void ChangeValue(int newVAlue)
	{
		// The trailing 0 keeps a zero value showing as 0.
		textMesh.text = GetMoney(newVAlue).ToString("###,###,###,##0");
	}
}
