/*
 * Keeps an animal group on its sleep clip while idle. A big win or jackpot runs the base
 * PlayAnimation and then the wake-up clip. When no clip is playing, Update calls StopEffect, which
 * runs the base stop and returns to the sleep clip.
 */
using UnityEngine;

public class LeftAnimalsEffect : WinEffectController 
{
    public Animation Ani;

    private string keyAnimSleep = "Slot2Animation_LeftAnimals_zzz";
    private string keyAnimWakeup = "Slot2Animation_LeftAnimals_wakeup";

    private void Start()
    {
        Ani.Play(keyAnimSleep);
    }

    private void Update()
    {
        // Checked every frame, so StopEffect fires each time any clip ends, including the wake-up
        // clip.
        if (!Ani.isPlaying)
            StopEffect();
    }

    protected override void OnBigwinEffect()
    {
        PlayAnimation();
    }

    protected override void OnJackpotEffect()
    {
        PlayAnimation();
    }

    protected override void StopEffect()
    {
        base.StopEffect();

        Ani.Play(keyAnimSleep);
    }

    protected override void PlayAnimation()
    {
        base.PlayAnimation();

        Ani.Play(keyAnimWakeup);
    }

 }
