/*
 * Plays the "EyeAlpha" clip once on every child Animation, including those inactive at Start, for
 * win, big win and jackpot results, and does nothing for a normal result. While isPlay is set,
 * Update polls the clips and calls StopEffect after the last one finishes; StopEffect stops,
 * rewinds and hides each animation object.
 */
using UnityEngine;
using System.Collections.Generic;

///<since>2014-10-16</since>
///<remarks>NDY2 돌 눈 빛 effect</remarks>
public class RockEyesEffect : WinEffectController
{
  List<Animation> listAni;
  // Use this for initialization
  void Start()
  {
    listAni = new List<Animation>();
    gameObject.GetComponentsInChildren<Animation>(true, listAni);
    StopEffect();
  }

  void Update()
  {
    if (isPlay)
    {
      foreach (Animation ani in listAni)
      {
        // One clip still running keeps the effect active for this frame.
        if (ani.isPlaying)
        {
          return;
        }
      }
      StopEffect();
    }
  }
  protected override void OnNormalEffect()
  {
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

  protected override void StopEffect()
  {
    base.StopEffect();
    foreach (Animation ani in listAni)
    {
      ani.Stop();
      ani[ani.clip.name].time = 0;
      ani.gameObject.SetActive(false);
    }
  }
  protected override void PlayAnimation()
  {
    base.PlayAnimation();
    foreach (Animation ani in listAni)
    {
      ani.wrapMode = WrapMode.Once;
      ani[ani.clip.name].time = 0;
      ani.gameObject.SetActive(true);
      ani.Play("EyeAlpha");
    }  
  }
}
