/*
 * Plays a sprite fire effect at one of five intensity levels and reverts it after a fixed time.
 * Start collects the child tk2dSprites tagged EffectObject, recording each one's local scale and
 * the first sprite's clip speed. Each On...Effect override writes a scale and frame rate into
 * curScale and curFps. PlayAnimation then tweens every collected sprite to that scale and sets
 * that speed. Update counts playTime down while the base reports playing, and StopEffect tweens
 * each sprite back to its recorded scale and restores the recorded speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireEffectController : WinEffectController
{
    /// <summary>
    /// Kept parallel with listOriginScale: index i in both lists refers to the same sprite, and
    /// StopEffect relies on that pairing.
    /// </summary>
    private List<tk2dSprite> listSprite;
    private List<Vector2> listOriginScale;
 
    public iTween.EaseType easeTypeScale = iTween.EaseType.easeInOutBack;
    public iTween.EaseType easeTypeReScale = iTween.EaseType.easeInOutBack;

    public float scaleTime = 0.5f;
    public float AnimationPlayTime = 5.0f;

    public float normalFps = 4;
    public float candleFps = 20;
    public float winFps = 20;
    public float bigwinFps = 20;
    public float jackpotFps = 20;

    public Vector2 normalScale = Vector2.one;
    public Vector2 candleScale = Vector2.one;
    public Vector2 winScale = Vector2.one;
    public Vector2 bigwinScale = Vector2.one;
    public Vector2 jackpotScale = Vector2.one;

    private Vector3 curScale = Vector3.one;
    private float playTime;


	// Use this for initialization
	void Start ()
    {
        listSprite      = new List<tk2dSprite>();
        listOriginScale = new List<Vector2>();
        // Passing true includes inactive children, so sprites hidden at startup still take part.
        tk2dSprite[] arSprtie = this.transform.GetComponentsInChildren<tk2dSprite>(true);

        foreach (tk2dSprite item in arSprtie)
        {
            if(item.tag == "EffectObject")
            {
                listSprite.Add(item);
                listOriginScale.Add(item.transform.localScale);
            }
        }

        // Needs at least one tagged sprite; the first sprite's clip speed becomes the rest speed
        // that StopEffect restores on all of them.
        tk2dSpriteAnimator ani = listSprite[0].GetComponent<tk2dSpriteAnimator>();
        OriginFps = ani.ClipFps;
	}

    float curFps;
    float OriginFps;
	
	// Update is called once per frame
	void Update ()
    {
        if(isPlay)
        {
            // The check comes before the decrement, so StopEffect runs on the first frame after
            // playTime has reached zero or below; with AnimationPlayTime 5 that is about five
            // seconds after PlayAnimation.
            if(playTime <= 0)
            {
                StopEffect();
            }

            playTime -= Time.deltaTime;
        }
	}

    protected override void OnNormalEffect()
    {
        curScale = normalScale;
        curFps = normalFps;

        // Normal goes straight to PlayAnimation, while the other four levels go through the base
        // Play.
        PlayAnimation();
    }

    override protected void PlayAnimation()
    {
        base.PlayAnimation();
        playTime = AnimationPlayTime;

        for (int i = 0; i < listSprite.Count; i++)
        {
            if (i >= listSprite.Count) i = 0;

            iTween.ScaleTo(listSprite[i].gameObject,
                           iTween.Hash("scale", curScale,
                                       "time", scaleTime,
                                       "easetype", easeTypeScale));

            tk2dSpriteAnimator aniSprite = listSprite[i].GetComponent<tk2dSpriteAnimator>();
            aniSprite.ClipFps = curFps;
        }
    }

    private IEnumerator StartFireEffectWithScale(Vector3 scale,  float fps)
    {
        int i = 0;

        while (i < listSprite.Count)
        {
            if (i >= listSprite.Count) i = 0;

            iTween.ScaleTo(listSprite[i].gameObject,
                           iTween.Hash("scale", scale,
                                       "time", scaleTime,
                                       "easetype", easeTypeScale));

            if (!isPlay)
                break;

            tk2dSpriteAnimator aniSprite = listSprite[i].GetComponent<tk2dSpriteAnimator>();
            aniSprite.ClipFps = fps;

            i++;
        }

        yield break;
    }

    protected override void OnCandleEffect()
    {
        curScale = candleScale;
        curFps = candleFps;

        Play();
    }

    protected override void OnWinEffect()
    {
        curScale = winScale;
        curFps = winFps;
        Play();
    }

    protected override void OnBigwinEffect()
    {
        curScale = bigwinScale;
        curFps = bigwinFps;
        Play();
    }

    protected override void OnJackpotEffect()
    {
        curScale = jackpotScale;
        curFps = jackpotFps;
        Play();
    }

    protected override void StopEffect()
    {
        base.StopEffect();

        for (int i = 0; i < listSprite.Count; i++)
        {
            Vector3 scale = listOriginScale[i];

            iTween.ScaleTo(listSprite[i].gameObject,
                            iTween.Hash("scale", scale,
                                        "time", scaleTime,
                                        "easetype", easeTypeReScale));
            tk2dSpriteAnimator aniSprite = listSprite[i].GetComponent<tk2dSpriteAnimator>();
            aniSprite.ClipFps = OriginFps;
        }
    }
}
