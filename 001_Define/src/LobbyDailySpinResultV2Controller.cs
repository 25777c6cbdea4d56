/*
 * Shows the daily spin result panel and counts its chip values up on screen. Open resets the
 * labels, hands the back button to OnClick_Collect and starts the _Open coroutine. That coroutine
 * fills in the wheel bonus, an optional VIP multiplier, the return bonus, the friend bonus and the
 * total, in that order, with pauses between them. The shared flag isSkipAnimate is set by collect,
 * replay or lobby, and it drops every later wait so the remaining count-ups finish at once.
 * Without a skip, the coroutine collects by itself ten seconds after the total appears, and
 * collecting puts the roulette animator into its collect state.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using SimpleJSON;
using System.Collections;
using UnityEngine;

public class LobbyDailySpinResultV2Controller : MonoBehaviour
{
    public Animator animatorSpinResult;
    public UILabel labelWheelBonus;
    public UILabel labelReturnBonus;
    public UILabel labelFriendBonus;
    public UILabel labelTotalWon;
    public UILabel labelVipBonus;
    public GameObject sprVipTier;

    private RouletteController rouletteController;
    private int tableId;

    /// <summary>
    /// True from Open until _Open has written the final total; GoLobby and OnClick_Replay read it
    /// to decide whether the count-ups must be skipped first.
    /// </summary>
    private bool isPlayingAnimate = false;
    /// <summary>
    /// Once true, every wait in _Open is dropped, so the loops still write each label but finish
    /// within the current frame, and the auto-collect at the end is suppressed.
    /// </summary>
    private bool isSkipAnimate = false;

    private void Start()
    {
    }

    public void Open(RouletteController roulette, int tableId, int totalChip, int spinChip, int returnChip, int friendChip, int maxReturnChip, int maxFriendChip, int vipChip, int vipChipPer)
    {
        this.isSkipAnimate = false;
        this.isPlayingAnimate = true;

        this.tableId = tableId;
        this.rouletteController = roulette;

        int requireSpinCount = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");

        gameObject.SetActive(true);

        labelWheelBonus.text = string.Empty;

        labelReturnBonus.text = string.Empty;

        labelFriendBonus.text = string.Empty;

        labelTotalWon.text = string.Empty;

        sprVipTier.SetActive(false);

        Util.DelayAction(this, 1.0f, () => 
        {
            GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.WIN_LARGE);
        });

        // Releases the key that OnClick_Lobby and OnClick_Replay take, so those buttons respond
        // again for this new result.
        Helper.LockExecute.UNLOCK("dailyspin_button");

        // The back button stays paused until _Open resumes it after its opening delay, so Back
        // cannot collect during the intro.
        BackButtonController.Inst.Pause();
        BackButtonController.Inst.Register(this, OnClick_Collect, true);

        StartCoroutine(_Open(roulette, tableId, totalChip, spinChip, returnChip, friendChip, maxReturnChip, maxFriendChip, vipChip, vipChipPer));
    }

    private void OnEnable()
    {
        Debug.Log("LobbyDailySpinResultV2Controller - Enable");
    }

    private void OnDisable()
    {
        Debug.Log("LobbyDailySpinResultV2Controller - Disable");
    }

    IEnumerator _Open(RouletteController roulette, int tableId, int totalChip, int spinChip, int returnChip, int friendChip, int maxReturnChip, int maxFriendChip, int vipChip, int vipChipPer)
    {
        // Steps per count-up: each loop runs index 0 to 10, writing 11 values with a 0.05 s wait
        // after each, about 0.55 s per label.
        int chargeSpeedAmount = 10;

        // The skip flag is checked once, before this loop, so a skip that arrives during it does
        // not shorten the 1.5 s intro (3 × 0.5 s).
        if(isSkipAnimate == false)
        {
            for(int index = 0; index < 3; index++)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        BackButtonController.Inst.Resume();

        for (int index = 0; index <= chargeSpeedAmount; index++)
        {
            // Linear count from 0 to spinChip: with spinChip 1000 the label shows 0, 100, 200 …
            // 1,000, formatted with group separators.
            labelWheelBonus.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(0, spinChip, (float)index / chargeSpeedAmount)));

            if(isSkipAnimate == false)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        // Only a multiplier above 100 percent gets the VIP step; at 100 or less the wheel label
        // stays at spinChip.
        if(vipChipPer > 100)
        {
            if (isSkipAnimate == false)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // The percent becomes a multiplier truncated to one decimal: 125 gives 1.25 × 10 =
            // 12.5, cast to 12, divided back to 1.2, and shown as X1.2.
            labelVipBonus.text = string.Format("X{0}", (int)(((float)vipChipPer / 100.0f) * 10.0f) / 10.0f);
            sprVipTier.SetActive(true);

            // Pulses the VIP emblem up to 1.2 scale and back again, as two yoyo loops of 0.2 s.
            TweenParms parms = new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.EaseOutCubic).Loops(2, LoopType.Yoyo);

            HOTween.To(sprVipTier.transform, 0.2f, parms);

            if(isSkipAnimate == false)
            {
                yield return new WaitForSeconds(0.5f);
            }

            for (int index = 0; index <= chargeSpeedAmount; index++)
            {
                // Continues the wheel label from spinChip to vipChip, so after the VIP step it
                // shows the boosted amount rather than the base one.
                labelWheelBonus.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(spinChip, vipChip, (float)index / chargeSpeedAmount)));

                if(isSkipAnimate == false)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        if(isSkipAnimate == false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        if(returnChip > 0)
        {
            for (int index = 0; index <= chargeSpeedAmount; index++)
            {
                labelReturnBonus.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(0, returnChip, (float)index / chargeSpeedAmount)));

                if(isSkipAnimate == false)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
        else
        {
            // A zero or negative return bonus is written directly as 0, without a count-up.
            labelReturnBonus.text = "0";
        }

        if(isSkipAnimate == false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        if(friendChip > 0)
        {
            for (int index = 0; index <= chargeSpeedAmount; index++)
            {
                labelFriendBonus.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(0, friendChip, (float)index / chargeSpeedAmount)));

                if(isSkipAnimate == false)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
        else
        {
            labelFriendBonus.text = "0";
        }

        if(isSkipAnimate == false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        for (int index = 0; index <= chargeSpeedAmount; index++)
        {
            labelTotalWon.text = string.Format("{0:N0}", (int)Mathf.Round(Mathf.Lerp(0, totalChip, (float)index / chargeSpeedAmount)));

            if(isSkipAnimate == false)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        // Writes the exact integer total after the float lerp, so the final figure does not depend
        // on rounding in Mathf.Lerp.
        labelTotalWon.text = string.Format("{0:N0}", totalChip);

        // From here on, GoLobby closes at once instead of skipping first.
        isPlayingAnimate = false;

        // Waits 20 × 0.5 s = 10 s and re-checks the skip flag at each step, so a collect, replay
        // or lobby tap ends the wait early.
        for(int index = 0; index < 20; index++)
        {
            if(isSkipAnimate == false)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        // Auto-collects only if nothing skipped the animation. It takes the same key as
        // OnClick_Collect, so it is dropped if a manual collect already holds that key.
        if(isSkipAnimate == false)
        {
            if(Helper.LockExecute.LOCK("dailyspin_collect", 3.0f))
            {
                _OnClick_Collect();
            }
        }
    }

    public void OnClick_Collect()
    {
        // While the collect key is held, further taps and the auto-collect return without acting.
        if(Helper.LockExecute.LOCK("dailyspin_collect", 3.0f) == false)
        {
            return;
        }

        // The first collect during the count-up skips the animation and collects one second later;
        // if the animation was already skipped, for example by Replay, it collects at once.
        if(isSkipAnimate == false)
        {
            isSkipAnimate = true;
            Util.DelayAction(this, 1f, _OnClick_Collect);
        }
        else
        {
            _OnClick_Collect();
        }
    }

    void _OnClick_Collect()
    {
        // Does nothing when the roulette has no animator, which leaves the back button registered.
        if(rouletteController.animator != null)
        {
            BackButtonController.Inst.Unregister(this);

            rouletteController.DailySpin.SetActive(true);
            // Re-initialises the roulette with true, whereas DoReplay passes false, and then
            // drives the animator into its Collect state.
            rouletteController.Init(true);

            rouletteController.animator.SetBool("Show Result", false);
            rouletteController.animator.SetBool("Collect", true);
            rouletteController.animator.SetBool("Play", false);
        }
    }

    public void OnClick_Lobby()
    {
        // Shares the button key that Open releases, so a second Lobby or Replay press while the
        // key is held is ignored.
        if (Helper.LockExecute.LOCK("dailyspin_button", -1.0f) == false)
        {
            return;
        }

        GoLobby();
    }

    public void OnClick_Replay()
    {
        if (Helper.LockExecute.LOCK("dailyspin_button", 1.0f) == false)
        {
            return;
        }

        int requireSpinCount = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");
        long userticket = Main.Inst.gameManager.UserMgr.Get().ticket;

        // Finishes the count-ups instantly so the result is complete behind the confirmation
        // popup.
        if (isPlayingAnimate)
        {
            isSkipAnimate = true;
        }

        // A Yes/No popup names the tickets this table requires and the user's ticket count; only
        // Yes calls DoReplay.
        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
        {
            strTitle = ISingleton<LanguageTable>.Inst.Get("dailyspin:replay001", null),
            strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("dailyspin:replay002", null), requireSpinCount, (string.Format("{0:N0}", userticket))),
            callbackConfirm = DoReplay,
        });
    }

    void GoLobby()
    {
        BackButtonController.Inst.Unregister(this);
        BackButtonController.Inst.Pause();

        // If the count-up is still running, it is skipped and the fade-out waits one second, the
        // same delay the collect path uses.
        if(isPlayingAnimate == false)
        {
            Main.FadeCall(LobbyWindowController.CLOSE);
            WinChipEffectController.CLOSE();
        }
        else
        {
            isSkipAnimate = true;

            Util.DelayAction(this, 1f, () => 
            {
                Main.FadeCall(LobbyWindowController.CLOSE);
                WinChipEffectController.CLOSE();
            });
        }
    }

    void DoReplay()
    {
        int requireSpinCount = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(tableId, "req_ticket");
        // The requirement is read again when the user confirms. If it is 0, or the user holds too
        // few tickets (for example 3 required with 2 held), a confirm popup shows the user's
        // tickets and the method stops.
        if (requireSpinCount == 0 || Main.Inst.gameManager.UserMgr.Get().ticket < requireSpinCount)
        {
            long userticket = Main.Inst.gameManager.UserMgr.Get().ticket;
            PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
            {
                strTitle = ISingleton<LanguageTable>.Inst.Get("dailyspin:replay001", null),
                strDescription = string.Format(ISingleton<LanguageTable>.Inst.Get("dailyspin:replay003", null), (string.Format("{0:N0}", userticket))),
            });

            return;
        }

        // With enough tickets, restarts the roulette for a new spin through Init(false) and hides
        // this result panel.
        rouletteController.DailySpin.SetActive(true);
        rouletteController.Init(false);
        this.gameObject.SetActive(false);
    }
}
