/*
 * Shows the result screen after a daily spin. Open fills the labels, plays the result animation,
 * releases the "dailyspin_button" lock, registers the back button and starts _Open. _Open reveals
 * the bonus chips, then counts the total up from spinChip to totalChip minus vipChip, and for VIP
 * users with a VIP bonus on to totalChip. Once isSkipAnimate is set, the remaining waits are
 * dropped and the same final text is reached at once. The Replay and Lobby buttons share that
 * lock. Replay asks for confirmation, and DoReplay checks the ticket cost from daily_bonus before
 * re-arming the roulette.
 */
using UnityEngine;
using System;
using System.Collections;
using Helper;
using Define;

public class LobbyDailySpinResultController : MonoBehaviour
{
    public Animator animatorSpinResult;
    public UILabel labelPrize;
    public UILabel labelReturnUpTo;
    public UILabel labelFriendUpTo;
    public UILabel labelReturnBonusChip;
    public UILabel labelFriendBonusChip;
    public UILabel labelTotalWon;
    public UILabel labelPrice;
    public GameObject sprVipTier;

    private RouletteController rouletteController = null;
    private int tableId = 0;
    
    /// <summary>
    /// True only while _Open runs. GoLobby and OnClick_Replay use it to decide whether to set
    /// isSkipAnimate.
    /// </summary>
    private bool isPlayingAnimate = false;
    private bool isSkipAnimate = false;

    private static Action avg;

    void Start()
    {
    }

    public void Open(RouletteController roulette, int tableId, int totalChip, int spinChip, int returnChip, int friendChip, int maxReturnChip, int maxFriendChip, int vipChip)
    {
        this.tableId = tableId;
        rouletteController = roulette;
        isSkipAnimate = false;

        // The ticket cost for this tableId comes from the req_ticket column of daily_bonus and is
        // shown on the price label.
        int ticketCount = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");

        gameObject.SetActive(true);
        rouletteController.DailySpin.SetActive(false);
        labelTotalWon.text = string.Format("{0:N0}", spinChip);
        labelReturnUpTo.text = string.Format(LanguageTable.Inst.Get("dailyspin:result003"), Define.UIRule.TransValueToString.ToMoney(maxReturnChip));
        labelFriendUpTo.text = string.Format(LanguageTable.Inst.Get("dailyspin:result004"), Define.UIRule.TransValueToString.ToMoney(maxFriendChip));
        labelPrice.text = string.Format("{0} Ticket", ticketCount);
        // The bonus labels stay blank until _Open fills them in.
        labelReturnBonusChip.text = string.Empty;
        labelFriendBonusChip.text = string.Empty;

        sprVipTier.SetActive(false);

        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.WIN_LARGE);

        // Restarts the result animation only if it is not already in that state.
        if (!animatorSpinResult.GetCurrentAnimatorStateInfo(0).IsName("DailySpinResult_Play"))
        {
            animatorSpinResult.Play("DailySpinResult_Play");
        }
        // Frees the lock that OnClick_Lobby and OnClick_Replay take, so the result buttons respond
        // again.
        Helper.LockExecute.UNLOCK("dailyspin_button");

        BackButtonController.Inst.Resume();
        BackButtonController.Inst.Register(this, GoLobby, true);

