/*
 * Flies an experience-point sprite from a source point to a target along a small arc, then bounces
 * the target and plays a sound. Init must run before Start, because Attach reads the positions and
 * size. Two tweens run on this component's own fields: one moves VecMove along the straight path,
 * and the other lifts VecYoYo up and back. Both update callbacks add the two into the transform
 * position. Once both tweens report completion the object destroys itself, and COUNT is lowered by
 * refCount only once, either there or in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public class COM_EarnXP : MonoBehaviour {

    public GameObject TargetObject;
	public Vector3 VecMove;
	public Vector3 VecYoYo;

    private Vector3 SourcePos;
	private Vector3 TargetPos;
	
	private UISprite Spr;
	
    private float SIZE = 0.5f;
	
	private Holoville.HOTween.Tweener tw1;
	private Holoville.HOTween.Tweener tw2;
	
	private int cntComplete = 0;

	private int refCount = 1;

	public static int COUNT = 0;

	void Start() {
		this.Spr = this.GetComponent<UISprite>();
		this.Spr.enabled = false;
		StartCoroutine(Attach());
	}

	void Update() {
    }

	public void Init(Vector3 sourcePos, Vector3 targetPos, float sz) {

		this.SourcePos = sourcePos;
		this.TargetPos = targetPos;
		this.SIZE = sz;
	}

    IEnumerator Attach() {

		// Smaller sprites wait longer, plus a random 0 to 0.49 s; for SIZE 0.5 the delay is 0.0625
		// s to 0.5525 s.
		float delay = ((1.0f - this.SIZE)/8) + (UnityEngine.Random.Range(0, 50) / 100f);

		yield return new WaitForSeconds(delay);
		
		this.Spr.enabled = true;

		this.cntComplete = 0;
		
        float sec = 0.6f;
		
        // Arc height: Range(0, 50) yields 0..49, so curvse is 6.0 to 10.9 and becomes 0.12 to
        // 0.218 after the division.
        float curvse = 6.0f + (UnityEngine.Random.Range(0, 50) / 10f);
	    curvse /= 50.0f;

		
        this.transform.localScale = new Vector3(this.SIZE, this.SIZE, this.SIZE);
		this.transform.position = this.SourcePos;

		this.VecMove = this.SourcePos;
		this.VecYoYo = new Vector3(0, 0, 0);

		var target1 = this.TargetPos;
		var parms_move2 = new Holoville.HOTween.TweenParms()
			.Prop("VecMove", target1, false)
			.OnUpdate(DoUpdate1)
			.Ease(EaseType.EaseInQuad)
			.OnComplete(this.DoComplete);
		
		this.tw1 = Holoville.HOTween.HOTween.To(this, sec, parms_move2);

		// The relative yoyo runs for half the time over two loops, so it rises and returns within
		// the same 0.6 s as the move.
		var parms_yoyo = new Holoville.HOTween.TweenParms()
			.Prop("VecYoYo", new Vector3(0, curvse, 0), true)
			.Loops(2, LoopType.Yoyo)
			.OnUpdate(DoUpdate2)
			.OnComplete(this.DoComplete);

		this.tw2 = Holoville.HOTween.HOTween.To(this, sec / 2.0f, parms_yoyo);
    }

	void OnDestroy() {
        if( tw1 != null) tw1.Kill();
        if( tw2 != null) tw2.Kill();
        tw1 = null;
        tw2 = null;

		COM_EarnXP.COUNT -= this.refCount;
		this.refCount = 0;
    }

    void DoComplete() {

		this.cntComplete++;
        // Each tween calls this once, so the second call means the flight is over.
        if (this.cntComplete == 2) {

			COM_ScaleBound.Play(TargetObject, 0.1f, 1.5f, 2, this.PlaySound);

			COM_EarnXP.COUNT -= this.refCount;
			this.refCount = 0;
			Destroy(this.gameObject);
        }
    }

    void PlaySound()
	{
        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.EARN_EXP);
    }

    void DoUpdate1() {

        this.transform.position = new Vector3(this.VecMove.x, this.VecMove.y + this.VecYoYo.y, this.VecMove.z);
    }

    void DoUpdate2() {
        this.transform.position = new Vector3(this.VecMove.x, this.VecMove.y + this.VecYoYo.y, this.VecMove.z);
    }
}
