/*
 * Full-screen colour fade over every camera. FadeOut covers the screen with the colour over the
 * given seconds and then calls back; FadeOutIn covers it, calls back while covered and uncovers it
 * again. The overlay lives on one hidden object that survives scene loads, so a fade started before
 * a scene change goes on afterwards. Fades started together all run, so every callback is called.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraFade : MonoBehaviour
{
	private static CameraFade inst = null;

	/// <summary>Overlay colour; its alpha is how much of the screen is covered (0 clear, 1 covered).</summary>
	public Color color = new Color(0f, 0f, 0f, 0f);

	private static CameraFade Inst
	{
		get
		{
			if (inst == null)
			{
				GameObject obj = new GameObject("CameraFade");
				DontDestroyOnLoad(obj);
				inst = obj.AddComponent<CameraFade>();
			}
			return inst;
		}
	}

	public static void FadeOutIn(Color c, float fadeOutSec, float fadeInSec, Action atMiddle)
	{
		Inst.StartCoroutine(Inst.CoFadeOutIn(c, fadeOutSec, fadeInSec, atMiddle));
	}

	/// <summary>keep: the overlay stays after the fade (e.g. over a scene change); otherwise it is cleared.</summary>
	public static void FadeOut(Color c, float sec, bool keep, Action onDone)
	{
		Inst.StartCoroutine(Inst.CoFadeOut(c, sec, keep, onDone));
	}

	private IEnumerator CoFadeOutIn(Color c, float fadeOutSec, float fadeInSec, Action atMiddle)
	{
		yield return StartCoroutine(Fade(c, 1f, fadeOutSec));
		if (atMiddle != null)
			atMiddle();
		yield return StartCoroutine(Fade(c, 0f, fadeInSec));
	}

	private IEnumerator CoFadeOut(Color c, float sec, bool keep, Action onDone)
	{
		yield return StartCoroutine(Fade(c, 1f, sec));
		if (!keep)
			color.a = 0f;
		if (onDone != null)
			onDone();
	}

	private IEnumerator Fade(Color c, float toAlpha, float sec)
	{
		float from = color.a;
		float t = 0f;
		while (t < sec)
		{
			t += Time.unscaledDeltaTime;
			color = new Color(c.r, c.g, c.b, Mathf.Lerp(from, toAlpha, sec > 0f ? t / sec : 1f));
			yield return null;
		}
		color = new Color(c.r, c.g, c.b, toAlpha);
	}
}
