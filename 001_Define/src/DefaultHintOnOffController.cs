/*
 * Switches a set of hint objects on for a big win or jackpot, after an optional delay, and off
 * again after hintLifeTime seconds. When a linked effect controller is set, the hints are also
 * switched off once no particle system in them is playing and the linked effect has finished. The
 * forecast sound plays at once, before the delay.
 */
using UnityEngine;

public class DefaultHintOnOffController : WinEffectController
{
	[SerializeField]
	private float delayTime = 0;
	[SerializeField]
	private GameObject[] hintObjects;
	[SerializeField]
	private WinEffectController linkedEffectController;
	[SerializeField]
	private float hintLifeTime = 6f;
	private float currentHintLifeTime = 0;

	/// <summary>
	/// 100 means no ForecastController was found; Start keeps the smallest forecastId on this
	/// object.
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
		if(linkedEffectController != null && isPlay)
		{
			//파티클 중에서 하나라도 실행중인 것이 있으면 완료 처리하지 않고 숨기지 않는다.
			for(var i = 0; i < hintObjects.Length; i++)
			{
				// Only the first ParticleSystem under each hint object is checked.
				ParticleSystem p = hintObjects[i].GetComponentInChildren<ParticleSystem>();
				if(p != null && p.isPlaying)
				{
					return;
				}
			}
			
			//연결된 효과가 실행중이면 완료 시키지 않는다
			if(linkedEffectController != null && linkedEffectController.IsPlaying())
			{
				return;
			}
			
			StopEffect();
		}
	}
	
	//one animator call, 
	public void OnAnimatorFinished()
	{
	}
	
	protected override void OnBigwinEffect()
	{
		PlayAnimation();
	}
	
	protected override void OnJackpotEffect()
	{
		PlayAnimation();
	}

	protected override void StopEffect()
	{
		base.StopEffect();
		
		StopAll ();
	}
	
	protected override void PlayAnimation()
	{
		base.PlayAnimation();

		if( !gameObject.activeInHierarchy )
			return;

		StopAll ();
		
		if(minForecastId != 100)
		{
			GameBehaviour.Trigger("OnPlayAudio", (AUDIO_TYPE)(10 + minForecastId - 1));
		}

		if( delayTime > 0 )
			Helper.Util.DelayAction(this, delayTime, ()=> { PlayProcess(); });
		else
			PlayProcess();
	}
	
	void StopAll()
	{
		for (var i = 0; i < hintObjects.Length; i++)
		{
			hintObjects[i].SetActive(false);
		}
		
		// Zeroing the timer stops the countdown in Update, so a hidden hint is not stopped a
		// second time.
		currentHintLifeTime = 0;
	}
	
	void PlayProcess()
	{	
		isPlay = true;
		// Because isPlay is set only here, the linked completion check in Update stays idle during
		// the delay.
		currentHintLifeTime = hintLifeTime;
		for (var i = 0; i < hintObjects.Length; i++)
		{
			hintObjects[i].SetActive(true);
		}
	}
}
