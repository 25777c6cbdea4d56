/*
 * Plays a chain of animators one after another for a win, within a time limit. PlayProcess resets
 * everything, starts the life timer, plays a forecast sound and starts the first animator after an
 * optional delay. Each OnAnimatorFinished call moves to the next animator until the list runs out.
 * The effect stops when the timer expires, the list ends, or the current animator leaves its
 * "play" state.
 */
using UnityEngine;
using System.Collections;

public class DefaultHintController : WinEffectController
{
	public float hintLifeTime;
	public Animator[] animators;

	private Animator current;
	[SerializeField]
	private float delayTime = 0;
	private float currentHintLifeTime = 0;
	private bool isAnimPlay = false;

	private int index = -1;

	/// <summary>
	/// 100 means no ForecastController was found; Start lowers it to the smallest forecastId on
	/// this object.
	/// </summary>
	private int minForecastId = 100;

	void Awake()
	{
		gameObject.tag = "WinEffect";
	}
	// Use this for initialization
	void Start () {
		ForecastController[] cs = GetComponents<ForecastController>();
		if(cs.Length > 0)
		{
			for(var i = 0; i < cs.Length; i++)
			{
				if(minForecastId > cs[i].forecastId)
				{
					minForecastId = cs[i].forecastId;
				}
			}
		}
	}

	void Update()
	{
		if(currentHintLifeTime > 0)
		{
			currentHintLifeTime -= Time.deltaTime;
			if(currentHintLifeTime <= 0)
			{
				StopEffect();
			}
		}
		
		//마지막 애니메이션이 끝나면 종료 시킨다
		if(current != null && isPlay)
		{
			// isAnimPlay is set one frame after play starts, so the animator gets a frame to enter
			// "play" before this check can stop the effect.
			if(isAnimPlay == true)
			{
				if(!current.GetCurrentAnimatorStateInfo(0).IsName("play"))
				{
					StopEffect();
					return;
				}
			}

			if(isAnimPlay == false)
			{
				isAnimPlay = true;
			}
		}
	}
	
	//one animator call, 
	public void OnAnimatorFinished()
	{
		++index;
		if(index >= animators.Length)
		{
			current = null;
			isPlay = false;
			StopEffect();
		}
		else
		{
			isAnimPlay = false;
			current = animators[index];
			current.Play("play", -1, 0);
		}
	}
	
	protected override void OnBigwinEffect()
	{
		PlayAnimation();
	}
	
	protected override void OnJackpotEffect()
	{
		PlayAnimation();
	}

    protected override void OnWinEffect()
    {
        PlayAnimation();
    }

    protected override void OnCandleEffect()
    {
        PlayAnimation();
    }

	protected override void StopEffect()
	{
		base.StopEffect();
			
		StopAllCoroutines ();
		StopAll ();
		current = null;
	}
	
	protected override void PlayAnimation()
	{
		if( !gameObject.activeInHierarchy )
			return;

		StopAll ();
		PlayProcess ();
	}

	void StopAll()
	{
		foreach (Animator animtor in animators)
		{
			animtor.Play("idle", -1, 0);
		}
	}

	void PlayProcess()
	{
		// StopEffect comes first because it also stops the PlayAnim coroutine and idles every
		// animator; the life timer is set after it.
		StopEffect ();

		currentHintLifeTime = hintLifeTime;
		if(animators == null || animators.Length <= 0)
			return;
		
		//start
		index = 0;
		current = animators[index];

		
		if(minForecastId != 100)
		{
			// Maps the forecast id to an audio entry. Example: minForecastId 1 gives AUDIO_TYPE
			// value 10, and 3 gives 12.
			GameBehaviour.Trigger("OnPlayAudio", (AUDIO_TYPE)(10 + minForecastId - 1));
		}

		StartCoroutine(PlayAnim());
	}

	private IEnumerator PlayAnim()
	{
		if(delayTime > 0)
		{
			yield return new WaitForSeconds(delayTime);
		}

		isAnimPlay = false;
		isPlay = true;
		
		current.Play("play", -1, 0);
	}
}
