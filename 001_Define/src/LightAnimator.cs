/*
 * Fades a row of child lights through their UISprite alpha with NGUI TweenAlpha. Start collects
 * every descendant transform, drops its own, sorts them by name and zeroes their alpha, and each
 * light's sorted index then sets its start delay. PlayAnimation and PlayAnimation2 start ping-pong
 * tweens with staggered delays. PlayAndStop runs one coroutine per light that fades in and out for
 * a set time. StopAnimation halts all coroutines and blanks the lights, and keys A, S, D, R and W
 * trigger these from Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightAnimator : MonoBehaviour 
{
	private int current;
	/// <summary>
	/// Length of one fade in seconds; delayTime is clamped down to it whenever an animation starts.
	/// </summary>
	public float durationTime = 0.5f;
	public float delayTime = 0.5f;
	/// <summary>
	/// Total run time passed to PlayAndStop by the R and W keys.
	/// </summary>
	public float fullTime = 5f;
	List<Transform> listLight = new List<Transform> ();

	// Use this for initialization
	void Start ()
	{
		// Passing true includes inactive descendants. Every collected transform is expected to
		// carry a UISprite, because its alpha is set below.
		this.GetComponentsInChildren<Transform> (true, listLight);
		listLight.Remove (this.transform);
		// Null names sort first; the rest use string.CompareTo, so "Light10" sorts before
		// "Light2".
		listLight.Sort (delegate (Transform x, Transform y) {
			if (x.name == null && y.name == null) return 0;
			else if (x.name == null) return -1;
			else if (y.name == null) return 1;
			else return x.name.CompareTo (y.name);
		});

		foreach (Transform tx in listLight) {
			tx.GetComponent<UISprite> ().alpha = 0f;
		}

	}

	void Update()
	{
		if (Input.GetKeyUp (KeyCode.A))
			PlayAnimation ();
		
		if (Input.GetKeyUp (KeyCode.S))
			PlayAnimation2 ();

		if (Input.GetKeyUp (KeyCode.D))
			StopAnimation ();

		if (Input.GetKeyUp (KeyCode.R))
			PlayAndStop (1, fullTime);

		if (Input.GetKeyUp (KeyCode.W))
			PlayAndStop (2, fullTime);
	}

	public void PlayAndStop(int type, float time)
	{
		int maxcount = listLight.Count;

		for (int idx = 0; idx < maxcount; idx++) {
		
			StartCoroutine(PlayAnimationEach(idx, type, time));
		}

	}


	IEnumerator PlayAnimationEach(int idx, int type, float time)
	{
		if (delayTime > durationTime)
			delayTime = durationTime;

		float startTime = 0;
		TweenAlpha twAlpha = listLight [idx].GetComponent<TweenAlpha> ();
		if (twAlpha == null) {
			twAlpha = listLight [idx].gameObject.AddComponent<TweenAlpha> ();
		}

		float delayfirst = 0;
		// Type 1 delays grow with index (delayTime 0.5, idx 3 gives 1.5 s). Other types wrap at
		// twice the duration: with duration 0.5, 1.5 % 1.0 gives 0.5.
		if (type == 1)
			delayfirst = (idx * delayTime);
		else
			delayfirst = (idx * delayTime) % (durationTime * 2);

		// Each pass is a fade-in followed by a fade-out. Passes start while time is left, so the
		// last one can run past it: time 5, duration 0.5 and a first delay of 1.5 end at 2.5, 3.5,
		// 4.5 and 5.5.
		while (startTime < time) {
			twAlpha.from = 0;
			twAlpha.to = 1;
			twAlpha.style = UITweener.Style.Once;
			twAlpha.duration = durationTime;
			twAlpha.delay = delayfirst;
			twAlpha.PlayForward ();
			twAlpha.ResetToBeginning ();
			twAlpha.enabled = true;

			yield return new WaitForSeconds (delayfirst + durationTime);

			startTime = startTime + (delayfirst + durationTime);
			// Only the first pass waits for the stagger delay.
			delayfirst = 0;

			twAlpha.delay = delayfirst;
			twAlpha.PlayReverse ();
			twAlpha.ResetToBeginning ();
			twAlpha.enabled = true;

			yield return new WaitForSeconds (durationTime);
			startTime = startTime + durationTime;
		}
	}

	/// <summary>
	/// Starts one of the endless animations and stops everything after time; a type other than 1 or
	/// 2 only waits and stops.
	/// </summary>
	IEnumerator PlayStop(int type, float time)
	{
		if (type == 1)
			PlayAnimation ();
		else if (type == 2)
			PlayAnimation2 ();

		yield return new WaitForSeconds (time);
		StopAnimation ();
	}

	public void StopAnimation()
	{
		// This also ends any PlayAndStop or PlayStop coroutine of this component.
		StopAllCoroutines ();
		int maxcount = listLight.Count;

		for (int i = 0; i < maxcount; i++) {
			TweenAlpha twAlpha = listLight [i].GetComponent<TweenAlpha> ();
			if (twAlpha == null) {
				twAlpha = listLight [i].gameObject.AddComponent<TweenAlpha> ();
			}

			twAlpha.PlayForward ();
			twAlpha.ResetToBeginning ();
			twAlpha.enabled = false;

			// Alpha is forced to 0 after the tween is disabled, so every light ends dark whatever
			// the tween state was.
			listLight[i].GetComponent<UISprite>().alpha = 0f;
		}
	}

	public void PlayAnimation()
	{
		if (delayTime > durationTime)
			delayTime = durationTime;

		int maxcount = listLight.Count;
		for (int i = 0; i < maxcount; i++) {
			TweenAlpha twAlpha = listLight [i].GetComponent<TweenAlpha> ();
			if (twAlpha == null) {
				twAlpha = listLight [i].gameObject.AddComponent<TweenAlpha> ();
			}
			twAlpha.from = 0;
			twAlpha.to = 1;
			// PingPong repeats until StopAnimation; light i starts after i * delayTime, e.g. light
			// 4 after 2.0 s with delayTime 0.5.
			twAlpha.style = UITweener.Style.PingPong;
			twAlpha.duration = durationTime;
			twAlpha.delay = (i * delayTime);
			twAlpha.PlayForward ();
			twAlpha.ResetToBeginning ();
			twAlpha.enabled = true;
		}
	}

	public void PlayAnimation2()
	{
		if (delayTime > durationTime)
			delayTime = durationTime;

		int maxcount = listLight.Count;
		for (int i = 0; i < maxcount; i++) {
			TweenAlpha twAlpha = listLight [i].GetComponent<TweenAlpha> ();
			if (twAlpha == null) {
				twAlpha = listLight [i].gameObject.AddComponent<TweenAlpha> ();
			}
			
			twAlpha.from = 0;
			twAlpha.to = 1;
			twAlpha.style = UITweener.Style.PingPong;
			twAlpha.duration = durationTime;
			// With duration 0.5 and delayTime 0.5, the delays run 0, 0.5, 0, 0.5…, so neighbouring
			// lights alternate.
			twAlpha.delay = (i * delayTime) % (durationTime * 2);
			twAlpha.PlayForward ();
			twAlpha.ResetToBeginning ();
			twAlpha.enabled = true;
		}
	}

	/// <summary>
	/// Every 0.1 s this starts a ping-pong tween on the next light, wrapping to the first, and it
	/// never ends.
	/// </summary>
	IEnumerator Play()
	{
		int maxcount = listLight.Count;
		current = 0;

		while (true) {
			if (current >= maxcount)
				current = 0;
			TweenAlpha twAlpha = listLight [current].GetComponent<TweenAlpha> ();
			if (twAlpha == null) {
				twAlpha = listLight [current].gameObject.AddComponent<TweenAlpha> ();
			}
			twAlpha.from = 0;
			twAlpha.to = 1;
			twAlpha.style = UITweener.Style.PingPong;
			twAlpha.duration = 0.5f;
			twAlpha.PlayForward ();

			yield return new WaitForSeconds (0.1f);
			current++;
		}
	}

}
