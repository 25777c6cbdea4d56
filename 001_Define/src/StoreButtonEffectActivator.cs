/*
 * Every half second, shows the effect only while the slot is waiting and the player's chips are
 * below the bet times the line count. For example, 500 chips against 10 × 60 = 600 shows it. The
 * loop stops once no slot manager exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreButtonEffectActivator : MonoBehaviour {

    [SerializeField]
    GameObject effect;

    WaitForSeconds waitforSec = new WaitForSeconds(0.5f);

    // Use this for initialization
    void Start () {
        effect.SetActive(false);
        StartCoroutine("CheckChip");
    }

    IEnumerator CheckChip()
    {
        while(true)
        {
            yield return waitforSec;

            if (Main.Inst.slotManager == null)
                break;

            effect.SetActive(Main.Inst.slotManager.slotState == Define.GameRule.SLOT_STATE.READY && Main.Inst.gameManager.UserMgr.GetCurrentChip() < Main.Inst.slotManager.GetBetValue() * Main.Inst.slotManager.GetLineCount());
        }        
    }
}
