/*
 * Watches for player inactivity in a slot game and moves through two prompts. While the slot is in
 * READY state and not on auto, idle time grows and a held mouse button resets it. Past
 * popupIdleTime seconds a yes/no popup asks whether to leave. If that popup stays open for more
 * than leaveIdleTime further seconds, a confirm popup pauses the network and, on confirm, triggers
 * the leave. bReadyLeave and bLeave stop all checking, and SetInit re-arms the timer after a leave
 * has been made ready.
 */
using UnityEngine;

public class SlotIdleTimer : MonoBehaviour
{
    float fIdleTime;

    float fIdlePopupTime;

    bool bPopupLeave;

    bool bReadyLeave;

    SlotController slotCont;

    /// <summary>
    /// Seconds: 60 idle before the first prompt, then 30 more with it open before the disconnect
    /// notice, i.e. about 90 seconds without a touch in total.
    /// </summary>
    float popupIdleTime = 60.0f;
    float leaveIdleTime = 30.0f;

    private GameObject popup;

    bool bLeave;


    // Use this for initialization
    void Start()
    {
        slotCont = Main.Inst.slotManager.GetSlotController();
    }

    // Update is called once per frame
    void Update()
    {
        if (bLeave)
            return;

        if (slotCont.bAuto)
            return;

        // Once a leave has been chosen or forced, nothing is counted until SetInit clears this
        // flag.
        if (bReadyLeave)
            return;

        // While the first prompt is open only the prompt timer runs, and touches reset nothing.
        if(bPopupLeave)
        {
			if(fIdlePopupTime > leaveIdleTime)
			{
				SceneInGame.pauseUpdateInfo = true;
				NetSender.Inst.PauseNetwork(true);
				PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
				{
					strTitle = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_30sec_title"),
					strDescription = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_30sec"),
					strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_30sec_button1"),
					strBtnCancel = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_30sec_button2"),
					callbackConfirm = () =>
					{
						NetSender.Inst.PauseNetwork(false);
                        GameBehaviour.Trigger("OnLeaveInGame");
						// popup is the first prompt, captured in its callbackOpen, so confirming
						// the notice also destroys that still-open yes/no popup.
						Destroy (popup);
					},
					callbackOpen = (pop) =>
					{
						UIPanel panel = pop.GetComponent<UIPanel>();

						if (panel != null)
						{
							// 202 puts the notice above the first prompt, which gets 201.
							panel.depth = 202;
						}
					}
				});
				bPopupLeave = false;
				fIdleTime = 0.0f;
				fIdlePopupTime = 0.0f;
				bReadyLeave = true;
			}
			fIdlePopupTime += Time.deltaTime;
            return;
        }

        if(Input.GetMouseButton(0))
        {
            fIdleTime = 0.0f;
        }

        // The prompt opens in the same frame the threshold is passed; bPopupLeave then sends the
        // next frames into the branch above.
        if (fIdleTime > popupIdleTime)
        {
            GameBehaviour.Trigger("OnHideKeyboard");
			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
            {
                strTitle = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_1min_title"),
                strDescription = ISingleton<LanguageTable>.Inst.Get("popup:disconnect_1min"),
                strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn1"),
                strBtnCancel = ISingleton<LanguageTable>.Inst.Get("ingame:leave_btn2"),
                callbackConfirm = () =>
                {
                    GameBehaviour.Trigger("OnLeaveInGame");
                    bPopupLeave = false;
                    fIdleTime = 0.0f;
                    fIdlePopupTime = 0.0f;
                    bReadyLeave = true;
                },
                callbackCancel = () =>
                {
                    bPopupLeave = false;  
                    fIdleTime = 0.0f;
                    fIdlePopupTime = 0.0f;
                }
                ,
                callbackOpen = (pop) =>
                {
                    popup = pop;
                    UIPanel panel = pop.GetComponent<UIPanel>();

                    if (panel != null)
                    {
                        panel.depth = 201;
                    }
                }
            });
            bPopupLeave = true;
        }

        // 슬롯 동작중일때는 체크하지 않음 
        if(Main.Inst.slotManager.slotState == Define.GameRule.SLOT_STATE.READY)
             fIdleTime += Time.deltaTime;
    }

    public void SetInit()
    {
        fIdleTime = 0.0f;
        fIdlePopupTime = 0.0f;

        bPopupLeave = false;

        bReadyLeave = false;
    }


    /// <summary>
    /// Once set, Update returns at once for the rest of this object's life; no method here clears
    /// it.
    /// </summary>
    public void SetLeave()
    {
        bLeave = true;
    }

    /// <summary>
    /// Resets the timers like SetInit but leaves bReadyLeave set, so counting stays stopped.
    /// </summary>
    public void StopAll()
    {
        bPopupLeave = false;

        fIdleTime = 0.0f;
        fIdlePopupTime = 0.0f;

        bReadyLeave = true;
    }
}
