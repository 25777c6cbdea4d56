/*
 * Shows the title object for a WIN, BIGWIN or JACKPOT grade. Start finds the children named for
 * each grade, hides them and maps each grade to its child. A grade hook records winType, and
 * PlayAnimation turns that child on and plays its WinTitleAnimator. Update waits for the animator
 * to finish, then schedules popups and hides the title through StopEffect. The jackpot hook also
 * counts the won amount up from zero with iTween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Define;
using GameRule = Define.GameRule;

public class WinTitleEffect : WinEffectController
{
	/// <summary>
	/// Only grades whose child was found get an entry, so any other grade shows nothing.
	/// </summary>
	Dictionary<GameRule.WIN_GRADE, Transform> dicWinTitle;

	GameRule.WIN_GRADE winType;
	WinTitleAnimator currentAni;
	tk2dTextMesh jackpotMoney;

	void Start()
	{
		dicWinTitle = new Dictionary<GameRule.WIN_GRADE, Transform>();

		//Find Prefabs
		Transform winGO = transform.FindChild("Win");
		if ( winGO != null )
		{
			winGO.gameObject.SetActive( false );
			dicWinTitle.Add( GameRule.WIN_GRADE.WIN, winGO );
		}

		Transform bigwinGO = transform.FindChild("BigWin");
		if ( bigwinGO != null )
		{
			bigwinGO.gameObject.SetActive( false );
			dicWinTitle.Add( GameRule.WIN_GRADE.BIGWIN, bigwinGO );
		}

		Transform jackpotGO = transform.FindChild("JackPot");
		if ( jackpotGO != null )
		{
			jackpotGO.gameObject.SetActive( false );
			dicWinTitle.Add( GameRule.WIN_GRADE.JACKPOT, jackpotGO );
		}

		// This text mesh under the jackpot child receives the counting values from ChangeValue.
		jackpotMoney = jackpotGO.Find("Label/WinMoney/TextMesh").GetComponent<tk2dTextMesh>();

		winType = GameRule.WIN_GRADE.NONE;
	}

	void Update()
	{
		if (isPlay)
		{
			// With no animator to watch, the effect stops on the next frame.
			if (currentAni == null)
			{
				StopEffect();
				return;
			}
			
			// Popups are requested before the title is hidden.
			if (currentAni.IsPlaying == false)
			{
				ShowNpc();
				StopEffect();
			}
		}
	}

	void ShowNpc()
	{
		// Only JACKPOT reserves an NPC popup, but RequestShow runs for every grade.
		switch(winType)
		{
		case GameRule.WIN_GRADE.JACKPOT:
			Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc, new NpcManager.InitData(NpcManager.SituationType.JackPot));
			break;
		}

		Main.Inst.popupScheduler.RequestShow();
	}

	/// <summary>
	/// Normal grades show no title; this override stays empty on purpose.
	/// </summary>
	protected override void OnNormalEffect()
	{
	}

	protected override void OnWinEffect()
	{
		winType = GameRule.WIN_GRADE.WIN;
		PlayAnimation();
	}

	protected override void OnBigwinEffect()
	{
		winType = GameRule.WIN_GRADE.BIGWIN;
		PlayAnimation();
	}

	protected override void OnJackpotEffect()
	{
		winType = GameRule.WIN_GRADE.JACKPOT;

		// Falls back to 1000 when there is no slot manager; otherwise Won is truncated to int.
		int curWon = 1000;
		if(Main.Inst.slotManager != null)
			curWon = (int)Main.Inst.slotManager.Won;

		Hashtable htNum = new Hashtable();
		htNum.Add("from", 0);
		htNum.Add("to", curWon);
		float time = 2.5f;
		htNum.Add("time", time);
		htNum.Add("onupdate", "ChangeValue");
		// iTween sends ChangeValue to this GameObject each frame with values going from 0 to the
		// won amount over 2.5 seconds.
		iTween.ValueTo(this.gameObject, htNum);
		
		PlayAnimation();
	}

	protected override void PlayAnimation()
	{
		// isPlay is set before the lookup, so Update starts watching currentAni at once.
		base.PlayAnimation();

		if (dicWinTitle.ContainsKey(winType))
		{
			dicWinTitle[winType].gameObject.SetActive(true);
			currentAni = dicWinTitle[winType].GetComponent<WinTitleAnimator>();
			if (currentAni != null)
				currentAni.Play();
		}
	}

	protected override void StopEffect()
	{
		base.StopEffect();

		StopAllEffects();
	}
		
	/// <summary>
	/// Hides only the child for the current winType, then resets it to NONE so that a repeated call
	/// does nothing.
	/// </summary>
	public void StopAllEffects()
	{
		if (dicWinTitle.ContainsKey(winType))
		{
			dicWinTitle[winType].gameObject.SetActive(false);
		}

		winType = GameRule.WIN_GRADE.NONE;
	}

	void ChangeValue(int newVAlue)
	{
		// The custom format adds group separators and keeps at least one digit: 1234567 shows as
		// 1,234,567 and 0 as 0.
		jackpotMoney.text = newVAlue.ToString("###,###,###,##0");
	}

	public	void	StopPlay()
	{
		// Calls SetTouch(true) on the animator of the title that is currently shown, if it has
		// one.
		if (dicWinTitle.ContainsKey(winType))
		{
			WinTitleAnimator ani = dicWinTitle[winType].gameObject.GetComponent<WinTitleAnimator>();
			if (ani != null)
			{
				ani.SetTouch(true);
			}
		}
	}
}
