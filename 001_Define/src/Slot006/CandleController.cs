using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Slot006
{
    /// <summary>
    /// Runs the Slot006 candle and win effect with side guns. Every win kind starts a coroutine
    /// that fires each gun in turn, loopCount times over. Each shot plays the gun's level2 state
    /// and its smoke animation, then waits half the gun state's length. Update ends the effect once
    /// every active gun is back in Idle. StopEffect cancels any shooting that is still running.
    /// </summary>
    public class CandleController : WinEffectController
    {
        private const string level1State = "SideGun02";
        private const string level2State = "SideGun01";
        private const string sideGunSmoke = "SideGun_TangSmoke";
        
        [SerializeField] private SideGun[] SideGuns;
        [SerializeField] private int loopCount = 3;

        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        [Serializable]
        private struct SideGun
        {
            public Animator Gun;
            public Animator Smoke;
        }

        private void Update()
        {
            if (isPlay == false)
            {
                return;
            }

            for (int i = 0; i < SideGuns.Length; i++)
            {
                if (SideGuns[i].Gun.gameObject.activeSelf)
                {
                    // Any active gun outside Idle keeps the effect running. Inactive guns are not
                    // checked.
                    if (SideGuns[i].Gun.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle") == false)
                    {
                        return;
                    }
                }
            }

            StopEffect();
        }

        protected override void OnCandleEffect()
        {
            StartCoroutine(ShootGunOnShift());
        }

        protected override void OnWinEffect()
        {
            StartCoroutine(ShootGunOnShift());
        }

        protected override void OnBigwinEffect()
        {
            StartCoroutine(ShootGunOnShift());
        }

        protected override void OnJackpotEffect()
        {
            StartCoroutine(ShootGunOnShift());
        }

        protected override void PlayAnimation()
        {
            base.PlayAnimation();
            for (int i = 0; i < SideGuns.Length; i++)
            {
                SideGuns[i].Gun.Play(level1State, -1, 0);
            }
        }

        IEnumerator ShootGunOnShift()
        {
            var count = SideGuns.Length;

            for (int loopIndex = 0; loopIndex < loopCount; loopIndex++)
            {
                for (int animatorIndex = 0; animatorIndex < count; animatorIndex++)
                {
                    SideGuns[animatorIndex].Gun.Play(level2State, -1, 0);

                    SideGuns[animatorIndex].Smoke.gameObject.SetActive(true);
                    SideGuns[animatorIndex].Smoke.Play(sideGunSmoke, -1, 0);

                    // Waits one frame so the animator has processed Play before its state length
                    // is read.
                    yield return waitForEndOfFrame;

                    // For example, a 1.2 s gun state waits 0.6 s before the next gun fires. Two
                    // guns with loopCount 3 fire six shots in total.
                    var waitTime = SideGuns[animatorIndex].Gun.GetCurrentAnimatorStateInfo(0).length / 2f;
                    yield return new WaitForSeconds(waitTime);
                }
            }

            // The smokes are hidden only when the sequence runs to the end. If StopEffect stops
            // the coroutine first, this loop is not reached.
            for (int i = 0; i < count; i++)
            {
                SideGuns[i].Smoke.gameObject.SetActive(false);
            }
        }

        protected override void StopEffect()
        {
            base.StopEffect();
            StopAllCoroutines();
        }
    }
}
