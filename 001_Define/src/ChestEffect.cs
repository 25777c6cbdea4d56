/*
 * Plays the object's legacy Animation clip once for a big win or jackpot, and stops the effect as
 * soon as the clip has finished while the effect is marked playing.
 */
using UnityEngine;

public class ChestEffect : WinEffectController
{
	private Animation anim;
	void Start()
	{
		anim = GetComponent<Animation>();
		StopEffect();
	}

	void Update()
	{
		if(isPlay && !anim.isPlaying)
		{
			StopEffect();
		}
	}

	protected override void StopEffect()
	{
		base.StopEffect();
		anim.Stop();
	}

	protected override void OnBigwinEffect()
	{
		Play();
	}
	
	protected override void OnJackpotEffect()
	{
		Play();
	}

	protected override void PlayAnimation()
	{
		base.PlayAnimation();

		anim.wrapMode = WrapMode.Once;
		anim[anim.clip.name].time = 0;
		anim.Play();
	}
}
