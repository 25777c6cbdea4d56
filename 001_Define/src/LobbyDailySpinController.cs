/*
 * Runs the daily roulette window. Start hides the skip button and starts a ten-second timer that
 * spins by itself if a free spin is still available; tapping spin stops that timer. When no free
 * spin is left, a tap asks the player to confirm a ticket-paid spin instead. Both paths take the
 * same "dailyspin_button" lock before spinning. A spin reply from the network shows the skip
 * button and logs the spin type and the chips gained.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyDailySpinController : ILobbyWindowController
{
    public RouletteController roulette;
    public UIWidget btnSkip;

    /// <summary>
    /// Holds the running auto-spin timer. It is null once the timer has fired or been stopped, so
    /// OnClick_Spin only stops a live one.
    /// </summary>
    private Coroutine coAutoPlay;

    void Start()
    {
        if (btnSkip != null)
            btnSkip.gameObject.SetActive(false);
        coAutoPlay = StartCoroutine(WaitAutoPlay());
    }
    private IEnumerator WaitAutoPlay()
    {
        yield return new WaitForSeconds(10.0f);
        coAutoPlay = null;

        if (Main.Inst.gameManager.UserMgr.Get().isDailyChips != 0)
        {
            if (Helper.LockExecute.LOCK("dailyspin_button", -1f))
            {
                roulette.Play();
            }
        }
    }
    public override void Load()
    {
        // Load sets the table id before Init. OnClick_Spin later reads req_ticket from the
        // daily_bonus row with this same id.
        RouletteController.TableId = 1;
        if (btnSkip != null)
            btnSkip.gameObject.SetActive(false);
        roulette.Init(false);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnClick_Spin()
    {
        if (Helper.LockExecute.LOCK("dailyspin_button", -1f) == false)
            return;

        if (Main.Inst.gameManager.UserMgr.Get().isDailyChips == 0)
        {
            int reqTh = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(RouletteController.TableId, "req_ticket");
            long curTh = Main.Inst.gameManager.UserMgr.Get().ticket;
            // Confirm starts the spin while the lock is still held. Cancel releases the lock so
            // the button can be tapped again.
            PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
            {
                strTitle = ISingleton<LanguageTable>.Inst.Get("dailyspin:replay001"),
                strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("dailyspin:replay002"), reqTh, string.Format("{0:N0}", curTh)),
                callbackConfirm = new EventDelegate.Callback(roulette.Play),
                callbackCancel = new EventDelegate.Callback(delegate()
                {
                    Helper.LockExecute.UNLOCK("dailyspin_button");
                })
            });
        }
        else
        {
            if (coAutoPlay != null)
            {
                StopCoroutine(coAutoPlay);
                coAutoPlay = null;
            }
            roulette.Play();
        }
    }
    public void OnClick_Skip()
    {
        if (Helper.LockExecute.LOCK("dailyspin_skip", 3.0f) == false)
            return;

        DoSkip();
    }

    private void DoSkip()
    {
    }

    public override void OnReceiveNetwork(GameBehaviour.Param param)
    {
        // Only the free and ticket spin replies are handled; other keys are ignored.
        if (param.netData.key == "lobbydailyspin" || param.netData.key == "lobbydailyspinretry")
        {
            if (btnSkip != null)
                btnSkip.gameObject.SetActive(true);

            // lobbydailyspin is logged as free and lobbydailyspinretry as premium.
            ISingleton<TrackLogManager>.Inst.DailySpin(param.netData.key == "lobbydailyspin" ? "free" : "premium");
            ISingleton<TrackLogManager>.Inst.ChipAcq(param.netData.N["recivedChips"].Value, "dailyspin", string.Empty);
        }
    }
}
