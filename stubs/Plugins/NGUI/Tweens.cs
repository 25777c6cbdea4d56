// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenHeight) and UISpriteAnimation: a playing tween lands on its end value on its next Update and then runs its onFinished list.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mForward = true;

	// Puts the tweened value at its end (true) or its start (false).
	protected abstract void Land(bool atEnd);

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void ResetToBeginning() { Land(!mForward); }
	public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }
	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	// A one-shot tween finishes here: it stops (so a finished callback may play it again) and runs onFinished.
	// A ping-pong tween never finishes, as in NGUI.
	protected void Update()
	{
		Land(mForward);
		if (style != Style.Once) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.Play(true);
		return tween;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// Until told otherwise a tween keeps the value it finds.
	void Awake()
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) from = to = rect.alpha;
	}

	protected override void Land(bool atEnd)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = atEnd ? to : from;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIRect rect = go.GetComponent<UIRect>();
		tween.from = rect != null ? rect.alpha : 1f;
		tween.to = alpha;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	Vector3 mTo;

	void Awake() { from = mTo = transform.localPosition; }

	protected override void Land(bool atEnd) { transform.localPosition = atEnd ? mTo : from; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.mTo = pos;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	Vector3 mTo = Vector3.one;

	void Awake() { from = mTo = transform.localScale; }

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void Land(bool atEnd) { value = atEnd ? mTo : from; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.mTo = scale;
		return tween;
	}
}

public class TweenHeight : UITweener
{
	int mFrom = 100;
	int mTo = 100;

	void Awake()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) mFrom = mTo = widget.height;
	}

	protected override void Land(bool atEnd)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.height = atEnd ? mTo : mFrom;
	}

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight tween = Begin<TweenHeight>(widget.gameObject, duration);
		tween.mFrom = widget.height;
		tween.mTo = height;
		return tween;
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	public void Play() { }
}
