/*
 * Plays a squash-and-bounce scale animation with HOTween, on this transform or on an assigned
 * tk2dSprite. With AutoPlay on, Update counts down a random idle time and then calls Action.
 * Action queues four steps: up to MaxScale, back to 1, halfway up, back to 1. Each step is 10%
 * shorter than the one before. isPlay blocks overlapping runs and is cleared by the sequence's
 * completion callback, and then the countdown resumes.
 */
using UnityEngine;
using Holoville.HOTween;

public class Eff_JellyBound : MonoBehaviour
{
    public tk2dSprite   sprTarget; // 스프라이트에는 localScale이 먹지 않는 걸로 알고 있다!! ↓ 아래를 참고하시기 바랍니다!

    public bool AutoPlay = true;
    public Vector3 MaxScale = new Vector3(1.2f, 1.2f, 1.2f);

    public float    MinSleepTime = 3;
    public float    MaxSleepTime = 5;

    private bool    isPlay;
    private float   sleepTime;

	// Use this for initialization
	void Start () {
        buildSleepTime();
	}

	// Update is called once per frame
	void Update () {
        
        if (AutoPlay && isPlay == false)
        {
            sleepTime -= Time.deltaTime;
            if (sleepTime <= 0)
            {
                this.Action();
            }
        }
	}

    private void buildSleepTime()
    {
        // The interval runs from MinSleepTime to MinSleepTime plus the larger of 1 and (Max minus
        // Min). With 3 and 5 it falls between 3 and 5 s; with 3 and 3 it still spans 3 to 4 s.
        sleepTime = MinSleepTime + (Random.Range(0f, Mathf.Max(1f, MaxSleepTime - MinSleepTime) * 10f) / 10f);
    }

    /// <summary>
    /// 크기가 탄력 있게 늘었다 줄어드는 효과입니다!
    /// </summary>

    public void Action()
    {
        if (isPlay == true)
            return;
        
        // The next interval is drawn now. Update skips the countdown while isPlay is set, so the
        // wait only starts after the sequence ends.
        this.buildSleepTime();

        isPlay = true;


        // At 1 the first peak reaches MaxScale exactly, and the third step reaches half the
        // excess: with MaxScale 1.2 the peaks are 1.2 and 1.1. Z stays at 1 whatever MaxScale.z
        // is.
        float MaxZRot = 1f;
        Sequence seq = new Sequence(new SequenceParms()
            .OnComplete(DoComplete));
        
        // A sprite is tweened through its own scale property rather than through the transform's
        // localScale.
        string strAni = (sprTarget == null) ? "localScale" : "scale" ;
        TweenParms[] aniSpawn = new TweenParms[]
        {
            new TweenParms().Prop(strAni, new Vector3(1 + (MaxScale.x - 1) * MaxZRot
                                                      , 1 + (MaxScale.y - 1) * MaxZRot
                                                      , 1)),
            new TweenParms().Prop(strAni, new Vector3(1
                                                      , 1
                                                      , 1)),
            new TweenParms().Prop(strAni, new Vector3(1 + (MaxScale.x - 1) * (MaxZRot * 0.5f)
                                                      , 1 + (MaxScale.y - 1) * (MaxZRot * 0.5f)
                                                      , 1)),
            new TweenParms().Prop(strAni, new Vector3(1f
                                                      , 1f
                                                      , 1f))
        };


        // The integer Range excludes 100, so the first step lasts 0.15 to 0.1995 s. Starting at
        // 0.15, the four steps last 0.15, 0.135, 0.1215 and 0.10935 s.
        float ani_speed = 0.15f + UnityEngine.Random.Range(0, 100) / 2000f;
        
        if ( sprTarget == null )         // 일반 오브젝트이면...
        {
            foreach (TweenParms item in aniSpawn)
            {
				seq.Append(HOTween.To(base.gameObject.transform, ani_speed, item));
                ani_speed = ani_speed * 0.9f; // 시간을 0.9배씩 줄이자...!!
            }
        }
        else
        {
            foreach (TweenParms item in aniSpawn)
            {
                seq.Append(HOTween.To(sprTarget, ani_speed, item));
                ani_speed = ani_speed * 0.9f; // 시간을 0.9배씩 줄이자...!!
            }
        }

        seq.Play();
    }

    /// <summary>
    /// Runs when the whole sequence finishes, which lets Update start counting down again.
    /// </summary>
    void DoComplete()
    {
        isPlay = false;
    }
}
