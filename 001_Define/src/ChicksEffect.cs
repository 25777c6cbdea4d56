/*
 * Shows the animator's object and restarts the chick move state for a big win, jackpot or direct
 * play. Update hides the object again once the animator reaches the Idle state.
 */
using UnityEngine;

public class ChicksEffect : WinEffectController
{
	public Animator aniamtor;
	void Start()
	{
		aniamtor.gameObject.SetActive(false);
	}

	void Update()
	{
		if(aniamtor.gameObject.activeSelf)
		{
			// Assumes the move state returns to Idle on its own; reaching Idle is the only end
			// condition here.
			if(aniamtor.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle"))
			{
				StopEffect();
			}
		}
	}

	protected override void OnBigwinEffect()
	{
		aniamtor.gameObject.SetActive(true);
		aniamtor.Play("Base Layer.ChickAnim_Move", -1, 0);
	}
	
	protected override void OnJackpotEffect()
	{
		aniamtor.gameObject.SetActive(true);
		aniamtor.Play("Base Layer.ChickAnim_Move", -1, 0);
	}

	protected override void StopEffect()
	{
		base.StopEffect();
		aniamtor.gameObject.SetActive(false);
	}

	protected override void PlayAnimation()
	{
		base.PlayAnimation();

		aniamtor.gameObject.SetActive(true);
		aniamtor.Play("Base Layer.ChickAnim_Move", -1, 0);
	}
}
