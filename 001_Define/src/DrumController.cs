/*
 * Plays one legacy Animation clip once for any win grade and, on stop, jumps that clip to its end
 * pose. Clip names are collected in the Animation's enumeration order, and the clip at index 1 is
 * used, so at least two clips are needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrumController : WinEffectController
{
	Animation anim;
	List<string> clipNames;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();
		clipNames = new System.Collections.Generic.List<string>();
		foreach (AnimationState state in anim)
		{
			clipNames.Add( state.name );
		}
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
		base.StopEffect ();

		string clipName = "";
		// Only the four win grades are handled; any other grade returns before touching the clip.
		switch(grade)
		{
		case Define.GameRule.WIN_GRADE.CANDLE:
		case Define.GameRule.WIN_GRADE.WIN:
			clipName = clipNames[1];
			break;
		case Define.GameRule.WIN_GRADE.BIGWIN:
		case Define.GameRule.WIN_GRADE.JACKPOT:
			clipName = clipNames[1];
			break;
		default:
			return;
		}
		// A normalized time of 1 jumps the clip to its last frame, so the drum rests on its end
		// pose.
		anim[clipName].normalizedTime = 1f;
	}

	protected override void OnCandleEffect()
	{
		PlayAnimation();
	}

	protected override void OnWinEffect()
	{
		PlayAnimation();
	}
	
	protected override void OnBigwinEffect()
	{
		PlayAnimation();
	}
	
	protected override void OnJackpotEffect()
	{
		PlayAnimation();
	}
	
	protected override void PlayAnimation()
	{
		base.PlayAnimation();

		anim.wrapMode = WrapMode.Once;
		string clipName = clipNames[1];
		anim[clipName].time = 0;
		anim.Play(clipName);
	}
}
