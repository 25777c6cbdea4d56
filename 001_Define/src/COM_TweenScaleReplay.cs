/*
 * Plays a scale-in whenever the object is enabled, and a reverse scale-out before running button
 * actions. Awake copies the start scale and curve from the authored TweenScale and then removes
 * that tween. Start moves the buttons' onClick handlers into private lists and puts its own
 * handlers in their place. A click plays the tween backward, then runs the saved handlers of the
 * clicked button.
 */
using UnityEngine;
using System.Collections.Generic;

public class COM_TweenScaleReplay : MonoBehaviour {

    public UIButton button1;
    public UIButton button2;

    private int currentEventId;
    private TweenScale curTweener;
    Keyframe[]      CurveKeys;
    private Vector3 From;

    List<EventDelegate> buttonEvent1 = new List<EventDelegate>();
    List<EventDelegate> buttonEvent2 = new List<EventDelegate>();

    void Awake() {

        TweenScale tw = gameObject.GetComponent<TweenScale>();
        From = tw.from;

        // A zero start scale is replaced by 0.01.
        if (From.x == 0 && From.y == 0 && From.z == 0) {
            From = new Vector3(0.01f, 0.01f, 0.01f);
        }

        CurveKeys = new Keyframe[tw.animationCurve.keys.Length];
        int idx = 0;
        foreach (Keyframe key in tw.animationCurve.keys) {
            CurveKeys[idx++] = key;
        }

        // Destroyed at once, leaving only the copies kept in From and CurveKeys.
        DestroyImmediate(tw);

        Debug.Log("Awake");
    }
    // Use this for initialization
    void Start () {

        if (null != button1) {
            foreach (EventDelegate dg in button1.onClick) {
                buttonEvent1.Add(dg);
            }

            // The original handlers now run only from _OnFinishFadeOut, after the scale-out.
            button1.onClick.Clear();
            button1.onClick.Add(new EventDelegate(this, "OnButtonClick1"));
        }

        if (null != button2) {
            foreach (EventDelegate dg in button2.onClick) {
                buttonEvent2.Add(dg);
            }
            button2.onClick.Clear();
            button2.onClick.Add(new EventDelegate(this, "OnButtonClick2"));
        }
	}

    void OnEnable () {
        this.PlayTween();
    }

    void PlayTween() {

        gameObject.transform.localScale = From;

        // Grows from From to full size over 0.3 s using the copied curve.
        var tw     = TweenScale.Begin(this.gameObject, 0.3f, Vector3.one);
        tw.from    = gameObject.transform.localScale;
        tw.value   = tw.from;
        tw.animationCurve = new AnimationCurve(CurveKeys);
        tw.enabled = true;
        tw.onFinished.Add(new EventDelegate(this, "_OnFinishFadeIn"));

        this.curTweener = tw;
    }

    public void PlayTween_R() {

        // Replaces the finish callback so that reaching the start scale runs the fade-out handler
        // instead of the fade-in one.
        this.curTweener.onFinished.Clear();
        this.curTweener.onFinished.Add(new EventDelegate(this, "_OnFinishFadeOut"));
        this.curTweener.PlayReverse();
    }

    void _OnFinishFadeIn() {
        if (this.curTweener == null) return;
    }

    void _OnFinishFadeOut() {
        if (this.curTweener != null) {
            Destroy(this.curTweener);
            this.curTweener = null;
        }
        // currentEventId chooses which button's saved handlers run: 0 for button1 and 1 for
        // button2.
        if (currentEventId == 0 && null != this.buttonEvent1) {
            EventDelegate.Execute(this.buttonEvent1);
        }
        if (currentEventId == 1 && null != this.buttonEvent2) {
            EventDelegate.Execute(this.buttonEvent2);
        }
    }

    void OnButtonClick1() {
        this.currentEventId = 0;
        this.PlayTween_R();
    }

    void OnButtonClick2() {
        this.currentEventId = 1;
        this.PlayTween_R();
    }
}
