/*
 * Base class for win effects. OnPlay takes a grade from either grade enum and calls the matching
 * virtual hook, but only when that grade's public flag is set. If a manager is assigned, the
 * request goes through it so that priority decides whether the effect plays now. Play does the
 * same for PlayAnimation. StopEffect clears the stored grade and the playing state, and it is also
 * the stop callback the manager holds.
 */
using UnityEngine;
using Define;
using GameRule = Define.GameRule;

public class WinEffectController : MonoBehaviour
{
	/// <summary>
	/// Set only in PlayAnimation and cleared in StopEffect. The grade hooks do not set it unless a
	/// subclass calls PlayAnimation, and the manager reads it through IsPlaying.
	/// </summary>
	protected bool isPlay	= false;
	/// <summary>
	/// These flags decide which grade hooks may run at all; a grade whose flag is false plays
	/// nothing.
	/// </summary>
	public bool	normalPlay	= false;
	public bool	candlePlay	= false;
	public bool	winPlay		= false;
	public bool	bigwinPlay	= false;
	public bool	jackpotPlay	= false;

	/// <summary>
	/// Read by the manager: higher values block lower ones that are playing, and a negative value
	/// opts out of the arbitration.
	/// </summary>
	public int priority;

	/// <summary>
	/// Optional; when it is left null, effects play at once with no priority check.
	/// </summary>
	[SerializeField]
	private WinEffectControllerManager effectControllerMng;

	protected GameRule.WIN_GRADE grade;
	protected	GameRule.NEW_WINGRADE newGrade;

	public	bool	IsPlaying() { return isPlay; }

	/// <summary>
	/// With a manager, this controller is registered first and then played only if IsPlayable
	/// allows it.
	/// </summary>
	public	virtual	void	OnPlay(GameRule.WIN_GRADE winGrade)
	{
		if (effectControllerMng == null)
		{
			PlayWithWinGrade(winGrade);
		}
		else
		{
			effectControllerMng.Add(this, PlayWithWinGrade, StopEffect, winGrade);
		}
	}

	public	virtual	void	OnPlay(GameRule.NEW_WINGRADE winGrade)
	{
		if (effectControllerMng == null)
		{
			PlayWithNewWinGrade(winGrade);
		}
		else
		{
			effectControllerMng.Add(this, PlayWithNewWinGrade, StopEffect, winGrade);
		}
	}

	private void PlayWithWinGrade(GameRule.WIN_GRADE winGrade)
	{
		grade = winGrade;
		switch(grade)
		{
		case GameRule.WIN_GRADE.NONE :																										break;
		// NORMAL and CANDLE exist only in the old enum; the new enum never reaches these hooks.
		case GameRule.WIN_GRADE.NORMAL :	if (normalPlay)		{	OnNormalEffect();	}													break;
		case GameRule.WIN_GRADE.CANDLE :	if (candlePlay)		{	OnCandleEffect();	}													break;
		case GameRule.WIN_GRADE.WIN	 :		if (winPlay)		{	OnWinEffect();		}													break;
		case GameRule.WIN_GRADE.BIGWIN :	if (bigwinPlay)		{	OnBigwinEffect();	}													break;
		case GameRule.WIN_GRADE.JACKPOT :	if (jackpotPlay)	{	OnJackpotEffect();	}													break;				
		}
	}
		
	private void PlayWithNewWinGrade(GameRule.NEW_WINGRADE winGrade)
	{
		newGrade = winGrade;
		switch(newGrade)
		{
		case GameRule.NEW_WINGRADE.NONE :																									break;
		// Several new grades share a hook. BIGWIN, SUPER_BIGWIN and MEGA_WIN use the big-win hook,
		// and SUPER_MEGAWIN through MEGA_JACKPOT use the jackpot hook.
		case GameRule.NEW_WINGRADE.WIN :				if (winPlay)		{	OnWinEffect();		}											break;
		case GameRule.NEW_WINGRADE.BIGWIN :				
		case GameRule.NEW_WINGRADE.SUPER_BIGWIN :		
		case GameRule.NEW_WINGRADE.MEGA_WIN :			if (bigwinPlay)		{	OnBigwinEffect();	}											break;
		case GameRule.NEW_WINGRADE.SUPER_MEGAWIN :			
		case GameRule.NEW_WINGRADE.EPIC_WIN :				
		case GameRule.NEW_WINGRADE.MINI_JACKPOT :				
		case GameRule.NEW_WINGRADE.MINOR_JACKPOT :				
		case GameRule.NEW_WINGRADE.MAJOR_JACKPOT :				
		case GameRule.NEW_WINGRADE.MEGA_JACKPOT :		if (jackpotPlay)	{	OnJackpotEffect();	}											break;	
		}
	}

	/// <summary>
	/// Parameterless wrappers that each request one fixed old-enum grade.
	/// </summary>
	private void ONNORMAL()		{	OnPlay(GameRule.WIN_GRADE.NORMAL);		}									

	private void ONCANDLE()		{	OnPlay(GameRule.WIN_GRADE.CANDLE);		}	

	private void ONWIN()		{	OnPlay(GameRule.WIN_GRADE.WIN);			}

	private void ONBIGWIN()		{	OnPlay(GameRule.WIN_GRADE.BIGWIN);		}

	private void ONJACKPOT()	{	OnPlay(GameRule.WIN_GRADE.JACKPOT);		}					

	/// <summary>
	/// Empty by default, so a subclass shows something only for the hooks it overrides.
	/// </summary>
	protected virtual void OnNormalEffect()		{																	}									

	protected virtual void OnCandleEffect()		{																	}

	protected virtual void OnWinEffect()		{																	}

	protected virtual void OnBigwinEffect()		{																	}

	protected virtual void OnJackpotEffect()	{																	}

	/// <summary>
	/// Overrides must call this base version to clear isPlay, or the manager keeps treating the
	/// effect as playing.
	/// </summary>
	protected virtual void StopEffect()
	{
		grade = GameRule.WIN_GRADE.NONE;
		newGrade = GameRule.NEW_WINGRADE.NONE;
		isPlay = false;
	}

	/// <summary>
	/// The manager path lets a higher-priority effect block the animation or stop the ones below
	/// it.
	/// </summary>
	public void Play()
	{
		if (effectControllerMng == null)
		{
			PlayAnimation();
		}
		else
		{
			effectControllerMng.Add(this, PlayAnimation, StopEffect);
		}
	}

	protected virtual void PlayAnimation()
	{
		isPlay = true;
	}
}
