/*
 * Makes an object pulse in scale with yoyo loops; Play adds the component on demand, and calls
 * made while a pulse is running are ignored.
 */
using UnityEngine;
using System;

public class COM_ScaleBound : MonoBehaviour {

    bool isPlay;

    void _Play(float sec, float maxScale, int cntBound, Action callbackPlay) {

        if (this.isPlay) {
            return;
        }

        this.isPlay = true;

        // The callback runs at once and only for accepted plays, so overlapping requests trigger
        // it just once.
        if (callbackPlay != null) {
            callbackPlay();
        }

        var parms = new Holoville.HOTween.TweenParms()
            .Prop("localScale", new Vector3(maxScale, maxScale, maxScale), false)
            .Loops(cntBound, Holoville.HOTween.LoopType.Yoyo)
            .OnComplete(this.DoComplete);

        Holoville.HOTween.HOTween.To(this.gameObject.transform, sec, parms);
    }

    void DoComplete() {
        this.isPlay = false;
    }

    public static void Play(GameObject obj, float sec, float maxScale, int cntBound, Action callbackPlay=null) {
        var scaleBound = obj.GetComponent<COM_ScaleBound>();
        if (scaleBound == null) {
            scaleBound = obj.AddComponent<COM_ScaleBound>();
        }
        scaleBound._Play(sec, maxScale, cntBound, callbackPlay);
    }
}
