/*
 * Plays one Animation for big wins, jackpots or a plain Play call. Update calls StopEffect on
 * every frame the clip is not playing, which keeps resetting the base state while idle. Only the
 * PlayAnimation path marks the effect as playing; the grade hooks only start the clip.
 */
using UnityEngine;

public class WindowPigEffect : WinEffectController 
{
	public Animation AniPig;

	void Start()
	{
	}
	void Update()
	{
		// The clip's own length decides when the effect ends; the check repeats every idle frame.
		if (!AniPig.isPlaying) StopEffect();
	}

	protected override void OnBigwinEffect()
	{
		AniPig.Play();
		Debug.Log("WindowPigEffect.PlayAnimation()");
	}

	protected override void OnJackpotEffect()
	{
		AniPig.Play();
		Debug.Log("WindowPigEffect.PlayAnimation()");
	}
		
	protected override void StopEffect()
	{
		base.StopEffect();
	}

	protected override void PlayAnimation()
	{
		base.PlayAnimation();

		AniPig.Play();
		Debug.Log("WindowPigEffect.PlayAnimation()");
	}
}
