/*
 * Drives the daily bonus wheel screen. Init fills each slot with its chip amount from the
 * daily_bonus table and sets up the spin or spin-again button. Play asks the server for a result,
 * and OnReceiveNetwork stores the reply's chip breakdown and starts the wheel on the returned
 * slot. RouletteRotator calls back for each slot the pointer passes and for the final slot.
 * OnComplete then starts DoOpenResult, which plays the result effects, refreshes user info and
 * opens the result panel. A rotator ForceWinIdx other than -1 skips both the network request and
 * the one-spin guard.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class RouletteController : GameBehaviour
{
    public RouletteRotator Roulette = null;
    public UIButton btnPlay = null;
    public UIButton btnLobby = null;
    public UILabel LabelWin = null;

    public GameObject DailySpin = null;
    public LobbyDailySpinResultV2Controller DailyResultContoller = null;

    public Animator animator = null;
    public Animator animatorLight = null;
    public Animator animatorResultFocus = null;

    /// <summary>
    /// Row of the daily_bonus table used for slot amounts and the ticket cost.
    /// </summary>
    public static int TableId = 1;

	/// <summary>
	/// Chip amount per slot, indexed like the rotator's slots and filled by Init.
	/// </summary>
	private int[] WinAmount = null;

    /// <summary>
    /// Set by a normal Play, so a second press does nothing until Init. OnUpdateSpin also ignores
    /// updates while it is false.
    /// </summary>
    private bool isPlayed = false;
    private bool isPlayLight = false;

    private int friendEarnChip = 0;
    private int returnEarnChip = 0;
    private int maxFriendEarnChip = 0;
    private int maxReturnEarnChip = 0;
    private int vipDailyBonusChips = 0;
    private int vipDailyBonusPer = 0;
    private int spinEarnChip = 0;
    private int totalEarnChip = 0;

    /// <summary>
    /// Non-null while the result sequence runs, so OnComplete starts it only once.
    /// </summary>
    Coroutine coroutineDoOpenResult = null;

    public UnityEngine.AudioSource audioSourcePin;

    /// <summary>
    /// Real time of the last pin sound restart; restarts are limited to one per 0.1 s.
    /// </summary>
    private float lastAudioTime;
    
	private int lastIdx = -1;

	protected override void Awake()
	{
		base.Awake();
		animator = this.gameObject.GetComponent<Animator>();
        btnLobby.gameObject.SetActive(false);
	}

    void Start()
    {
        BackButtonController.Inst.Register(this, GoLobby, true);
    }

    /// <summary>
    /// isAgain false shows an enabled spin button and pauses the back button. True shows the
    /// spin-again button, enabled only when the user's tickets reach req_ticket, resumes the back
    /// button and shows the lobby button.
    /// </summary>
    public void Init(bool isAgain = false)
    {
        if (animator == null)
        {
            animator = this.gameObject.GetComponent<Animator>();
        }

		WinAmount = new int[Roulette.ItemNum];
        if (isAgain == false)
        {
            if (btnPlay != null)
            {
                btnPlay.normalSprite = "dailybonus_board_btn_spin";
                btnPlay.disabledSprite = "dailybonus_board_btn_spin_none";
                btnPlay.isEnabled = true;
            }
            BackButtonController.Inst.Pause();
            btnLobby.gameObject.SetActive(false);
        }
        else
        {
            int req_ticket = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(TableId, "req_ticket");
            bool tf = Main.Inst.gameManager.UserMgr.Get().ticket >= req_ticket ? true : false;
            if (btnPlay != null)
            {
                btnPlay.normalSprite = "dailybonus_board_btn_spinagain";
                btnPlay.disabledSprite = "dailybonus_board_btn_spinagain_none";
                btnPlay.isEnabled = tf;
            }
            BackButtonController.Inst.Resume();
            btnLobby.gameObject.SetActive(true);
        }
		// Slot i reads column chip{i+1}, so slot 0 shows chip1.
		for (int i = 0; i < Roulette.ItemNum; i++)
		{
			int spinChip = ISingleton<DBManager>.Inst.GetTable("daily_bonus").Get<int>(TableId, string.Format("chip{0}", i + 1));
			WinAmount[i] = spinChip;
			Roulette.SetText(i, string.Format("{0:N0}", spinChip));
        }

		if (LabelWin != null)
		{
			LabelWin.text = string.Empty;
		}

        DailySpin.SetActive(true);
        DailySpin.transform.rotation = Quaternion.Euler(Vector3.zero);
        DailyResultContoller.gameObject.SetActive(false);

        Roulette.Ready();
        isPlayed = false;

        Helper.LockExecute.UNLOCK("dailyspin_button");
    }

	/// <summary>
	/// Without a forced index, the spin goes through the server: the first daily spin when
	/// isDailyChips is 1, otherwise the retry request. The wheel only starts when the reply
	/// arrives.
	/// </summary>
	public void Play()
	{
        bool isForceWin = false;
		if (Roulette.ForceWinIdx != -1)
		{
            isForceWin = true;
		}

        if(isForceWin == false)
        {
            if (isPlayed)
                return;

            isPlayed = true;

            if (btnPlay != null)
            {
                btnPlay.isEnabled = false;
            }
        }

		animator.SetBool("Play", true);

        animatorLight.SetBool("FastLight", true);
        animatorLight.SetBool("SlowLight", false);
        animatorResultFocus.SetBool("Play", false);

        BackButtonController.Inst.Pause();
        if(isForceWin == false)
        {
            if (Main.Inst.gameManager.UserMgr.Get().isDailyChips == 1)
            {
                NetSender.Inst.Request_LobbyDailySpin();
            }
            else
            {
                NetSender.Inst.Request_LobbyDailySpinRetry();
            }
        }
        else
        {
            StartCoroutine(_Play(Roulette.ForceWinIdx));
        }
    }

    IEnumerator _Play(int winIdx)
	{
		yield return null;
		Roulette.Play(winIdx, OnComplete, OnUpdateSpin);
	}

	public override void OnReceiveNetwork(Param param)
	{
        // Only the two daily spin replies are handled. The reply sets the user's chips and tickets
        // and clears isDailyChips before the wheel turns, while the UI refresh waits for
        // DoOpenResult.
        if(param.netData.key == "lobbydailyspin" || param.netData.key == "lobbydailyspinretry")
        {
            if (param.netData.N == null)
                return;

            long characterChips = Util.toLong(param.netData.N["characterInfo"]["characterChips"].Value);
            long characterTicket = Util.toLong(param.netData.N["characterInfo"]["characterTicket"].Value);
            int recivedChips = param.netData.N["recivedChips"].AsInt;
            int selectedChips = param.netData.N["selectedChips"].AsInt;
            int multiplyPerDay = param.netData.N["multiplyPerDay"].AsInt;
            int chipPerFriend = param.netData.N["chipPerFriend"].AsInt;
            int maxChipPerFriend = param.netData.N["maxChipPerFriend"].AsInt;
            int maxBonusChips = param.netData.N["maxBonusChips"].AsInt; 
            int vipDailyBonusChips = param.netData.N["vipDailyBonusChips"].AsInt;
            int vipTierTableDailyBonus = param.netData.N["vipTierTableDailyBonus"].AsInt;
            

            int rewardChipId = param.netData.N["rewardChipId"].AsInt;

            // rewardChipId is 1-based, so a value of 3 lands on slot 2.
            int win = rewardChipId - 1;

            Debug.Log("WIN: " + win);

            Main.Inst.gameManager.UserMgr.Get().chip = characterChips;
            Main.Inst.gameManager.UserMgr.Get().ticket = characterTicket;
            Main.Inst.gameManager.UserMgr.Get().isDailyChips = 0;

            DB_VipTier vipdata = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(Main.Inst.gameManager.UserMgr.Get().vip));
            totalEarnChip = recivedChips;
            spinEarnChip = selectedChips;
            returnEarnChip = multiplyPerDay;
            friendEarnChip = chipPerFriend;
            maxFriendEarnChip = maxChipPerFriend;
            maxReturnEarnChip = maxBonusChips;
            this.vipDailyBonusChips = vipDailyBonusChips;
            vipDailyBonusPer = vipTierTableDailyBonus;

            StartCoroutine(_Play(win));
        }
    }

	/// <summary>
	/// Shows the won amount and switches the lights from fast to slow. The "##,#" format renders 0
	/// as an empty string.
	/// </summary>
	private void OnComplete(int idx)
	{
        if (coroutineDoOpenResult != null)
            return;

        Debug.Log("당첨: " + idx);

		if (LabelWin != null)
		{
			LabelWin.text = WinAmount[idx].ToString("##,#");
		}

        animatorLight.SetBool("FastLight", false);
        animatorLight.SetBool("SlowLight", true);

        coroutineDoOpenResult = StartCoroutine(DoOpenResult());
    }

    /// <summary>
    /// isForce snaps the wheel straight to WinIdx before the reveal. The last slot gets the
    /// mission-complete sound, the chip effect and a 3 s pause; other slots pause 1 s.
    /// OnUpdatedUserInfo then fires, and 0.8 s later the result panel opens with the stored
    /// breakdown.
    /// </summary>
    IEnumerator DoOpenResult(bool isForce = false)
    {
        isPlayLight = false;

        yield return null;

        if(isForce == true)
        {
            Roulette.ForceStop();
            Roulette.SetResultAngle();

            if (LabelWin != null)
            {
                LabelWin.text = WinAmount[Roulette.WinIdx].ToString("##,#");
            }
            yield return new WaitForEndOfFrame();
        }
        animatorResultFocus.SetBool("Play", true);

        if (Roulette.WinIdx == Roulette.ItemNum - 1)
        {
            AudioCommonManager.Inst.PlayAudio(AUDIO_ID.MISSIONCOMPLETE);
            WinChipEffectController.Inst.Play(4);
            yield return new WaitForSeconds(3f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        GameBehaviour.Trigger("OnUpdatedUserInfo");

        yield return new WaitForSeconds(0.8f);

        animator.SetBool("Show Result", true);
        animator.SetBool("Collect", false);
        animator.SetBool("Play", false);

        DailyResultContoller.Open(this, TableId, totalEarnChip, spinEarnChip, returnEarnChip, friendEarnChip, maxReturnEarnChip, maxFriendEarnChip, vipDailyBonusChips, vipDailyBonusPer);

        coroutineDoOpenResult = null;
    }

    /// <summary>
    /// Acts only when the slot under the pointer changes. A change more than 0.1 s after the last
    /// restart replays the pin sound once. Faster changes set it looping if it has stopped, so
    /// rapid spinning gives a continuous sound.
    /// </summary>
    private void OnUpdateSpin(int idx)
	{
		if (isPlayed == false)
			return;

        if (idx != lastIdx)
        {
            if (LabelWin != null)
            {
                LabelWin.text = WinAmount[idx].ToString("##,#");
            }

            lastIdx = idx;

            if (UnityEngine.Time.realtimeSinceStartup - lastAudioTime > 0.1f)
            {
                lastAudioTime = UnityEngine.Time.realtimeSinceStartup;
                audioSourcePin.Stop();
                audioSourcePin.loop = false;
                audioSourcePin.Play();
            }
            else if (!audioSourcePin.isPlaying)
            {
                audioSourcePin.loop = true;
                audioSourcePin.Play();
            }
        }
	}

	/// <summary>
	/// Scales chip by the roulette_reward percent in vip_tier row vip+1: chip 1000 at 150 percent
	/// gives 1500.
	/// </summary>
	private int ConvChip(int chip)
	{
		int vip = Main.Inst.gameManager.UserMgr.Get().vip;
		int percent = ISingleton<DBManager>.Inst.GetTable("vip_tier").Get<int>(vip + 1, "roulette_reward");
		float ratio = percent / 100.0f;
		return (int)Mathf.Round(chip * ratio);
	}

	/// <summary>
	/// Returns early when LOCK refuses the dailyspin_buttonlobby key, so repeated clicks do not run
	/// GoLobby again.
	/// </summary>
	public void OnClick_Lobby()
	{
        if (!Helper.LockExecute.LOCK("dailyspin_buttonlobby", 10f))
        {
            return;
        }

        WinChipEffectController.CLOSE();

        GoLobby();
	}

    /// <summary>
    /// Also serves as the back button handler registered in Start. It unregisters itself before
    /// closing the lobby window behind a fade.
    /// </summary>
    private void GoLobby()
    {
        BackButtonController.Inst.Unregister(this);
        BackButtonController.Inst.Pause();

        Main.FadeCall(LobbyWindowController.CLOSE);

        WinChipEffectController.CLOSE();
    }
}
