/*
 * Drives the child particle systems as a win effect. Each grade hook sets a countdown and an
 * emission rate, then turns on the particles and the child camera. Update counts the timer down
 * and stops emission when it drops below zero. Two seconds later StopAfterPlay hides everything
 * through StopEffect, unless a new effect has restarted the timer in the meantime. A duration of 0
 * turns off that grade.
 */
using UnityEngine;
using System.Collections;

public class WinChipParticle : WinEffectController
{
	private ParticleSystem[] particles;
	private Camera particleCam;
	
	public int normalDuration;
	public int normalEmission;
	public int candleDuration;
	public int candleEmission;
	public int winDuration = 3;
	public int winEmission = 3;
	public int bigwinDuration = 5;
	public int bigwinEmission = 7;
	public int jackpotDuration = 5;
	public int jackpotEmission = 10;
	/// <summary>
	/// Seconds left in the current effect; any negative value means idle, and Update then does
	/// nothing.
	/// </summary>
	private float time = -1f;
	
	void Start()
	{
		// Passing true also collects inactive children, which StopEffect deactivates and the hooks
		// reactivate.
		particles = GetComponentsInChildren<ParticleSystem>(true);
		particleCam = GetComponentInChildren<Camera>();
		
		if (particleCam)
		{
			// The particle camera stays hidden until a grade hook turns it on.
			particleCam.gameObject.SetActive(false);
		}
	}
	
	void Update()
	{
		if (time < 0)
			return;
		
		time -= Time.deltaTime;
		
		// Runs only on the frame the timer crosses zero, because later frames return early at the
		// check above, so only one coroutine starts per effect.
		if (time < 0)
		{
			foreach (ParticleSystem ps in particles)
			{
				ps.Stop();
			}
			
			StartCoroutine(StopAfterPlay());
		}
	}
	
	IEnumerator StopAfterPlay()
	{
		yield return new WaitForSeconds(2f);
		
		// A hook called during the two-second wait sets time positive again, and that new effect
		// is then left running.
		if (time < 0)
			StopEffect();
	}
	
	/// <summary>
	/// time is set inside the loop, so with no particle systems the timer is never started and
	/// Update keeps idling.
	/// </summary>
	protected override void OnNormalEffect()
	{
		if (normalDuration == 0)
			return;

		if (particleCam)
		{
			particleCam.gameObject.SetActive(true);
		}
		
		foreach(ParticleSystem ps in particles)
		{
			time =  normalDuration;
			
			// Every system gets the same rate; the rate and the duration are separate Inspector
			// values for each grade.
			ps.emissionRate = normalEmission;
			ps.gameObject.SetActive(true);
		}
	}
	
	protected override void OnCandleEffect()
	{
		if (candleDuration == 0)
			return;

		if (particleCam)
		{
			particleCam.gameObject.SetActive(true);
		}
		
		foreach(ParticleSystem ps in particles)
		{
			time = candleDuration;
			
			ps.emissionRate = candleEmission;
			ps.gameObject.SetActive(true);
		}
	}
	
	protected override void OnWinEffect()
	{
		if (winDuration == 0)
			return;

		if (particleCam)
		{
			particleCam.gameObject.SetActive(true);
		}
		
		foreach(ParticleSystem ps in particles)
		{
			time = winDuration;
			
			ps.emissionRate = winEmission;
			ps.gameObject.SetActive(true);
		}
	}
	
	protected override void OnBigwinEffect()
	{
		if (bigwinDuration == 0)
			return;

		if (particleCam)
		{
			particleCam.gameObject.SetActive(true);
		}
		
		foreach(ParticleSystem ps in particles)
		{
			time = bigwinDuration;
			
			ps.emissionRate = bigwinEmission;
			ps.gameObject.SetActive(true);
		}
	}
	
	protected override void OnJackpotEffect()
	{
		if (jackpotDuration == 0)
			return;

		if (particleCam)
		{
			particleCam.gameObject.SetActive(true);
		}
		
		foreach(ParticleSystem ps in particles)
		{
			time = jackpotDuration;
			
			ps.emissionRate = jackpotEmission;
			ps.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Resets the base grade and play state, then hides the particles and the camera until the next
	/// hook.
	/// </summary>
	protected override void StopEffect()
	{
		base.StopEffect();
		
		foreach(ParticleSystem ps in particles)
		{
			ps.gameObject.SetActive(false);
		}
		
		if (particleCam)
		{
			particleCam.gameObject.SetActive(false);
		}
	}
}
