/*
 * Plays a two-clip legacy Animation. The first clip loops as the idle state. Every win-effect kind
 * plays the second clip once, and Update returns to the idle loop when that clip ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class SakuraController : WinEffectController
{
    private Animation anim;
    private List<string> clipNames;

    private void Start()
    {
        anim = GetComponent<Animation>();
        clipNames = new List<string>();

        // Clip order follows the Animation's enumeration order. Index 0 is the idle loop and index
        // 1 is the one-shot clip, so the component needs at least two clips.
        foreach (AnimationState clip in anim)
        {
            clipNames.Add(clip.name);
        }

        StopEffect();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlay)
        {
            // The one-shot clip uses WrapMode.Once, so isPlaying turns false when it finishes. The
            // looping idle clip keeps isPlaying true, so this check only ends a win playback.
            if (!anim.isPlaying)
            {
                StopEffect();
            }
        }

    }

    protected override void StopEffect()
    {
        base.StopEffect();

        anim[clipNames[0]].wrapMode = WrapMode.Loop;
        anim[clipNames[0]].time = 0f;
        anim.CrossFade(clipNames[0]);
    }

    protected override void OnCandleEffect()
    {
        PlayAnimation();
    }

    protected override void OnWinEffect()
    {
        PlayAnimation();
    }

    protected override void OnBigwinEffect()
    {
        PlayAnimation();
    }

    protected override void OnJackpotEffect()
    {
        PlayAnimation();
    }

    protected override void PlayAnimation()
    {
        base.PlayAnimation();

        anim[clipNames[1]].wrapMode = WrapMode.Once;
        anim[clipNames[1]].time = 0f;
        anim.Play(clipNames[1]);
    }
}
