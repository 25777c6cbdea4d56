/*
 * Plays a splash sequence once StartSplash is called. It waits prevPendingTime, fades the sprite's
 * alpha from 0 to 1 over fadeinTime, and waits fadeinTime again. It then plays the Animator state
 * and checks every frame until AnimationEnd is called, then fires the static OnActionSplashEnd
 * callback. Awake must run first so the sprite starts transparent.
 */
using UnityEngine;
using System.Collections;

public class DRADAFEN_SplashAnmation : MonoBehaviour
{
    private UI2DSprite Spash2DSprite;
    private Animator SplashAnimator;

    public float prevPendingTime = 1f;
    public float fadeinTime = 1f;
    public float waitPendingTime = 1f;

    bool IsAnimationEnd = false;

    public delegate void ActionSplashEnd();
    public static ActionSplashEnd OnActionSplashEnd;

    void Awake()
    {
        Spash2DSprite = GetComponent<UI2DSprite>();
        if(Spash2DSprite != null)
        {
            Spash2DSprite.alpha = 0;
        }

        SplashAnimator = GetComponent<Animator>();
    }

    public void StartSplash()
    {
        IsAnimationEnd = false;
        StartCoroutine(SplashAnimation());
    }

    IEnumerator SplashAnimation()
    {
        yield return StartCoroutine(FadeInAnimation());
        // TweenAlpha.Begin returns at once, so this wait covers the fade before the animator
        // starts.
        yield return new WaitForSeconds(fadeinTime);
        yield return StartCoroutine(PendingAnimationEnd());        
    }

    IEnumerator PendingAnimationEnd()
    {
        if (SplashAnimator != null)
        {
            SplashAnimator.Play("Pridavel_play");
        }

        // Only AnimationEnd sets this flag, so until something calls it the coroutine keeps
        // yielding here.
        while (!IsAnimationEnd)
        {
            yield return null;
        }

        if(OnActionSplashEnd != null)
        {
            OnActionSplashEnd();
        }
    }
    
    IEnumerator FadeInAnimation()
    {
        yield return new WaitForSeconds(prevPendingTime);
        
        TweenAlpha.Begin(gameObject, fadeinTime, 1f);
    }

    public void AnimationEnd()
    {
        IsAnimationEnd = true;
    }

}