        StartCoroutine(_Open(roulette, tableId, totalChip, spinChip, returnChip, friendChip, maxReturnChip, maxFriendChip, vipChip));
    }

    private IEnumerator _Open(RouletteController roulette, int tableId, int totalChip, int spinChip, int returnChip, int friendChip, int maxReturnChip, int maxFriendChip, int vipChip)
    {
        isPlayingAnimate = true;
        if (!isSkipAnimate)
        {
            yield return new WaitForSeconds(2f);
        }

        labelReturnBonusChip.text = Define.UIRule.TransValueToString.ToMoney(returnChip);
        if (!isSkipAnimate)
        {
            yield return new WaitForSeconds(0.5f);
        }
            

        labelFriendBonusChip.text = Define.UIRule.TransValueToString.ToMoney(friendChip);
        if (!isSkipAnimate)
        {
            yield return new WaitForSeconds(0.5f);
        }
            

        // For example, totalChip 15000 and vipChip 3000 give 12000 for the first count.
        int totalChipWithoutVipChip = totalChip - vipChip;

        for (int i = 0; i <= 20; ++i)
        {
            // There are 21 steps with t=i/20. Counting from 2000 to 12000, step 10 shows 7000.
            // With waits, the count takes about one second.
            labelTotalWon.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(spinChip, totalChipWithoutVipChip, i / 20f)));

            if (!isSkipAnimate)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
        // Sets the exact target after the rounded lerp steps.
        labelTotalWon.text = string.Format("{0:N0}", totalChipWithoutVipChip);

        // The VIP count runs only when both vipChip and the user's vip are above zero. Otherwise
        // the label jumps straight to totalChip below.
        if (vipChip > 0 && Main.Inst.gameManager.UserMgr.Get().vip > 0)
        {
            if (!isSkipAnimate)
            {
                yield return new WaitForSeconds(0.5f);
            }
           
            sprVipTier.SetActive(true);
            if (!isSkipAnimate)
            {
                yield return new WaitForSeconds(0.5f);
            }
               

            for (int i = 0; i <= 20; ++i)
            {
                labelTotalWon.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(totalChipWithoutVipChip, totalChip, i / 20f)));
                if (!isSkipAnimate)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        labelTotalWon.text = string.Format("{0:N0}", totalChip);
        isPlayingAnimate = false;
    }
    
    public void OnClick_Lobby()
    {
        // This lock is released only when Open runs again.
        if (Helper.LockExecute.LOCK("dailyspin_button", -1) == false)
            return;

        GoLobby();
    }

    public void OnClick_Replay()
    {
        // 연타 방지.
        if (Helper.LockExecute.LOCK("dailyspin_button", 1f) == false)
            return;

        // The cost and the ticket count held are read here only to fill the confirm text; DoReplay
        // checks them again.
        int ticketCountNeed = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");
        long ticketCountHave = Main.Inst.gameManager.UserMgr.Get().ticket;

        // Pressing Replay during the count makes the rest of _Open run without waiting.
        if (isPlayingAnimate)
        {
            isSkipAnimate = true;
        }   
        
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
        {
            strTitle = LanguageTable.Inst.Get("dailyspin:replay001"),
            strDescription = string.Format(LanguageTable.Inst.Get("dailyspin:replay002"), ticketCountNeed, string.Format("{0:N0}", ticketCountHave)),
            callbackConfirm = DoReplay
        });
    }

    private void GoLobby()
    {
        BackButtonController.Inst.Unregister(this);
        BackButtonController.Inst.Pause();

        // While the count is still running, GoLobby skips the rest and waits one second before
        // fading to close the lobby window.
        if (!isPlayingAnimate)
        {
            Main.FadeCall(new Action(LobbyWindowController.CLOSE));
            WinChipEffectController.CLOSE();
        }       
        else
        {
            isSkipAnimate = true;
            Util.DelayAction(this, 1f, () =>
            {
                Main.FadeCall(new Action(LobbyWindowController.CLOSE));
                WinChipEffectController.CLOSE();
            });
        }        
    }

    private void DoReplay()
    {
        int ticketCount = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");

        // A cost of 0 is also refused. For example, a cost of 3 with 2 tickets held shows the info
        // popup with the count held.
        if (ticketCount == 0 || Main.Inst.gameManager.UserMgr.Get().ticket < ticketCount)
        {
            long ticketCountHave = Main.Inst.gameManager.UserMgr.Get().ticket;

            PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
            {
                strTitle = LanguageTable.Inst.Get("dailyspin:replay001"),
                strDescription = string.Format(LanguageTable.Inst.Get("dailyspin:replay003"), string.Format("{0:N0}", ticketCountHave)),
            });
        }
        else
        {
            // Re-enables the roulette and calls Init(false), then hides this screen until Open is
            // called again.
            rouletteController.DailySpin.SetActive(true);
            rouletteController.Init(false);
            gameObject.SetActive(false);
        }
    }
}
